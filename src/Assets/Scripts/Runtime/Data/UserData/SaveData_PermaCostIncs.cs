/*
 * Saves a map from string keys to integer increments in two ways. The binary stream holds the
 * format, a count, then key/value pairs. The GGSyncObject nests the map under the PermaIncrements
 * key, using the strings themselves as entry keys. PermaIncrements stays null until Read or Import
 * builds it.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

public class SaveData_PermaCostIncs : ISyncObject
{
	public const int Format = 1;

	public UberDictionary<string,int> PermaIncrements;

	public SaveData_PermaCostIncs()
	{
	}

	public SaveData_PermaCostIncs( GGBinaryReader r )
	{
		Read( r );
	}

	public SaveData_PermaCostIncs( SyncData_PermaCostIncs syncData )
	{
		Import( syncData );
	}

	public GGSyncObject Export()
	{
		SyncData_PermaCostIncs myData = new SyncData_PermaCostIncs();

		if( PermaIncrements != null )
		{
			GGSyncObject PermaIncrementsObj = new GGSyncObject();

			foreach( KeyValuePair<string,int> pair in PermaIncrements )
			{
				PermaIncrementsObj.SetValue( pair.Key, pair.Value );
			}

			myData.SetValue( (int)SyncData_PermaCostIncs.Keys.PermaIncrements, PermaIncrementsObj );
		}

		return myData;
	}

	public void Import( GGSyncObject syncData )
	{
		GGSyncObject permaIncrementsObj;

		if( syncData.TryGetSyncObject( (int)SyncData_PermaCostIncs.Keys.PermaIncrements, out permaIncrementsObj ) )
		{
			PermaIncrements = new UberDictionary<string,int>("PermaIncrements for SaveData", "SaveData_PermaCostIncs.cs");
			// The map is replaced only when the key is present; otherwise the existing map,
			// possibly null, is kept.
			string[] keys = permaIncrementsObj.GetKeys();
			foreach(string key in keys)
			{
				PermaIncrements.Add(key, permaIncrementsObj.GetInt( key ));
			}
		}
	}

	public void Write( GGBinaryWriter w )
	{
		w.Write( Format );

		// A null map is written as count 0, so Read later builds an empty map rather than leaving
		// it null.
		w.Write( PermaIncrements != null ? PermaIncrements.Count : 0 );
		if( PermaIncrements != null )
		foreach( string key in PermaIncrements.Keys )
		{
			w.Write( key );
			w.Write( PermaIncrements[ key ] );
		}
	}

	public void Read( GGBinaryReader r )
	{
		int format = r.Read<int>();

		if ( format >= 1 )
		{
			// A supported format always starts from a new map, which discards any earlier entries.
			PermaIncrements = new UberDictionary<string,int>("PermaIncrements for SaveData", "SaveData_PermaCostIncs.cs");

			int count = r.Read<int>();

			for( int i = 0; i < count; i++ )
			{
				string key = r.Read<string>();
				int permInc = r.Read<int>();

				PermaIncrements.Add(key, permInc);
			}
		}
		else
		{
			// For formats below 1 an error is shown and PermaIncrements is left as it was.
			GuiManager.ErrorMessage( "Unsupported save format (" + format + ") when loading: " + this );
		}
	}
}
