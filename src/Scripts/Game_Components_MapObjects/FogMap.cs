/*
 * Keeps a grid of fog group IDs, one per board cell, and builds the fog pieces and per-group fog
 * areas drawn over it. The constructor fills the grid either from the current save, reconciled
 * against the board's present map data, or from the starting fog layer. FinishInitialization must
 * then be called to spawn a fog object for each fogged cell, collect them into one
 * Component_FogArea per group in FogAreas, and lock in area positions and neighbors. Afterwards
 * the grid is read and changed through FoggedAt, IsClearAt, Set and the indexer, and
 * GetSaveDataObject hands the same grid back for saving.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Goals;
using System.Collections.Generic;

public class FogMap
{
    /// <summary>
    /// Upper bound on fog pieces whose tween is switched on in CreateAllFog.
    /// </summary>
    private const int k_maxFogToAnimate = 30;
    private Level m_levelOwner;
    private FogGroupID[][] m_fogMap; // first array index = Board.widthInCells, second array index = Board.heightInCells
    /// <summary>
    /// Denominator for the animation chance in CreateAllFog; it is adjusted as a loaded grid is
    /// reconciled.
    /// </summary>
    private int m_totalFog;
    /// <summary>
    /// One area per fog group, created on first use in AddToFogAreas when the first cell of that
    /// group is spawned.
    /// </summary>
    public UberDictionary<FogGroupID, Component_FogArea> FogAreas = new UberDictionary<FogGroupID, Component_FogArea>("FogAreas", "FogMap");

    public FogMap(TiledTile[][] startingFogLayer, TiledTile[][] groundLayer, Level levelOwner, bool[][] cellsThatHadSaveDataWithLastLoad)
    {
        m_levelOwner = levelOwner;
        // A non-null current save picks the save path; that path reads the board's map data
        // directly, not the layers passed in.
        if (SaveData_Level.CurrentLoadedData != null) // only need to do this when loading a saved level
        {
            // data loaded from save data
            Init_FromSavedFogMapData(SaveData_Level.CurrentLoadedData.m_boardData.m_fogMapData, cellsThatHadSaveDataWithLastLoad);
        }
        else
        {
            Init_LoadFromBaseData(startingFogLayer);
        }
    }

    public Component_FogArea GetFogAreaAt(int tileX, int tileY)
    {
        // Out-of-range cells and groups with no registered area both yield null, without the error
        // message VerifyIndex would report.
        if (tileX < 0 || tileY < 0 || tileX >= m_fogMap.Length || tileY >= m_fogMap[tileX].Length)
        {
            return null;
        }
        FogGroupID groupID = m_fogMap[tileX][tileY];
        if (!FogAreas.ContainsKey(groupID))
        {
            return null;
        }
        return FogAreas[groupID];
    }

    public void FinishInitialization()
    {
        CreateAllFog();
        // Positions are locked and neighbors searched only after every cell has been added, so
        // each area has its full set of pieces and all other areas already exist.
        LockInAllFogAreaPositions();
    }

    /// <summary>
    /// The saved array is used directly and both checks edit it in place; removal runs first, so
    /// the add pass works on the cleaned grid.
    /// </summary>
    private void Init_FromSavedFogMapData(SaveData_FogMap saveData, bool[][] cellsThatHadSaveDataWithLastLoad)
    {
        // fog 
        m_fogMap = saveData.m_fogGroupIDMap;
        // verify that data isn't outdated
        VerifyLoadedFogMapData_RemoveOutdatedFog();
        VerifyLoadedFogMapData_AddNewFog(cellsThatHadSaveDataWithLastLoad);
    }

    /// <summary>
    /// Counts saved fog cells, then clears any cell whose current fog layer tile is missing or has
    /// no group, taking it back off the count, so fog dropped from the map data disappears from old
    /// saves.
    /// </summary>
    private void VerifyLoadedFogMapData_RemoveOutdatedFog()
    {
        //Make sure fog isn't exclusively in location of ground that doesn't exist anymore
        for (int i = 0; i < Board.Instance.m_widthInCells; i++)
        {
            for (int j = 0; j < Board.Instance.m_heightInCells; j++)
            {
                if (m_fogMap[i][j] != FogGroupID.NONE)
                    m_totalFog++;

                TiledTile checkGroundTile = Board.Instance.m_mapData.Fog[i][j];
                if (checkGroundTile == null || checkGroundTile.FogGroup == FogGroupID.NONE)
                {
                    if (m_fogMap[i][j] != FogGroupID.NONE)
                    {
                        m_fogMap[i][j] = FogGroupID.NONE;
                        m_totalFog--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only cells that had no save data in the last load are touched. First, cells with ground take
    /// whatever group the current fog layer gives them. Then cells without ground may take their
    /// fog layer group only if that group still covers some cell of the grid, so a group absent
    /// from the grid after the first pass stays absent.
    /// </summary>
    private void VerifyLoadedFogMapData_AddNewFog(bool[][] cellsThatHadSaveDataWithLastLoad)
    {
        // For expanded dragons, update any terrain that hasn't been seen yet
        for (int x = 0; x < Board.Instance.m_widthInCells; ++x)
        {
            for (int z = 0; z < Board.Instance.m_heightInCells; ++z)
            {
                if (cellsThatHadSaveDataWithLastLoad[x][z])
                {
                    continue;
                }

                if (Board.Instance.m_mapData.Ground[x][z] == null)
                {
                    continue;
                }

                TiledTile fogTile = Board.Instance.m_mapData.Fog[x][z];
                if (fogTile == null)
                {
                    m_fogMap[x][z] = FogGroupID.NONE;
                }
                else if(m_fogMap[x][z] != fogTile.FogGroup)
                {
                    m_fogMap[x][z] = fogTile.FogGroup;
                    m_totalFog++;
                }
            }
        }

        // Gather set of up to date fog groups 
        HashSet<FogGroupID> validFogGroupIds = new HashSet<FogGroupID>();
        for (int x = 0; x < Board.Instance.m_widthInCells; ++x)
        {
            for (int z = 0; z < Board.Instance.m_heightInCells; ++z)
            {
                if (m_fogMap[x][z] != FogGroupID.NONE)
                {
                    validFogGroupIds.Add(m_fogMap[x][z]);
                }
            }
        }

        // For expanded dragons, update any valid fog that hasn't been seen yet
        for (int x = 0; x < Board.Instance.m_widthInCells; ++x)
        {
            for (int z = 0; z < Board.Instance.m_heightInCells; ++z)
            {
                if (cellsThatHadSaveDataWithLastLoad[x][z])
                {
                    continue;
                }

                if (Board.Instance.m_mapData.Ground[x][z] != null)
                {
                    continue;
                }

                TiledTile fogTile = Board.Instance.m_mapData.Fog[x][z];
                if (fogTile == null)
                {
                    continue;
                }

                if (fogTile.FogGroup == FogGroupID.NONE)
                {
                    continue;
                }

                if(m_fogMap[x][z] == fogTile.FogGroup)
                {
                    continue;
                }

                if(!validFogGroupIds.Contains(fogTile.FogGroup))
                {
                    continue;
                }

                // Only a cell going from clear to fogged adds to the count; swapping one group for
                // another does not.
                if(m_fogMap[x][z] == FogGroupID.NONE)
                {
                    ++m_totalFog;
                }

                m_fogMap[x][z] = fogTile.FogGroup;
            }
        }
    }

    /// <summary>
    /// Builds a fresh width by height grid from the starting layer; a null tile means a clear cell.
    /// </summary>
    private void Init_LoadFromBaseData(TiledTile[][] startingFogLayer)
    {
        m_fogMap = new FogGroupID[Board.Instance.m_widthInCells][];
        for (int x = 0; x < Board.Instance.m_widthInCells; ++x)
        {
            m_fogMap[x] = new FogGroupID[Board.Instance.m_heightInCells];
            for (int z = 0; z < Board.Instance.m_heightInCells; ++z)
            {
                TiledTile fogTile = startingFogLayer[x][z];
                m_fogMap[x][z] = fogTile == null ? FogGroupID.NONE : fogTile.FogGroup;
                m_totalFog++;
            }
        }
    }

    private void CreateAllFog()
    {
        // Also guards the division below against zero.
        if (m_totalFog <= 0) return;
        // Example: 120 counted fog cells gives 30 / 120 = 0.25 per cell; numAnimated caps the
        // animated pieces at 30 whatever Globals.Chance returns.
        float chance = (float)k_maxFogToAnimate / m_totalFog;

        bool animate = false;
        int numAnimated = 0;
        for (int x = 0; x < Board.Instance.m_widthInCells; ++x)
        {
            for (int z = 0; z < Board.Instance.m_heightInCells; ++z)
            {
                if (m_fogMap[x][z] != FogGroupID.NONE)
                {
                    animate = numAnimated < k_maxFogToAnimate && Globals.Chance(chance);
                    CreateFogObjectAtIndex(x, z, animate);
                    if (animate) numAnimated++;
                }
            }
        }
    }

    /// <summary>
    /// Creates the group's area on first use. If the prefab lacks Component_FogArea or Init fails,
    /// the area is not registered and this piece joins no area; the next cell of that group tries
    /// to create the area again.
    /// </summary>
    private void AddToFogAreas(int xIndex, int yIndex, DrawnObject fog)
    {
        FogGroupID groupId = GetFogGroupId(xIndex, yIndex);
        if (groupId == FogGroupID.NONE)
            return;

        bool success = false;
        if (!FogAreas.ContainsKey(groupId))
        {
            DrawnObject fogArea = DrawnObject.Create(GetFogAreaPrefab(groupId), null, -0.5f);
            Component_FogArea fogComponent = fogArea.GetComponent<Component_FogArea>();
            if (fogComponent == null) return;
            success = fogComponent.Init(groupId, m_levelOwner);
            if (success)
            {
                FogAreas.Add(groupId, fogComponent);
            }
        }
        else
        {
            success = true;
        }

        if (success) FogAreas[groupId].Add(fog);
    }

    private string GetFogAreaPrefab(FogGroupID fogId)
    {
        if (CloudDungeon.IsCloudDungeonFogId(fogId))
        {
            return "FloatingTextPro_CloudDungeon_Fog_Goal";
        }
        return "FloatingTextPro_Fog_Goal";
    }

    private void LockInAllFogAreaPositions()
    {
        foreach (Component_FogArea area in FogAreas.Values)
        {
            area.LockInFinalPosition();
            area.FindNeighborFogAreas();
        }
    }

    public void SetVisibilityOfFogUI()
    {
        foreach (var area in FogAreas.Values)
        {
            // Cloud dungeon areas are unfogged once their keyhole cell is found and unlocked; a
            // missing keyhole cell leaves the area as it is. Every area then updates its
            // visibility from its neighbors.
            if (CloudDungeon.IsCloudDungeonFogId(area.m_fogGroup))
            {
                Cell keyholeCell = CloudDungeon.FindKeyholeCellForFogId(area.m_fogGroup);
                if(keyholeCell != null && keyholeCell.IsUnlocked)
                {
                    area.Unfog();
                }
            }

            area.SetVisibilityBasedOnNeighbors();
        }
    }

    private void CreateFogObjectAtIndex(int xIndex, int yIndex, bool animate)
    {
        FogGroupID groupID = GetFogGroupId(xIndex, yIndex);

        // The group's goal type picks the prefab: cloud dungeon groups map to CloudDungeon, and
        // other groups look up the level's fog goal for that group.
        GameActionTypeID goalID = GetFogGoalId(groupID);
        var fogPrefabName = GetFogPrefabName(goalID);

        DrawnObject fogObj = DrawnObject.Create(fogPrefabName, null, -0.5f);
        fogObj.Definition.IsFog = true;
        // Half-cell offsets on both axes place the piece at the middle of grid cell (x, y).
        fogObj.SetRootPosition(Board.MapGridToWorld((float)xIndex + 0.5f, (float)yIndex + 0.5f));
        // Tweens are only switched on here; pieces not chosen keep the prefab's tween state.
        if (animate)
        {
            Component_BaseAnimTween animTween = fogObj.GetComponentInChildren<Component_BaseAnimTween>();
            if (animTween != null)
            {
                animTween.enabled = true;
            }
        }

        AddToFogAreas(xIndex, yIndex, fogObj);
    }

    /// <summary>
    /// The y bound comes from the first column only, which relies on every column having the same
    /// height, as Init_LoadFromBaseData makes them.
    /// </summary>
    public bool VerifyIndex(int xIndex, int yIndex)
    {
        if (xIndex < 0 || xIndex >= m_fogMap.Length)
        {
            GuiManager.ErrorMessage("Fog Map x index out of bounds: " + xIndex);
            return false;
        }

        if (yIndex < 0 || yIndex >= m_fogMap[0].Length)
        {
            GuiManager.ErrorMessage("Fog Map y index out of bounds: " + yIndex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gives direct access to a column with no bounds check or error message; an out-of-range x
    /// throws IndexOutOfRangeException.
    /// </summary>
    public FogGroupID[] this[int xIndex]
    {
        get { return m_fogMap[xIndex]; }
    }

    /// <summary>
    /// Out-of-range cells report an error and count as not fogged; IsClearAt treats them as clear,
    /// so the two agree.
    /// </summary>
    public bool FoggedAt(int xIndex, int yIndex)
    {
        if (!VerifyIndex(xIndex, yIndex)) return false;
        return m_fogMap[xIndex][yIndex] != FogGroupID.NONE;
    }

    public bool IsClearAt(int xIndex, int yIndex)
    {
        if (!VerifyIndex(xIndex, yIndex)) return true;
        return m_fogMap[xIndex][yIndex] == FogGroupID.NONE;
    }

    /// <summary>
    /// Changes only the grid value; spawned fog objects and areas are not touched here.
    /// </summary>
    public void Set(int xIndex, int yIndex, FogGroupID fogGroup)
    {
        if (!VerifyIndex(xIndex, yIndex)) return;
        m_fogMap[xIndex][yIndex] = fogGroup;
    }

    private FogGroupID GetFogGroupId(int x, int y)
    {
        return m_fogMap[x][y];
    }

    private GameActionTypeID GetFogGoalId(FogGroupID fogGroup)
    {
        if (CloudDungeon.IsCloudDungeonFogId(fogGroup))
        {
            return GameActionTypeID.CloudDungeon;
        }
        return m_levelOwner.FogGoals[fogGroup].GoalType;
    }

    #region fogAreas
    /// <summary>
    /// Only these five goal types have fog prefabs; a goal type missing here makes GetFogPrefabName
    /// throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<GameActionTypeID, string> fogPrefabMap = new Dictionary<GameActionTypeID, string>()
    {
        {GameActionTypeID.PremiumLand, "Fog_Gold"},
        {GameActionTypeID.PremiumLand2, "Fog_Gold"},
        {GameActionTypeID.PremiumLand3, "Fog_Gold"},
        {GameActionTypeID.DragonPower, "Fog_Purple"},
        {GameActionTypeID.CloudDungeon, "Fog_Cloud_Dungeon"},
    };

    private string GetFogPrefabName(GameActionTypeID fogGoal)
    {
        return fogPrefabMap[fogGoal];
    }

    /// <summary>
    /// Returns the first area, in FogAreas' enumeration order, whose goal is PremiumLand, or null;
    /// the two methods below do the same for PremiumLand2 and PremiumLand3.
    /// </summary>
    public Component_FogArea GetPremiumFogArea()
    {
        foreach(Component_FogArea fogArea in FogAreas.Values)
        {
            if(fogArea.m_fogGoal.GoalType == GameActionTypeID.PremiumLand)
            {
                return fogArea;
            }
        }
        return null;
    }

    public Component_FogArea GetPremiumFogArea2()
    {
        foreach(Component_FogArea fogArea in FogAreas.Values)
        {
            if(fogArea.m_fogGoal.GoalType == GameActionTypeID.PremiumLand2)
            {
                return fogArea;
            }
        }
        return null;
    }

    public Component_FogArea GetPremiumFogArea3()
    {
        foreach(Component_FogArea fogArea in FogAreas.Values)
        {
            if(fogArea.m_fogGoal.GoalType == GameActionTypeID.PremiumLand3)
            {
                return fogArea;
            }
        }
        return null;
    }
#endregion

    /// <summary>
    /// The save object holds the live array, not a copy, so later Set calls also change what it
    /// will save.
    /// </summary>
    public SaveData_FogMap GetSaveDataObject()
    {
        SaveData_FogMap saveObj = new SaveData_FogMap();
        saveObj.m_fogGroupIDMap = m_fogMap;
        return saveObj;
    }
}
