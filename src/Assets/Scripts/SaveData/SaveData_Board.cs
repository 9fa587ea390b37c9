/*
 * Stores a board's cells and fog map in two formats. Export and Import convert to and from a keyed
 * sync object, with Cells and FogMap as integer keys and each cell filed under its GUID. Write and
 * Read produce and parse a versioned binary stream.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;

public class SyncData_Board : GGSyncObject
{
    public enum Keys
    {
        Cells, 
        FogMap,
    }
}

public class SaveData_Board : ISyncObject
{
    public const int Format = 1;

    public List<SaveData_Cell> m_cellsData;
    public SaveData_FogMap m_fogMapData;

    public SaveData_Board() { }

    public SaveData_Board(GGBinaryReader r)
    {
        Read(r);
    }
    
    public SaveData_Board(SyncData_Board syncData)
    {
        Import(syncData);
    }
    
    public GGSyncObject Export()
    {
        GGSyncObject result = new GGSyncObject();
        
        // A null cell list or fog map is left out of the export entirely; null cells inside the
        // list are skipped.
        if (m_cellsData != null)
        {
            GGSyncObject cellsSyncObject = new GGSyncObject();
            foreach (var cellData in m_cellsData)
            {
                if (cellData != null)
                {
                    var cellSyncObject = cellData.Export();
                    cellsSyncObject.SetValue(cellData.GUID, cellSyncObject);
                }
            }

            result.SetValue((int)SyncData_Board.Keys.Cells, cellsSyncObject);
        }

        if (m_fogMapData != null)
        {
            result.SetValue((int) SyncData_Board.Keys.FogMap, m_fogMapData.Export());
        }
        
        return result;
    }

    public void Import(GGSyncObject syncData)
    {
        if (m_cellsData == null)
        {
            m_cellsData = new List<SaveData_Cell>();
        }
        
        // Clears existing cells before filling, and the unordered list means cell order after a
        // round trip can differ.
        m_cellsData.Clear();
        if (syncData.ContainsKey((int) SyncData_Board.Keys.Cells))
        {
            var cellsSyncObject = syncData.GetSyncObject((int) SyncData_Board.Keys.Cells);
            var cellSyncObjects = cellsSyncObject.GetUnorderedList<SyncData_Cell>();

            foreach (SyncData_Cell syncData_Cell in cellSyncObjects)
            {
                var saveData_cell = new SaveData_Cell(syncData_Cell);
                m_cellsData.Add(saveData_cell);
            }
        }

        // When FogMap is absent the previous m_fogMapData is kept rather than cleared.
        if (syncData.ContainsKey((int)SyncData_Board.Keys.FogMap))
        {
            var fogMapSyncData = syncData.GetSyncObject<SyncData_FogMap>((int) SyncData_Board.Keys.FogMap);
            m_fogMapData = new SaveData_FogMap(fogMapSyncData);
        }
    }

    public void Write(GGBinaryWriter w)
    {
        // Binary layout is the format number, the cell count, each cell, then the fog map; Read
        // must consume fields in this same order.
        w.Write(Format);

        w.Write(m_cellsData.Count);
        foreach (var info in m_cellsData)
        {
            info.Write(w);
        }

        m_fogMapData.Write(w);
    }

    public void Read(GGBinaryReader r)
    {
        int version = (int)r.Read<int>();
        // Any version at or above Format is read with the current layout; older versions are
        // reported and the fields stay as they were.
        if (version >= Format)
        {
            int numCells = r.Read<int>();
            m_cellsData = new List<SaveData_Cell>();
            for (int i = 0; i < numCells; i++)
            {
                m_cellsData.Add(new SaveData_Cell(r));
            }

            m_fogMapData = new SaveData_FogMap(r);
        }
        else
        {
            GuiManager.ErrorMessage(string.Format("Unsupported save format ({0}) when loading: {1}", version, this));
        }
    }
}
