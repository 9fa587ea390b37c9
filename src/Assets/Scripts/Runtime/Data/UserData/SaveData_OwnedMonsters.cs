/*
 * Keeps the player's owned monsters in a dictionary keyed by each monster's guid and converts it
 * to and from two formats. Export nests one exported GGSyncObject per monster under the Monsters
 * key, using the guid cast to int as the entry key. Import rebuilds the dictionary from that
 * nesting, and HasData lets callers check for at least one monster entry first. Write and Read use
 * a binary layout of format, count, then each SaveData_DrawnObject. Both load paths drop bad
 * entries instead of failing: Import logs them, while Read reports them and counts them into one
 * summary error.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using BrataRen.MergeDragons;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class SyncData_OwnedMonsters : GGSyncObject
	{
		public enum Keys
		{
			Monsters,       // GGSyncObject of ulong:SyncData_DrawnObject
		}

		/// <summary>
		/// Returns false for an empty container, a missing Monsters key, or an empty Monsters
		/// object, and true only when monster data is present and non-empty.
		/// </summary>
		public static bool HasData( GGSyncObject ownedMonstersObj )
		{
			if( ownedMonstersObj.IsEmpty() )
				return false;

			GGSyncObject monstersObj;
			if( !ownedMonstersObj.TryGetSyncObject( (int)Keys.Monsters, out monstersObj ) )
				return false;

			// We supposedly have data... is it empty?
			if( monstersObj.IsEmpty() )
				return false;

			// We have non-empty monsters data
			return true;
		}
	}

	/// <summary>
	/// Owned Monsters
	///
	/// This file contains the state of the player's owned monsters (serialized monsters)
	/// </summary>
	public class SaveData_OwnedMonsters : IBinarySerialization, ISyncObject
	{
		/// <summary>
		/// Written first by Write; Read loads entries only when the stored value is 1 or higher.
		/// </summary>
		private int SaveFormat = 1;

		public readonly UberDictionary<ulong, SaveData_DrawnObject> OwnedMonsters = new UberDictionary<ulong, SaveData_DrawnObject>("Owned Monsters", "OwnedMonsterManager.cs");

		public SaveData_OwnedMonsters()
		{
		}

		public SaveData_OwnedMonsters( GGBinaryReader r )
		{
			Read( r );
		}

		public SaveData_OwnedMonsters( GGSyncObject data )
		{
			Import( data );
		}

		public GGSyncObject Export()
		{
			SyncData_OwnedMonsters equipData = new SyncData_OwnedMonsters();

			if( OwnedMonsters != null )
			{
				GGSyncObject equipDataObj = new GGSyncObject();
				foreach( KeyValuePair< ulong, SaveData_DrawnObject > pair in OwnedMonsters )
				{
					equipDataObj.SetValue( (int)( pair.Key ), pair.Value.Export() );
				}
				equipData.SetValue( (int)SyncData_OwnedMonsters.Keys.Monsters, equipDataObj );
			}

			return equipData;
		}

		public void Import( GGSyncObject syncData )
		{
			// Clear before the import
			OwnedMonsters.Clear();

			GGSyncObject ownedMonsters;
			// Bring in the owned monsters if there are any present
			if( syncData.TryGetSyncObject( (int)SyncData_OwnedMonsters.Keys.Monsters, out ownedMonsters ) )
			{
				// Valid entries are collected first and added afterwards, so the dictionary is
				// filled only after every sync entry has been checked.
				List<SaveData_DrawnObject> syncLoadedMonsters = new List<SaveData_DrawnObject>();

				// The entry keys are not used here; each monster is re-keyed by its own m_guid
				// when added.
				List<SyncData_DrawnObject> syncDataDrawnObjList = ownedMonsters.GetUnorderedList<SyncData_DrawnObject>();

				foreach( SyncData_DrawnObject syncData_Drawn in syncDataDrawnObjList )
				{
					// Empty entries are skipped without any logging, unlike entries that fail guid
					// validation.
					if( syncData_Drawn.IsEmpty() )
						continue;
					
					if( !SaveData_DrawnObject.ValidateDrawnObjectGuid( syncData_Drawn ) )
					{
						string errorMessage = "Found invalid monster in owned monsters list!";
						Debug.LogError(errorMessage);
						Crashlytics.Log(errorMessage);
						continue;
					}

					SaveData_DrawnObject equip = new SaveData_DrawnObject( syncData_Drawn );
					syncLoadedMonsters.Add( equip );
				}

				foreach( SaveData_DrawnObject obj in syncLoadedMonsters )
				{
					OwnedMonsters.Add( obj.m_guid, obj );
				}
			}
		}

		public void Write( GGBinaryWriter w )
		{
			//format
			w.Write( SaveFormat );

			// The count comes before the entries so that Read knows how many SaveData_DrawnObject
			// records follow.
			w.Write( OwnedMonsters.Count );
			foreach( SaveData_DrawnObject drawn in OwnedMonsters.Values )
			{
				drawn.Write( w );
			}
		}

		public void Read( GGBinaryReader r )
		{
			//format
			int format = r.Read<int>();
			int monsterErrorCount = 0;

			if( format >= 1 )
			{
				// The dictionary is cleared only for supported formats, so a format below 1 leaves
				// the existing entries in place.
				OwnedMonsters.Clear();

				int count = r.Read<int>();
				for( int i = 0; i < count; i++ )
				{
					// The record is built from the stream before it is checked, so skipping a bad
					// record still lets the loop go on to the next ones.
					SaveData_DrawnObject drawn = new SaveData_DrawnObject( r );

					if( IsInvalidMonsterData( drawn, i ) )
					{
						monsterErrorCount++;
						continue;
					}

					OwnedMonsters.Add( drawn.m_guid, drawn );
				}
			}

			// IsInvalidMonsterData already reports each rejected record; this adds one summary,
			// for example ending in 2 after two rejects.
			if( monsterErrorCount > 0 )
			{
				GuiManager.ErrorMessage( "Total errors when loading saved monster data: " + monsterErrorCount );
			}
		}

		/// <summary>
		/// Rejects a record whose prefab name is empty or whose monster data is null. The number it
		/// reports is the zero-based loop index, so 3 means the fourth record in the stream.
		/// </summary>
		private static bool IsInvalidMonsterData( SaveData_DrawnObject loadedData, int monsterNumber )
		{
			if( loadedData.m_prefabName == string.Empty )
			{
				GuiManager.ErrorMessage( "Found invalid monster save data (empty prefab ID) when loading monster number " + monsterNumber
				                              + " Other parts of its data may be corrupted as well." );
				return true;
			}

			if( loadedData.m_monsterData == null )
			{
				GuiManager.ErrorMessage( "Found invalid monster save data (null monster data in the DrawnObject definition) when loading monster number " + monsterNumber
				                              + " Other parts of its data may be corrupted as well." );
				return true;
			}

			return false;
		}
	}

}
