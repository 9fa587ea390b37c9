/*
 * Reads one or more spreadsheet exports saved as text, with every cell on its own line, and
 * appends their rows to one list of ExcelRow keyed by column header. The constructor passes the
 * resource paths to LoadAndParseData. For each file it loads the text from the asset bundle
 * service or from Resources, splits it into lines, reads the header block with ParseHeaders and
 * then calls ParseDataRow until the lines run out. ParseHeaders, ParseDataRow and
 * ReadMultilineData share the m_parseLineIndex cursor and each moves it forward, so they must run
 * in that order over the same line array. Files after the first must repeat the first file's
 * headers; a mismatch is reported and parsing carries on.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using BrataRen.MergeDragons;


public class ExcelTextDatabase
{
	public List<ExcelRow> Rows = new List<ExcelRow>();
	public List<string> Headers = new List<string>();
	public int NumColumns = -1;

	//This is only for debug use.
	private string m_debug_mostRecentLine = string.Empty;
	private string m_debug_mostRecentResourceFile = string.Empty;
	

	public ExcelTextDatabase( params string[] excelFilesSavedAsText_Resources )
	{
		// With a debug build and DEBUG.AllowCrashIntoDataLoading set, a parse exception
		// propagates. Otherwise it is caught and reported with the last resource path reached and,
		// in debug builds, the last cell line read. Rows parsed before the failure are kept.
		if( Debug.isDebugBuild && DEBUG.AllowCrashIntoDataLoading == true ) {
			LoadAndParseData( excelFilesSavedAsText_Resources );
		}
		else {
			try {
				LoadAndParseData( excelFilesSavedAsText_Resources );
			}
			catch( Exception e ) {
				string s = ( Debug.isDebugBuild == false ) ? string.Empty : "\nMost recent line: " + m_debug_mostRecentLine;
				GuiManager.ErrorMessage(e, "Error trying to load Excel-Text Data file: \n" + m_debug_mostRecentResourceFile + s );
			}
		}
	}


	private void LoadAndParseData( params string[] excelFilesSavedAsText_Resources )
	{
		if( excelFilesSavedAsText_Resources == null || excelFilesSavedAsText_Resources.Length == 0 ) {
			GuiManager.ErrorMessage( "Trying to load ExcelTextDatabase from a null or empty set of strings. No resource names were passed in to load!" );
			return; //Happens if passes in a null of empty array.
		}

		foreach( string textFile in excelFilesSavedAsText_Resources ) {
			LoadAndParseData_ForSingleFile( textFile );
		}
	}
	

	private void LoadAndParseData_ForSingleFile( string textUnityResourcePath )
	{
		UnityEngine.Object rawObject = null;
		BrataRen.Framework.Services.AssetBundles.IAssetBundleService abs = LorraVex.GetAssetBundleService();
		// A path that is not in the bundle is reported, yet loading still falls back to
		// Resources.Load below.
		if ( abs != null && abs.IsAssetBundled( textUnityResourcePath ) ) {
			rawObject = abs.GetAsset<UnityEngine.Object>( textUnityResourcePath );
		} else {
			GuiManager.ErrorMessage( "ExcelTextDatabase not found in asset map: " + textUnityResourcePath );
		}

		if ( rawObject == null ) {
			rawObject = Resources.Load( textUnityResourcePath );
		}

		m_debug_mostRecentResourceFile = textUnityResourcePath;

		TextAsset asset = rawObject as TextAsset;
		if( asset == null || asset.text == null ) {
			GuiManager.ErrorMessage( "Could not find " + textUnityResourcePath + " or load it as a text resource." );
			return;
		}
		
		// When the text ends in a newline, splitting on '\n' yields one more element than the file
		// has lines. That is why the row loop below will not start a new row at the last element.
		string[] allLines_plusOneExtra = asset.text.Split(new char[]{'\n'});
		this.ParseHeaders( allLines_plusOneExtra );
		
		// With 3 columns and only d: cells, the first line holds the count, indexes 1 to 3 hold
		// the headers, and the first ROW: line is at index 4. Each row then takes 4 lines.
		while( m_parseLineIndex < allLines_plusOneExtra.Length - 1 ) {
			this.ParseDataRow( allLines_plusOneExtra ); //This should continue until all lines are consumed.
		}
	}



	#region ParsingData
	private int m_parseLineIndex = 0;
	private const string K_TOKEN_NUM_COLUMNS 	= "Num Columns: "; //Use caps so Excel doesnt mangle it.
	private const string K_TOKEN_DATA 			= "d:";
	private const string K_TOKEN_DATA_MULTILINE = "m:";
	private const string K_TOKEN_EMPTY_CELL_COUNT = "e:";
	private const string K_TOKEN_ROW_NUMBER = "ROW:";

	private void ParseHeaders( string[] lines )
	{
		bool appendingToMainDatasetNotInitial = this.Headers.Count > 0;

		int columnCount = Convert.ToInt32( lines[0].Substring( K_TOKEN_NUM_COLUMNS.Length ) );
		if( appendingToMainDatasetNotInitial == true ) {
			if( columnCount != NumColumns ) {
				GuiManager.ErrorMessage( 
				    "Trying append ExcelTextDB resource " + m_debug_mostRecentResourceFile
					+ " into the main ExcelTextDB, and found headers that were inconsistent. Headers need to be identical. Expected header count of:\n    "
					+ NumColumns
					+ "\n...but found header:\n    "
					+ columnCount
					);
			}
		}
		else {
			NumColumns = columnCount;
		}
		m_parseLineIndex = 1;

		string header;
		// Loops over NumColumns, the first file's count, so for later files each header line is
		// checked against the stored header at the same position instead of being added.
		for( int i = 0; i < NumColumns; ++i ) {

			header = (string) lines[ m_parseLineIndex ];
			header = header.Substring( 0, header.Length - 1 ); //Remove the , at the end of the data.
			
			if( appendingToMainDatasetNotInitial == true ) {
				//Check for errors when appending a second or later data file to our MainDB
				if( Headers[ i ].Equals( header ) == false ) {
					GuiManager.ErrorMessage( 
                        "Trying append ExcelTextDB resource " + m_debug_mostRecentResourceFile
					    + " into the main ExcelTextDB, and found headers that were inconsistent. Headers need to be identical. Expected header:\n    "
					    + Headers[ i ]
					    + "\n...but found header:\n    "
					    + header
					    );
				}
			}
			else {
				this.Headers.Add( header );
			}
			
			m_parseLineIndex++;
		}
	}

	//The ROW: token
	private void ParseDataRow( string[] lines )
	{
		UberDictionary<string, ExcelCell> currentRowData = new UberDictionary<string, ExcelCell>( "currentRowData", "ExcelTextDatabase.cs::ParseDataRow()" );
		// The ROW: marker is checked only when DEBUG.CheckErrors_ThisIsASlowOperation is set;
		// otherwise whatever line sits here is skipped unread.
		if( DEBUG.CheckErrors_ThisIsASlowOperation && lines[ m_parseLineIndex ].StartsWith( K_TOKEN_ROW_NUMBER ) == false ) {
			GuiManager.ErrorMessage( "Was expecting a ROW: token when parsing " + m_debug_mostRecentResourceFile + " but instead got: " + lines[ m_parseLineIndex ] );
		}
		m_parseLineIndex++; //Skip to data after ROW: label.

		for( int i = 0; i < NumColumns; ++i ) {
			string line = lines[ m_parseLineIndex ];
			line = line.Substring( 0, line.Length - 1 ); //Remove the , at the end of the data.

			// Every cell line starts with a two-character token. For "d:Fire," the trailing
			// character is dropped, which leaves token "d:" and data "Fire".
			string token = line.Substring( 0, 2 );
			string data = line.Substring( 2 );
			if( Debug.isDebugBuild ) {
				m_debug_mostRecentLine = line;
			}

			// One e: line stands for a run of empty columns. At i = 2 with "e:3", empty cells go
			// to headers 2, 3 and 4 and i reaches 5. The decrement brings it back to 4 and the
			// loop increment to 5, so one line fills three columns.
			if( token == K_TOKEN_EMPTY_CELL_COUNT ) { //e:
				int emptyCount = Convert.ToInt32( data );
				for( int k = 0; k < emptyCount; ++k ) {
					currentRowData.Add( Headers[ i ], new ExcelCell() );
					i++;
				}
				i--; //Be a bit hacky, the loop will bump this up soon, so try to handle it properly here.
			}
			else {
				string header = Headers[ i ];
				if( token == K_TOKEN_DATA_MULTILINE ) { //m:
					// ReadMultilineData leaves the cursor on the last line of the cell, so the
					// increment below steps past the whole block.
					this.ReadMultilineData( i, header, token, data, lines, currentRowData );
				}
				else { //d:
					currentRowData.Add( header, new ExcelCell( data, header ) );
				}

			}


			m_parseLineIndex++;
		}
		
		Rows.Add (new ExcelRow( currentRowData, m_debug_mostRecentResourceFile) );
	}
	
	/// <summary>
	/// For "m:3", the next three raw lines form the cell and are joined with '\n', and the cursor
	/// ends on the last of them. Only the final character of the joined text is dropped, so the
	/// trailing comma is removed from the last line alone.
	/// </summary>
	void ReadMultilineData( int columnIndex, string header, string token, string data, string[] lines, UberDictionary<string, ExcelCell> currentRowData )
	{
		int lineCount = Convert.ToInt32( data );
		
		m_parseLineIndex++;
		
		string fullMultilineData = string.Empty;
		for( int l = 0; l < lineCount; ++l ) {
			fullMultilineData += lines[ m_parseLineIndex ];
			if( l < lineCount - 1 ) {
				fullMultilineData += "\n";
				m_parseLineIndex++;
			}
		}
		fullMultilineData = fullMultilineData.Substring( 0, fullMultilineData.Length - 1 ); //Remove the , at the end of the data.
		
		currentRowData.Add( header, new ExcelCell( fullMultilineData, header ) );
	}
	#endregion
	
	


	/// <summary>
	/// Maps the text in column1 to the cell in column2 for every row. Rows with both cells empty
	/// are skipped silently; rows with only one cell filled are reported and left out.
	/// </summary>
	public UberDictionary<string, ExcelCell> GetTwoColumnDictionary( string column1, string column2 )
	{
		UberDictionary<string, ExcelCell> columnDictionary = new UberDictionary<string, ExcelCell>( "columnDictionary", "ExcelTextDatabase::GetTwoColumnDictionary()" );
		foreach( ExcelRow excelRow in Rows ) {
			if( excelRow[ column1 ].HasValue && excelRow[ column2 ].HasValue ){
				columnDictionary.Add( excelRow[ column1 ].String(), excelRow[ column2 ] );
			}
			else if( !excelRow[ column1 ].HasValue && !excelRow[ column2 ].HasValue ) {
				//no problem, empty cell
			}
			else if( excelRow[ column1 ].HasValue ) {
				GuiManager.ErrorMessage( "Herpaderp loading Global Variable [" + (string) excelRow[ column1 ] + "]. The value cell in the data sheet is empty!" );
			}
			else {
				GuiManager.ErrorMessage( "Herpaderp loading Global Variable. Variable name is empty, but value is set to [" + (string) excelRow[ column2 ] + "]!" );

			}
		}
			
		return columnDictionary;
	}

}
