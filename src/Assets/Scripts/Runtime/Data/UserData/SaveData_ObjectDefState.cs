/*
 * Saves which item definitions the player has discovered, just discovered, or ever tapped, as
 * three lists of prefab names. GetSaveDataObject builds an instance from the global
 * MatchObjectDefinition.Definitions table. Write and Read move the lists through a versioned
 * binary stream, while Export and Import move them through keyed GGSyncObject containers.
 * InitObjectDefStateFromSaveData pushes the loaded lists back into the definitions and the shared
 * TapArrow_EverTappedList, so it must run after Definitions is filled. Names with no matching
 * definition are ignored there.
 */
using BrataRen.MergeDragons;
using Fabric.Crashlytics;
using System.Collections.Generic;
using Fabric;

public class SaveData_ObjectDefState : IBinarySerialization, ISyncObject
{
	/// <summary>
	/// Written first by Write and checked by Read, so a format 1 stream loads only the first two
	/// lists and leaves m_everTappedForTapArrows empty.
	/// </summary>
	public const int Format = 2;						// V 2.? Added everTapped

	/// <summary>
	/// Base name for the three file-name properties below, which append .txt, _TEMP.txt and
	/// _BACKUP.txt.
	/// </summary>
	private const string k_saveFileName = "_ObjectDefState";
	/// <summary>
	/// Each list holds prefab names, the same strings used as keys into
	/// MatchObjectDefinition.Definitions.
	/// </summary>
	public List<string> m_discoveredItems = new List<string>();
	public List<string> m_justDiscoveredItems = new List<string>();
	public List<string> m_everTappedForTapArrows = new List<string>();

	public SaveData_ObjectDefState()
	{
	}

	public SaveData_ObjectDefState( GGBinaryReader r )
	{
		Read( r );
	}

	public SaveData_ObjectDefState( SyncData_ObjectDefState syncData )
	{
		Import( syncData );
	}

	public GGSyncObject Export()
	{
		SyncData_ObjectDefState myData = new SyncData_ObjectDefState();

		// A null list is left out of the export, so a later Import keeps whatever list it already
		// had for that key.
		if( m_discoveredItems != null )
		{
			GGSyncObject discoveredValueObj = new GGSyncObject();
			// Entries are stored under integer keys counting from zero, so a list of "a" and "b"
			// becomes 0:"a", 1:"b".
			for( int i = 0; i < m_discoveredItems.Count; i++ )
			{
				discoveredValueObj.SetValue( i, m_discoveredItems[i] );
			}
			myData.SetValue( (int)SyncData_ObjectDefState.Keys.DISCOVERED_ITEMS, discoveredValueObj );
		}

		if( m_justDiscoveredItems != null )
		{
			GGSyncObject justDiscoveredValueObj = new GGSyncObject();
			for( int i = 0; i < m_justDiscoveredItems.Count; i++ )
			{
				justDiscoveredValueObj.SetValue( i, m_justDiscoveredItems[i] );
			}
			myData.SetValue( (int)SyncData_ObjectDefState.Keys.JUST_DISCOVERED_ITEMS, justDiscoveredValueObj );
		}

		if( m_everTappedForTapArrows != null )
		{
			GGSyncObject everTappedValueObj = new GGSyncObject();
			for( int i = 0; i < m_everTappedForTapArrows.Count; i++ )
			{
				everTappedValueObj.SetValue( i, m_everTappedForTapArrows[i] );
			}
			myData.SetValue( (int)SyncData_ObjectDefState.Keys.EVER_TAPPED_FOR_TAPARROWS, everTappedValueObj );
		}

		return myData;
	}

