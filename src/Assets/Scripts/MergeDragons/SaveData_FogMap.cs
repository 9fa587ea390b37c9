/// <summary>
/// Save Data object for FogGroupMapping
/// </summary>
//---------------------------------------------------------------------------

using System;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;

/// <summary>
/// Sync container for the fog map. Its single key Map has the value 0, the same literal key that
/// Export and Import use for the whole grid.
/// </summary>
public class SyncData_FogMap : GGSyncObject
{
    public enum Keys
    {
        Map = 0
    }
}


public class SaveData_FogMap : ISyncObject
{
    /// <summary>
    /// Read accepts any format of 1 or above and reads one layout for all of them. A change to what
    /// Write emits needs a new number here and a matching branch in Read.
    /// </summary>
    public const int Format = 1;       // Version of save data format

    /// <summary>
    /// Jagged grid indexed [x][y]. The outer array is the width and each inner array is one column
    /// of height entries. Null means no map has been read or imported yet.
    /// </summary>
    public FogGroupID[][] m_fogGroupIDMap = null;

    public SaveData_FogMap()
    {
    }

    public SaveData_FogMap(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_FogMap(SyncData_FogMap syncData)
    {
        Import(syncData);
    }

    #region ISyncObject

    public GGSyncObject Export()
    {
        // With no map the result is an empty object. Import then sees no key 0 and leaves its
        // existing map untouched.
        GGSyncObject saveMap = new GGSyncObject();

        if (m_fogGroupIDMap != null)
        {
            GGSyncObject mapData = new GGSyncObject();

            // Each column is stored under its x index and each cell under its y index as the enum
            // name text. A 2 by 3 grid gives key 0 holding two row objects of three strings each;
            // null columns are left out.
            for (int width = m_fogGroupIDMap.Length, x = 0; x < width; x++)
            {
                if (m_fogGroupIDMap[x] != null)
                {
                    int height = m_fogGroupIDMap[x].Length;
                    GGSyncObject mapRow = new GGSyncObject();

                    for (int y = 0; y < height; y++)
                    {
                        mapRow.SetValue(y, m_fogGroupIDMap[x][y].ToString());
                    }

                    mapData.SetValue(x, mapRow);
                }
            }

            saveMap.SetValue(0, mapData);
        }

        return saveMap;
    }

    public void Import(GGSyncObject syncData)
    {
        if (syncData.ContainsKey(0))
        {
            GGSyncObject tileMap = syncData.GetSyncObject(0);
            // The grid is rebuilt from the counts in the sync data, so imported columns may differ
            // in height.
            m_fogGroupIDMap = new FogGroupID[tileMap.GetCount()][];

            for (int x = 0; x < tileMap.GetCount(); x++)
            {
                GGSyncObject row = tileMap.GetSyncObject(x);
                m_fogGroupIDMap[x] = new FogGroupID[row.GetCount()];

                for (int y = 0; y < row.GetCount(); y++)
                {
                    string id = row.GetString(y);

                    try
                    {
                        // Enum.Parse throws on null, empty or unknown names. Such a cell is logged
                        // and set to NONE, so one bad entry does not stop the rest of the grid
                        // from loading.
                        FogGroupID enumID = (FogGroupID)Enum.Parse(typeof(FogGroupID), id);
                        m_fogGroupIDMap[x][y] = enumID;
                    }
                    catch (Exception ex)
                    {
                        GuiManager.ErrorMessage(ex, "Failed to import FogGroupID[" + x + "][" + y + "] : " + id);
                        m_fogGroupIDMap[x][y] = FogGroupID.NONE;
                    }
                }
            }
        }
    }
    #endregion

    #region IBinarySerialization

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);

        // The header is format, width, then the height of column 0 only. Read rebuilds every
        // column with that height and splits the flat list by it, so this layout assumes all
        // columns are the same length.
        int mapWidth = (m_fogGroupIDMap != null) ? m_fogGroupIDMap.Length : 0;
        w.Write( mapWidth );
        w.Write( (mapWidth > 0 && m_fogGroupIDMap[0] != null) ? m_fogGroupIDMap[0].Length : 0 );

        List<string> fogIDs = GetStringListOfFogMapIDs();
        w.Write( fogIDs );
    }


    /// <summary>
    /// Flattens the grid column by column, x outer and y inner. A 2 by 3 grid yields six names,
    /// with cell [i][j] at position i*3+j. A null map gives an empty list.
    /// </summary>
    List<string> GetStringListOfFogMapIDs()
    {
        List<string> ls = new List<string>();
        for ( int i=0; m_fogGroupIDMap != null && i<m_fogGroupIDMap.Length; i++)
        {
            for (int j = 0; j < m_fogGroupIDMap[i].Length; j++)
            {
                ls.Add(m_fogGroupIDMap[i][j].ToString());
            }
        }

        return ls;
    }


    /// <summary>
    /// Inverse of GetStringListOfFogMapIDs, walking the same x-then-y order with a running index,
    /// so cell [1][2] of a 2 by 3 map takes list item 5. The list must hold at least width*height
    /// entries or the indexer throws.
    /// </summary>
    void CreateFogMapFromIDList( List<string> fogIDs, int mapWidth, int mapHeight )
    {
        string fogIdString;
        int index = 0;
        m_fogGroupIDMap = new FogGroupID[mapWidth][];
        for (int i = 0; i < mapWidth; i++)
        {
            m_fogGroupIDMap[i] = new FogGroupID[mapHeight];
            for (int j = 0; j < mapHeight; j++)
            {
                fogIdString = fogIDs[index];
                m_fogGroupIDMap[i][j] = Globals.GetEnumValue<FogGroupID>(fogIdString);
                index++;
            }
        }
    }


    public void Read(GGBinaryReader r)
    {
        // A format below 1 reads nothing more and leaves the current map as it was.
        int formatRead = r.Read<int>();

        if (formatRead >= 1)
        {
            int mapWidth = r.Read<int>();
            int mapHeight = r.Read<int>();
            List<string> fogIDs = r.ReadList<string>();
            CreateFogMapFromIDList(fogIDs, mapWidth, mapHeight);
        }
    }
    #endregion
}
