/*
 * Loads a Tiled tileset from its XML under Levels/, then merges rows from the matching
 * _Data_Tiles_ spreadsheet onto it, keyed by tile ID. The XML pass must run first so that
 * spreadsheet rows can extend the tiles it created and detect prefab conflicts. Load turns any
 * exception into an error message and returns null.
 */
using UnityEngine;
using System;

public class TiledTileset
{
	private const string k_DataResourceFileName = "_Data_Tiles_";

	public string ID;
	private string m_filePath;
	public int NumTileSlots;
	public UberDictionary<int,TiledTile> Tiles = new UberDictionary<int,TiledTile>("Tiles","TiledTileset.cs");

	public TiledTileset( LoadedXmlData xmlData, string resourcePath, string id )
	{
		ID = id;
		m_filePath = resourcePath;
		ParseXmlTilesetData( xmlData );
		CheckForAdditionalDataInSpreadsheets();
	}

	public static TiledTileset Load( string tilesetResourceName )
	{
		string composedName = tilesetResourceName;
		string path = "Levels/" + tilesetResourceName;
		TiledTileset tileset = null;
		try
		{
			LoadedXmlData data = new LoadedXmlData( path );
			tileset = new TiledTileset( data, path, composedName );
		}
		catch( System.Exception ex )
		{
			GuiManager.ErrorMessage( ex, "Error trying to load TiledTileset file: \n" + path );
		}
		return tileset;
	}

	public bool HasTile( int tileIndexer )
	{
		return( Tiles.ContainsKey( tileIndexer ) );
	}

	void ParseXmlTilesetData( LoadedXmlData xmlData )
	{
		XmlDataItem tilesetData = xmlData.Data.DataItems["tileset"][0];
		var tileWidth = tilesetData.AttributeInt32("tilewidth");
		var tileHeight = tilesetData.AttributeInt32("tileheight");
		var imageWidth = tilesetData.DataItems["image"][0].AttributeInt32("width");
		var imageHeight = tilesetData.DataItems["image"][0].AttributeInt32("height");
		// Integer division drops partial tiles: a 256x128 image of 32x32 tiles gives 8 x 4 = 32
		// slots.
		var tilesInAWidthRow = imageWidth / tileWidth;
		var tilesInAHeightColumn = imageHeight / tileHeight;
		// This counts every grid cell, while Tiles holds only tiles that have XML entries or
		// spreadsheet rows, so a slot can have no TiledTile.
		NumTileSlots = tilesInAWidthRow * tilesInAHeightColumn;
		if( tilesetData.DataItems.ContainsKey( "tile" ) )
		{
			var tilesDataItems = tilesetData.DataItems["tile"];
			foreach( var tileData in tilesDataItems )
			{
				TiledTile newTile = new TiledTile( tileData );
				Tiles.Add( newTile.ID, newTile );
			}
		}
	}

	void CheckForAdditionalDataInSpreadsheets()
	{
		ExcelTextDatabase tilesetDataFile = new ExcelTextDatabase( new string[]{ k_DataResourceFileName + ID } );

		foreach( var row in tilesetDataFile.Rows )
		{
			// Rows with a blank Tile ID are skipped.
			if( row["Tile ID"].String() != string.Empty )
			{
				int id = row["Tile ID"].Int32();
				if( Tiles.ContainsKey( id ) )
				{
					Tiles[id].StorePropertiesFromSpreadsheetData( row );
				}
				else
				{
					// A tile that exists only in the spreadsheet takes its ID from the row, since
					// its ID is still unset.
					TiledTile newTile = new TiledTile( row );
					Tiles.Add( id, newTile );
				}
			}
		}
	}

	/// <summary>
	/// A missing ID reports an error and returns null rather than throwing.
	/// </summary>
	public TiledTile this[ int indexer ]
	{ 
		get
		{ 
			if( Tiles.ContainsKey( indexer ) )
			{
				return Tiles[ indexer ]; 
			}
			GuiManager.ErrorMessage( "Trying to access tile ID [" + indexer + "] that doesn't exist in the tileset: " + ID + "\nIs there a multi-tile object that doesn't have its additional cells set to IsFiller? They need an IsFiller property (mark 'x' in value).\nOr maybe you deleted a tile from a tileset that this map is still trying to use." );
			return null;
		}
	}
}
