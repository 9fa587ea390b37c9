/*
 * Loads a spreadsheet saved in the XML Spreadsheet layout and turns one named worksheet into a
 * list of ExcelRow keyed by its header row. In that layout a Workbook holds Worksheet elements,
 * each with a Table of Row, Cell and Data elements that carry ss: attributes. LoadedXmlData
 * fetches the text from the asset bundle service or Resources and builds a tree of XmlDataItem
 * nodes with an XmlTextReader. ExcelXMLDatabase walks that tree down to the chosen worksheet's
 * table and takes the first Row as headers. It then converts each later row, padding skipped and
 * missing cells with empty ExcelCells so that every header gets an entry.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using BrataRen.MergeDragons;


//Save as XML then manually modify the XML and turn it into a TextAsset.
public class ExcelXMLDatabase
{
	private string m_sheetName;
	public List<ExcelRow> Rows = new List<ExcelRow>();

	public ExcelXMLDatabase( string excelFileSavedAsXML_ResourceName, string sheetName )
	{
		m_sheetName = sheetName;
		// With DEBUG.AllowCrashIntoDataLoading set, exceptions propagate. Otherwise they are
		// reported with the resource name, and Rows keeps whatever was added before the failure.
		if( DEBUG.AllowCrashIntoDataLoading == true ) {
			LoadedXmlData loadedXML = new LoadedXmlData( excelFileSavedAsXML_ResourceName );
			this.ParseDataFromXML( loadedXML, sheetName ); //Will create a Dictionary that points to ExcelCells
		}
		else {
			try {
				LoadedXmlData loadedXML = new LoadedXmlData( excelFileSavedAsXML_ResourceName );
				this.ParseDataFromXML( loadedXML, sheetName ); //Will create a Dictionary that points to ExcelCells
			}
			catch( Exception e ) {
				GuiManager.ErrorMessage( e, "Error trying to load xmlData file: \n" + excelFileSavedAsXML_ResourceName );
			}
		}
	}

	public string SheetName {
		get {
			return m_sheetName;
		}
	}
	
	
	
	public UberDictionary<string, ExcelCell> GetTwoColumnDictionary( string column1, string column2 )
	{
		UberDictionary<string, ExcelCell> columnDictionary = new UberDictionary<string, ExcelCell>( "columnDictionary", "ExcelXMLDatabase::GetTwoColumnDictionary()" );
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
	
	private void ParseDataFromXML( LoadedXmlData xmlData, string sheetName )
	{
		// Only the first worksheet whose ss:Name equals sheetName is read; when none matches, Rows
		// stays empty.
		List<XmlDataItem> worksheets = xmlData.Data.DataItems[ "Workbook" ][ 0 ].DataItems[ "Worksheet" ];
		
		foreach( XmlDataItem worksheet in worksheets ) {
			if( worksheet.Attributes[ "ss:Name" ] == sheetName ) {
				ExtractDataFromTable( worksheet.DataItems[ "Table" ][ 0 ] );
				break;
			}
		}
	}


	private void ExtractDataFromTable( XmlDataItem table )
	{

		List<string> headers = new List<string>();
		//Table will have one Row for all the headers, so get that first
		XmlDataItem headerRow = table.DataItems[ "Row" ][ 0 ];
		// A header whose type is not String is reported but still added, so the column positions
		// stay aligned with the data rows.
		foreach( XmlDataItem headerCell in headerRow.DataItems[ "Cell" ] ) {
			string header = headerCell.DataItems[ "Data" ][ 0 ].Text;
			headers.Add( header );
			if( headerCell.DataItems[ "Data" ][ 0 ].Attributes[ "ss:Type" ] != "String" ) {
				GuiManager.ErrorMessage( "Trouble parsing Excel XML sheet. Found non-string header:\n" + header );
			}
		}

		//Other rows in the table...
		int totalRows = table.DataItems[ "Row" ].Count;
		for( int i = 1; i < totalRows; ++i ) {

			if( table.DataItems[ "Row" ][ i ].DataItems.ContainsKey( "Cell" ) == false ) {
				continue; //If there are no cells then this row should be empty. Skip it.
			}

			List<XmlDataItem> cells = table.DataItems[ "Row" ][ i ].DataItems[ "Cell" ];
			if( cells != null && cells.Count > 0 ) { //If there are cells, then build an ExcelRow!

				UberDictionary<string, ExcelCell> currentRowData = new UberDictionary<string, ExcelCell>( "currentRowData", "ExcelXMLDatabase.cs::ExtractDataFromTable()" );
				int j = 0;
				foreach( XmlDataItem cell in cells ) {
					// ss:Index is a 1-based column number on a cell that follows skipped columns.
					// With j = 1 and ss:Index "4", index is 3, so empty cells are added for
					// headers 1 and 2 and this cell lands under header 3.
					if( cell.Attributes.ContainsKey( "ss:Index" ) == true ) {
						int index = Convert.ToInt32( cell.Attributes[ "ss:Index" ] ) - 1;
						for( ; j < index; ++j ) {
							currentRowData.Add( headers[ j ], new ExcelCell() );
						}
					}

					// A cell without Data still takes up its column, so j moves on.
					if( cell.DataItems.ContainsKey( "Data" ) == false ) { //Either the Cell is empty, or the data says ,"" in Excel.
						currentRowData.Add( headers[ j ], new ExcelCell() );
						j++;
						continue;
					}

					XmlDataItem cellData = cell.DataItems[ "Data" ][ 0 ];

					ExcelCell excelCell = new ExcelCell( cellData.Text, headers[ j ] );
					currentRowData.Add( headers[ j ], excelCell );

					j++;
				}

				// Pads the columns after the last stored cell, so each row holds one entry per
				// header.
				for( ; j < headers.Count; ++j ) {
					currentRowData.Add( headers[ j ], new ExcelCell() );
				}

				Rows.Add( new ExcelRow( currentRowData, m_sheetName ) );
			}
		}
	}

}


/// <summary>
/// One element of the parsed tree. Child elements are grouped in lists by element name in document
/// order, so repeated siblings such as Row share one list. Parent lets the builder climb back up on
/// end tags.
/// </summary>
public class XmlDataItem
{
	public XmlDataItem Parent;
	public UberDictionary<string, List<XmlDataItem>> DataItems = new UberDictionary<string, List<XmlDataItem>>( "DataItems", "XmlDataItem.cs" );
	public UberDictionary<string, string> Attributes = new UberDictionary<string, string>( "Attributes", "XmlDataItem.cs" );
	public string Name = string.Empty;
	public string Text = string.Empty;
	
	
	internal XmlDataItem GetFirstElementWithName( string elementName )
	{
		if( DataItems.ContainsKey( elementName ) == false ) {
			return null;
		}

		return DataItems[ elementName ][ 0 ];
	}
	
	internal string GetTextFromFirstElementWithName( string elementName )
	{
		if( DataItems.ContainsKey( elementName ) == false ) {
			return string.Empty;
		}
		
		return DataItems[ elementName ][ 0 ].Text;
	}
	
	/// <summary>
	/// A missing element yields the empty string, and Convert.ToInt32 throws a FormatException on
	/// it.
	/// </summary>
	internal int GetTextAsIntFromFirstElementWithName( string elementName )
	{
		return Convert.ToInt32( GetTextFromFirstElementWithName( elementName ) );
	}

	public int AttributeInt32( string attribute )
	{
		return Convert.ToInt32( Attributes[ attribute ] );
	}

	public string Attribute( string attribute )
	{
		return Attributes[ attribute ];
	}

}

/// <summary>
/// Wraps one XML resource as an XmlDataItem tree. The asset bundle lookup uses the path with
/// "Levels/" removed, while Resources.Load gets the path unchanged. When neither finds the
/// resource, HadLoadError is set and Data stays a root with no children.
/// </summary>
public class LoadedXmlData
{
	public bool HadLoadError;
	private XmlDataItem mData = new XmlDataItem();
	
	public LoadedXmlData( string xmlUnityResourcePath )
	{
		UnityEngine.Object rawObject = null;

		BrataRen.Framework.Services.AssetBundles.IAssetBundleService abs = LorraVex.GetAssetBundleService();
		if ( abs != null ) 
		{
			//Strip off "Levels/" prefix if it exists
			string xmlPath = xmlUnityResourcePath.Replace( "Levels/", string.Empty );
			if ( abs.IsAssetBundled( xmlPath ) ) {
				rawObject = abs.GetAsset<UnityEngine.Object>( xmlPath );
			}
		}

		if ( rawObject == null ) {
			rawObject = Resources.Load( xmlUnityResourcePath );
		}
				
		if( rawObject == null ) {
			GuiManager.ErrorMessage( "Could not find resource with name: " + xmlUnityResourcePath );
			this.HadLoadError = true;
			return;
		}
		
		TextAsset asset = rawObject as TextAsset;
		StringReader sr = new StringReader( asset.text );
		System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader ( sr );
		// With no resolver set, the reader does not fetch external resources such as referenced
		// DTDs or entities.
		reader.XmlResolver = null;
		BuildLoadedXmlData( reader );
	}
	
	public XmlDataItem Data
	{
		get {
			return mData;
		}
	}
	
	
	
	/// <summary>
	/// Keeps a current-node pointer that starts at the nameless root. Each start tag adds a child
	/// to the current node and, unless the tag is self-closing, that child becomes current until
	/// its end tag moves back to Parent.
	/// </summary>
	private void BuildLoadedXmlData( System.Xml.XmlTextReader reader )
	{
		XmlDataItem currentDataItem = mData;
		
		while( reader.Read() ) {
			System.Xml.XmlNodeType nodeType = reader.NodeType;
			switch( nodeType ) {
				case System.Xml.XmlNodeType.Element: //e.g. <DataItem>
					
					XmlDataItem dataItem = new XmlDataItem();
					dataItem.Parent = currentDataItem;
					dataItem.Name = reader.Name;
					// Read before the attribute loop, since moving onto attributes changes what
					// the reader reports for IsEmptyElement and Name.
					bool isEmptyElement = reader.IsEmptyElement; //e.g. <emptyFooItem />
					
					if( currentDataItem.DataItems.ContainsKey( reader.Name ) == true ) {
						currentDataItem.DataItems[ reader.Name ].Add( dataItem );
					}
					else {
						List<XmlDataItem> dataItems = new List<XmlDataItem>();
						dataItems.Add( dataItem );
						currentDataItem.DataItems.Add( reader.Name, dataItems );
					}
					
					if( reader.HasAttributes == true ) {
						while( reader.MoveToNextAttribute() ) {
							dataItem.Attributes.Add( reader.Name, reader.Value );
						}
					}
					
					if( isEmptyElement == true ) {
						//There will be no closing element. e.g. <emptyFooItem />
					}
					else { 
						currentDataItem = dataItem;
					}
					
					break;
				case System.Xml.XmlNodeType.Text:
					// Only Text nodes are stored; whitespace, CDATA and comment nodes fall through
					// to default. If an element has several text nodes, the last one wins.
					currentDataItem.Text = reader.Value;
					break;
				case System.Xml.XmlNodeType.EndElement: // e.g. </DataItem>
					currentDataItem = currentDataItem.Parent; // close the current data item, get the parent.
					break;
				default:
					//Don't worry about NONE, COMMENT, XmlDeclaration
					break;
			}
		}
		
		reader.Close();
	}


	
}
