/*
 * A lazily created single instance that caches tilesets by resource name and resolves a level's
 * global tile IDs to tiles. CalibrateGIDsForCurrentLevel must supply the first-GID map before the
 * indexer is used.
 */
using UnityEngine;

public class TilesetManager
{
	public UberDictionary<string, TiledTileset> Tilesets = new UberDictionary<string,TiledTileset>("Tilesets","TilesetManager.cs");
	static TilesetManager m_instance;
	private UberDictionary<TiledTileset,int> m_tilesetToFirstGIDMap;
	
	private TilesetManager() {}

	public static TilesetManager Instance
	{
		get
		{
			if( m_instance == null )
				m_instance = new TilesetManager();
			return m_instance;
		}
	}

	public TiledTileset GetTileset( string resourceName )
	{
		if( Tilesets.ContainsKey( resourceName ) )
			return Tilesets[ resourceName ];
		
		// A failed load returns null and isn't cached, so it is retried on the next request.
		var tileset = TiledTileset.Load( resourceName );
		if( tileset != null )
		{
			Tilesets.Add( resourceName, tileset );
			return tileset;
		}
		
		return null;
	}
	
	public TiledTile this[int globalTileID]
	{
		get
		{
			return GetTile(globalTileID);
		}
	}

	public void CalibrateGIDsForCurrentLevel(UberDictionary<TiledTileset,int> tilesetToFirstGIDMap)
	{
		m_tilesetToFirstGIDMap = tilesetToFirstGIDMap;
	}
	
	// GIDs are the global tile IDs referenced in the tiled map data
	TiledTile GetTile(int tileGID)
	{
		foreach(var ts in Tilesets.Values)
		{
			// Cached tilesets that are absent from the current level's map are skipped.
			if(m_tilesetToFirstGIDMap.ContainsKey(ts) == false)
				continue;
			int firstGIDOfTileset = m_tilesetToFirstGIDMap[ts];
			int lastGIDOfTileset = firstGIDOfTileset + ts.NumTileSlots - 1;
			if((tileGID < firstGIDOfTileset) ||
			   (tileGID > lastGIDOfTileset))
				continue;
			// With a first GID of 1 and 32 slots the range is 1 to 32, and GID 5 becomes local ID
			// 4. A GID in range whose slot has no tile falls through to the next tileset.
			int tileNum = tileGID - firstGIDOfTileset;
			if(ts.HasTile(tileNum))
			{
				return ts[tileNum];
			}
		}
		GuiManager.ErrorMessage("TilesetManager.GetTile() could not find a tile with the global ID: "+tileGID+" for the requested level.");
		return null;
	}
}
