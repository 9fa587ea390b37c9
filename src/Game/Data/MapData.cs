/*
 * Builds five tile grids for one map out of parsed XML. ParseXmlLevelData reads the tilesets first
 * and hands their firstgid offsets to TilesetManager, so each gid in the layers can be looked up
 * as a TiledTile. The first layer parsed sets the grid size and allocates every array; each later
 * layer is only checked against that size. The constructor then loads any additive map files as
 * separate MapData objects and copies their tiles into cells the base map left empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapData
{
    /// <summary>
    /// A gid of 0 means the cell is empty: XML_LoadCell returns early and the grid cell stays null.
    /// </summary>
    private const int k_NO_TILE = 0;

   
    public int m_widthInCells; // initialized in inline 
    public int m_heightInCells; // initialized in inline 
    /// <summary>
    /// Set once by InitArrays, so the first layer parsed allocates the grids and later layers only
    /// have their sizes compared.
    /// </summary>
    private bool m_arraysInitialized;

    /// <summary>
    /// Each grid is indexed [x][y], with y = 0 at the bottom row, because XML_LoadCells fills rows
    /// from tilesTall - 1 downward.
    /// </summary>
    public TiledTile[][] Fog;
    public TiledTile[][] Entities;
    public TiledTile[][] Death;
    public TiledTile[][] Ground;
    public TiledTile[][] Keyholes;

    /// <summary>
    /// Holds the same array objects as the five fields, so a write through Layers (as
    /// AdditiveMergeFrom does) also changes the named field.
    /// </summary>
    public UberDictionary<MapTileLayerID, TiledTile[][]> Layers = new UberDictionary<MapTileLayerID, TiledTile[][]>("Layers", "MapData.cs");




    /// <summary>
    /// The base layers must be parsed before merging, because AdditiveMergeFrom compares against
    /// these dimensions and writes into these arrays. Additive maps are built without a list of
    /// their own, so merging goes only one level deep.
    /// </summary>
    public MapData(LoadedXmlData xmlData, List<string> additiveMapResourceNames = null)
	{
        ParseXmlLevelData(xmlData);

        TryMergeAdditiveMapData(additiveMapResourceNames); 
    }

    private void InitArrays(int tilesWide, int tilesTall)
    {
        m_widthInCells = tilesWide;
        m_heightInCells = tilesTall;

        Fog = new TiledTile[tilesWide][];
        Entities = new TiledTile[tilesWide][];
        Death = new TiledTile[tilesWide][];
        Ground = new TiledTile[tilesWide][];
        Keyholes = new TiledTile[tilesWide][];


        InitArray(Fog, MapTileLayerID.Fog);
        InitArray(Entities, MapTileLayerID.Entities);
        InitArray(Death, MapTileLayerID.Death);
        InitArray(Ground, MapTileLayerID.Ground);
        InitArray(Keyholes, MapTileLayerID.Keys);

        m_arraysInitialized = true;
    }

    private void VerifyDimensionsAndArrays(int tilesWide, int tilesTall)
    {
        // On a size mismatch this only reports the error; the arrays keep the first layer's size.
        if (!m_arraysInitialized) InitArrays(tilesWide, tilesTall);
        else if (tilesWide != m_widthInCells || tilesTall != m_heightInCells)
        {
            GuiManager.ErrorMessage("Found a layer size mismatch. We expect that all layers cover the entire map. Mismatch sizes: " 
                + "(" + tilesWide + ", " + tilesTall + ") != (" + m_widthInCells + ", " + m_heightInCells + ")");
        }
    }

    private void InitArray(TiledTile[][] tileArray, MapTileLayerID layerID)
    {
        for (int ii = 0; ii < m_widthInCells; ii++)
        {
            tileArray[ii] = new TiledTile[m_heightInCells];
        }
        Layers.Add(layerID, tileArray);
    }

    private void ParseXmlLevelData(LoadedXmlData xmlData)
    {

        // Only the first map element is read.
        XmlDataItem mapInfo = xmlData.Data.DataItems["map"][0];

        List<XmlDataItem> tileSets = mapInfo.DataItems["tileset"];
        List<XmlDataItem> mapLayers = mapInfo.DataItems["layer"];

        UberDictionary<TiledTileset, int> tilesetToFirstGIDMap = new UberDictionary<TiledTileset, int>("tilesetToFirstGIDMap", "ParseXmlLevelData.cs");


        // Preprocess: Figure out what tilesets we need ot handle and their firstgids
        foreach (XmlDataItem tileset in tileSets)
        {
            // firstgid is where this tileset's tiles start in the map's global gid numbering.
            // Example: if a second tileset has firstgid 65, gid 70 in a layer is that tileset's
            // sixth tile.
            int firstGID = tileset.AttributeInt32("firstgid");
            string tilesetFilepath = tileset.Attributes["source"];
            string tilesetName = Globals.StripPathAndFileExtension(tilesetFilepath);
            TiledTileset tilesetData = TilesetManager.Instance.GetTileset(tilesetName);

            tilesetToFirstGIDMap.Add(tilesetData, firstGID);
        }

        // Adjust all the gids and their effects for the currenttileset data. This will be used later when loading tiles.
        TilesetManager.Instance.CalibrateGIDsForCurrentLevel(tilesetToFirstGIDMap);

        // Now actually parse the level data into format we need, using the TiledTileset data ID.
        foreach (XmlDataItem mapLayer in mapLayers)
        {
            // The layer's name attribute must match a MapTileLayerID member; that id picks the
            // target grid in XML_LoadCell.
            MapTileLayerID layerID = Globals.GetEnumValue<MapTileLayerID>(mapLayer.Attributes["name"]);
            ParseXmlMapLayer(mapLayer, layerID);
        }
    }

    private void ParseXmlMapLayer(XmlDataItem mapLayer, MapTileLayerID layerID)
    {
        int tilesWide = System.Convert.ToInt32(mapLayer.Attributes["width"]);
        int tilesTall = System.Convert.ToInt32(mapLayer.Attributes["height"]);

        // Runs before the data check, so even a layer with no tiles can set the map's size.
        VerifyDimensionsAndArrays(tilesWide, tilesTall);

        // A layer with no data or tile elements leaves its grid all null.
        if (!mapLayer.DataItems.ContainsKey("data") || !mapLayer.DataItems["data"][0].DataItems.ContainsKey("tile"))
        {
            return;
        }

        List<XmlDataItem> gridData = mapLayer.DataItems["data"][0].DataItems["tile"];

        XML_LoadCells(layerID, tilesWide, tilesTall, gridData);
    }



    /// <summary>
    /// Tiles arrive row by row, top row first, left to right. Example with width 3 and height 2:
    /// tiles 0 to 2 go to y = 1 at x = 0, 1, 2; after the third tile, tileIndex 3 % 3 == 0 resets x
    /// to 0 and lowers y to 0 for tiles 3 to 5.
    /// </summary>
    public void XML_LoadCells(MapTileLayerID layerID, int tilesWide, int tilesTall, List<XmlDataItem> gridData)
    {
        int gid;
        // Yes, these will intentionally overflow whatever size of x we're actually reading off w/ this iterator, but we need our initial [0],[[tilesTall-1](for 0 to max range)] offset
        int xCellIndex = 0;
        int yCellIndex = tilesTall - 1;

        int tileIndex = 0;
        foreach (XmlDataItem item in gridData)
        {
            gid = System.Convert.ToInt32(item.Attributes["gid"]);
            XML_LoadCell(gid, xCellIndex, yCellIndex, layerID);

            xCellIndex += 1;
            tileIndex += 1;

            if (tileIndex % tilesWide == 0)
            {
                xCellIndex = 0;
                yCellIndex -= 1;
            }
        }
    }
    
    
    private void XML_LoadCell(int tileGID, int xCellIndex, int yCellIndex, MapTileLayerID layerID){
        if(tileGID == k_NO_TILE) return;

        // A null result means no calibrated tileset holds this gid.
        TiledTile tile = TilesetManager.Instance[tileGID];
        if(tile == null) 
        {
            GuiManager.ErrorMessage(("Trying to access tile ID [" + tileGID + "] that doesn't exist. For map layer: " + layerID + " at cell [" + xCellIndex + ", " + yCellIndex + "]" 
                + "\nIs there a multi-tile object that doesn't have its additional cells set to IsFiller? They need an IsFiller property (mark 'x' in value)."
                + "\nOr maybe you deleted a tile from a tileset that this map is still trying to use."
            ));

            return;
        }

        // Filler cells are not stored, so only the object's own cell holds the tile and the cells
        // it spans stay null.
        if(tile.IsFiller) return;
        

        // The layer id picks the grid that gets the tile; a layer id with no grid here is reported
        // and the tile is dropped.
        if(layerID == MapTileLayerID.Ground)        Ground[xCellIndex][yCellIndex] = tile;
        else if(layerID == MapTileLayerID.Death)    Death[xCellIndex][yCellIndex] = tile;
        else if(layerID == MapTileLayerID.Entities) Entities[xCellIndex][yCellIndex] = tile;
        else if(layerID == MapTileLayerID.Fog) Fog[xCellIndex][yCellIndex] = tile;
        else if(layerID == MapTileLayerID.Keys)      Keyholes[xCellIndex][yCellIndex] = tile;
        else
        {
            GuiManager.ErrorMessage("Trying to load a Map Layer in MapData.cs that has no code to handle it: " + layerID);
        }
    }




    private void TryMergeAdditiveMapData(List<string> additiveMapResourceNames)
    {
        // A null list means no additive maps, so there is nothing to merge.
        if (additiveMapResourceNames == null) return;

        foreach (string additiveMapName in additiveMapResourceNames)
        {
            TryMergeAdditiveMapData(additiveMapName);
        }
    }

    private void TryMergeAdditiveMapData(string additiveMapResourceName)
    {
        // Check if user did this for no reason at all
        if (additiveMapResourceName == string.Empty) return;

        // Check if the file doesn't exist
        LoadedXmlData mapLoadedXmlData = new LoadedXmlData(additiveMapResourceName);
        // A file that fails to load is skipped without an error message.
        if (mapLoadedXmlData.HadLoadError) return;

        // now we can blend it together
        MapData additiveMapData = new MapData(mapLoadedXmlData);
        // Building the additive MapData runs CalibrateGIDsForCurrentLevel again, this time with
        // the additive file's tilesets.
        AdditiveMergeFrom(additiveMapData, additiveMapResourceName);
    }



    /// <summary>
    /// Leaves the base map unchanged if the sizes differ. Otherwise, for each layer it copies every
    /// additive tile into a base cell that is still null. Where both maps have a tile, the base
    /// tile is kept and the clash is reported. An additive map with no layers has size 0 by 0, so
    /// it fails the size check unless the base is also empty.
    /// </summary>
    private void AdditiveMergeFrom(MapData add, string additiveFileResource)
    {
        if (m_widthInCells != add.m_widthInCells
            || m_heightInCells != add.m_heightInCells)
        {
            GuiManager.ErrorMessage("Error loading additive map file " + additiveFileResource + ". Dimensions of + (" + add.m_widthInCells + ", " + add.m_heightInCells + ")"
                                                                    + " do not match base map file dimensions of + (" + m_widthInCells + ", " + m_heightInCells + ")");
            return;
        }

        // Both maps register all five layer ids in InitArrays, so looking up Layers[key] on the
        // base finds a grid whenever its arrays were set up.
        foreach (MapTileLayerID key in add.Layers.Keys)
        {
            TiledTile[][] thisLayer = Layers[key];
            TiledTile[][] addLayer = add.Layers[key];

            int ii, jj;
            TiledTile thisTile = null, addTile = null;
            for (ii = 0; ii < m_widthInCells; ii++)
            {
                for (jj = 0; jj < m_heightInCells; jj++)
                {
                    thisTile = thisLayer[ii][jj];
                    addTile = addLayer[ii][jj];

                    if (addTile == null) continue; // don't need to do have to do anything, there's not tile on this square to place

                    // so we have a tile to place, let's see if there's already something there we can't overwrite
                    if (thisTile != null)
                    {
                        GuiManager.ErrorMessage("Additive map " + additiveFileResource + " has a tile that conflicts with a tile in the destination on the " + key + " layer at location (" + ii + ", " + jj + ")");
                        continue;
                    }

                    thisLayer[ii][jj] = addTile;
                }
            }
        }
    }
}
