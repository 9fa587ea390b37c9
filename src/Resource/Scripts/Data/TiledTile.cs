/*
 * A tile definition built either from a Tiled tileset XML tile element or from a spreadsheet row;
 * StorePropertiesFromSpreadsheetData can also merge a row onto a tile built from XML. It carries
 * the prefab, fog group, filler and camera-start flags, plus a dead level whose settings it
 * registers with Component_FilledWithDeath.
 */
using UnityEngine;

public class TiledTile
{
	public int ID = -1;
	
	///<summary>Is only represented by another tile (like a multi-tile building), so not really a part of the map.</summary>
	public bool IsFiller;
	
	public const int k_TILE_ID_NOT_SET = -1;
	private const string kTopDownAppend = "_TopDown";
	private PrefabRef _prefabRef;
	
	public int DeadLevelValue;

	public FogGroupID FogGroup;

	public bool IsStartingCameraLocation;
	
	public TiledTile( XmlDataItem tileXmlDataItem )
	{
		ID = tileXmlDataItem.AttributeInt32("id");
		// Reads the first properties element; a tile with no property entries keeps its defaults.
		var props = tileXmlDataItem.DataItems["properties"][0].DataItems["property"];
		if( props.Count > 0 )
		{
			foreach( var prop in props )
			{
				string propName = prop.Attributes["name"];
				string propValue = prop.Attributes["value"];
				StorePropertyFromXML( propName, propValue );
			}
		}
	}

	public TiledTile( ExcelRow row )
	{
		StorePropertiesFromSpreadsheetData( row );
	}

	public string PrefabName
	{
		get
		{
			if( _prefabRef != null )
			{
				return _prefabRef.Name;
			}
			return null;
		}
	}

	private void StorePropertyFromXML( string propertyName, string propertyValue )
	{
		// Fog and KeyObject both write FogGroup, so whichever comes later in the XML wins. Unknown
		// names are reported and skipped without stopping the loop.
		if( propertyName == "prefab" )
			_prefabRef = new PrefabRef( propertyValue );
		else if( propertyName == "IsFiller" ) // property with no value
			IsFiller = true;
		else if( propertyName == "cameraStart" )
			IsStartingCameraLocation = true;
		else if (propertyName == "Fog")
			FogGroup = Globals.GetEnumValue<FogGroupID>(propertyValue);
		else if (propertyName == "KeyObject")
			FogGroup = Globals.GetEnumValue<FogGroupID>(propertyValue);
		else if( propertyName == "event" )
		{} // just don't warn
		else
			GuiManager.ErrorMessage( "Unhandled property in TMX tile: " + propertyName );
	}
	
	public void StorePropertiesFromSpreadsheetData( ExcelRow row )
	{
		// A tile built from XML already has its ID, so only a tile built from a row reads it here.
		if( ID == k_TILE_ID_NOT_SET )
		{
			ID = row["Tile ID"].Int32();
		}
		
		if( row.HasColumn( "Prefab" ) )
		{
			// The conflict is only reported: a non-empty spreadsheet prefab still replaces the XML
			// one, and an empty cell keeps it.
			if( !string.IsNullOrEmpty( PrefabName ) )
			{
				GuiManager.ErrorMessage( "Prefab data set in both tileset XML and Spreadsheet data. It should only be set in one. Prefab: " + PrefabName );
			}
			string prefabName = row["Prefab"].String();
			if( prefabName != string.Empty )
			{
				_prefabRef = new PrefabRef( prefabName );
			}
		}
		
		if( row.HasColumn( "Dead Level" ) )
		{
			DeadLevelValue = row["Dead Level"].Int32();
			// A level of 0 or below is stored but registers nothing, and the Dead columns are read
			// only for positive levels.
			if( DeadLevelValue > 0 )
			{
				float saturation = (float)row["Dead Saturation"];
				float brightness = (float)row["Dead Brightness"];
				int hp = (int)row["Dead HP"];
				int points = (int)row["Revival Score"];
				Component_FilledWithDeath.AddDeadLevel( DeadLevelValue, hp, saturation, brightness, points );
			}
		}
	}
}