	public void Import( GGSyncObject syncData )
	{
		{
			GGSyncObject discoveredValueObj;
			// A missing key leaves the matching field as it was rather than clearing it, so
			// importing into a fresh instance yields empty lists for absent keys.
			if( syncData.TryGetSyncObject( (int)SyncData_ObjectDefState.Keys.DISCOVERED_ITEMS, out discoveredValueObj ) )
			{
				m_discoveredItems = discoveredValueObj.GetStrings();
			}
		}

		{
			GGSyncObject justDiscoveredValueObj;
			if( syncData.TryGetSyncObject( (int)SyncData_ObjectDefState.Keys.JUST_DISCOVERED_ITEMS, out justDiscoveredValueObj ) )
			{
				m_justDiscoveredItems = justDiscoveredValueObj.GetStrings();
			}
		}

		{
			GGSyncObject everTappedValueObj;
			if( syncData.TryGetSyncObject( (int)SyncData_ObjectDefState.Keys.EVER_TAPPED_FOR_TAPARROWS, out everTappedValueObj ) )
			{
				m_everTappedForTapArrows = everTappedValueObj.GetStrings();
			}
		}
	}

	public void Write( GGBinaryWriter w )
	{
		// The field order here must match Read: format, discovered, just discovered, then ever
		// tapped.
		w.Write( Format );

		w.Write( m_discoveredItems );
		w.Write( m_justDiscoveredItems );

		w.Write( m_everTappedForTapArrows );
	}

	public void Read( GGBinaryReader r )
	{
		int format = r.Read<int>();

		if ( format >= 1 )
		{
			m_discoveredItems = r.ReadList<string>();
			m_justDiscoveredItems = r.ReadList<string>();
		}

		if ( format >= 2 )
		{
			m_everTappedForTapArrows = r.ReadList<string>();
		}
	}

	public static string SaveFileName
	{
		get { return k_saveFileName + ".txt"; }
	}

	public static string TempSaveFileName
	{
		get { return k_saveFileName + "_TEMP.txt"; }
	}

	public static string BackupSaveFileName
	{
		get { return k_saveFileName + "_BACKUP.txt"; }
	}

	public static SaveData_ObjectDefState GetSaveDataObject()
	{
		SaveData_ObjectDefState saveData = new SaveData_ObjectDefState();

		// Each definition lands in at most one of the two lists, and definitions in any other
		// discovery state are not saved.
		foreach( MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values )
		{
			if( def.m_discoveryState == DiscoveryItemStateID.Discovered )
			{
				saveData.m_discoveredItems.Add( def.PrefabName );
			}
			else if( def.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable )
			{
				saveData.m_justDiscoveredItems.Add( def.PrefabName );
			}
		}

		// Shares the same list object as MatchObjectDefinition.TapArrow_EverTappedList rather than
		// filling a separate one.
		saveData.m_everTappedForTapArrows = MatchObjectDefinition.TapArrow_EverTappedList;

		return saveData;
	}

	public void InitObjectDefStateFromSaveData()
	{
		// States are only set from the lists, so definitions named in neither list keep whatever
		// state they already had.
		foreach( string discoveredItemName in m_discoveredItems )
		{
			if( MatchObjectDefinition.Definitions.ContainsKey(discoveredItemName) )
			{
				MatchObjectDefinition.Definitions[ discoveredItemName ].m_discoveryState = DiscoveryItemStateID.Discovered;
			}
		}

		MatchObjectDefinition tempDef = null;
		foreach( string justDiscoveredItemName in m_justDiscoveredItems )
		{
			if( MatchObjectDefinition.Definitions.ContainsKey(justDiscoveredItemName) )
			{
				tempDef = MatchObjectDefinition.Definitions[ justDiscoveredItemName ];
				tempDef.m_discoveryState = DiscoveryItemStateID.JustDiscoveredAndUnlockable;
				// Each restored just-discovered definition is also queued in the discovery menu's
				// list.
				Menu_ItemsDiscovered.AddToNewDiscoveryList( tempDef );
			}
		}

		// The shared list is emptied before the rebuild, so it ends up holding only the saved
		// names that still have a definition.
		if (MatchObjectDefinition.TapArrow_EverTappedList.Count > 0) {
			MatchObjectDefinition.TapArrow_EverTappedList.Clear();
		}

		foreach( string objDef in m_everTappedForTapArrows )
		{
			if( MatchObjectDefinition.Definitions.ContainsKey(objDef) )
			{
				tempDef = MatchObjectDefinition.Definitions[ objDef ];
				tempDef.EverTapped = true;
				MatchObjectDefinition.TapArrow_EverTappedList.Add(objDef);
			}
		}
	}
}
