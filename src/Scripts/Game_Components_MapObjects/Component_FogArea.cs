using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Goals;

// One fogged region of the board (a fog group): its fog pieces, the goal that clears it, and the label that shows that goal.
public class Component_FogArea : MonoBehaviour
{
    public FogGroupID m_fogGroup;
    public Goal m_fogGoal;

    private DrawnObject m_drawnObject;
    private readonly List<DrawnObject> m_fogObjects = new List<DrawnObject>();
    private readonly List<Component_FogArea> m_neighbors = new List<Component_FogArea>();
    private bool m_unfogged;

    public bool Init(FogGroupID fogGroup, Level level)
    {
        m_fogGroup = fogGroup;
        m_drawnObject = GetComponent<DrawnObject>();
        if (level.FogGoals.ContainsKey(fogGroup))
            m_fogGoal = level.FogGoals[fogGroup];
        else if (!CloudDungeon.IsCloudDungeonFogId(fogGroup))
        {
            GuiManager.ErrorMessage("Fog group " + fogGroup + " has no fog goal in level " + level.ID);
            return false;
        }
        return true;
    }

    public void Add(DrawnObject fog)
    {
        m_fogObjects.Add(fog);
    }

    // The label sits in the middle of the fog it names.
    public void LockInFinalPosition()
    {
        if (m_fogObjects.Count == 0)
            return;
        Vector2 sum = Vector2.zero;
        foreach (DrawnObject fog in m_fogObjects)
            sum += fog.Position2D;
        sum /= m_fogObjects.Count;
        m_drawnObject.SetRootPosition(sum.x, sum.y);
        UpdateCountText();
    }

    private IEnumerable<IntCoordinate2D> FogCells()
    {
        foreach (DrawnObject fog in m_fogObjects)
        {
            Vector2 grid = Board.MapWorldToGrid(fog.Position2D);
            yield return new IntCoordinate2D(Mathf.FloorToInt(grid.x), Mathf.FloorToInt(grid.y));
        }
    }

    private static readonly IntCoordinate2D[] s_sides = { new IntCoordinate2D(1, 0), new IntCoordinate2D(-1, 0), new IntCoordinate2D(0, 1), new IntCoordinate2D(0, -1) };

    public void FindNeighborFogAreas()
    {
        m_neighbors.Clear();
        FogMap fogMap = Singleton<Board>.Instance.m_fogMap;
        foreach (IntCoordinate2D cell in FogCells())
        {
            foreach (IntCoordinate2D side in s_sides)
            {
                Component_FogArea other = fogMap.GetFogAreaAt(cell.x + side.x, cell.y + side.y);
                if (other != null && other != this && !m_neighbors.Contains(other))
                    m_neighbors.Add(other);
            }
        }
    }

    // The goal shows only where the fog borders land the player can reach.
    public void SetVisibilityBasedOnNeighbors()
    {
        Board board = Singleton<Board>.Instance;
        bool bordersClearLand = false;
        foreach (IntCoordinate2D cell in FogCells())
        {
            foreach (IntCoordinate2D side in s_sides)
            {
                int x = cell.x + side.x;
                int y = cell.y + side.y;
                if (board.InBounds(x, y, true) && board.m_fogMap.IsClearAt(x, y))
                    bordersClearLand = true;
            }
        }
        m_drawnObject.Root.SetActive(bordersClearLand && !m_unfogged);
    }

    public bool IsAnyPremiumType()
    {
        if (m_fogGoal == null)
            return false;
        GameActionTypeID type = m_fogGoal.GoalType;
        return type == GameActionTypeID.PremiumLand || type == GameActionTypeID.PremiumLand2 || type == GameActionTypeID.PremiumLand3;
    }

    public void UpdateCountText()
    {
        if (m_fogGoal != null && m_drawnObject != null)
            m_drawnObject.SetLabel(m_fogGoal.CountLabelText);
    }

    public void Tapped()
    {
        if (m_fogGoal != null && InLevel_UIEventHandler.Exists)
        {
            if (m_fogGoal.GoalType == GameActionTypeID.PremiumLand)
                InLevel_UIEventHandler.Instance.TryShowPremiumLandFogGoalInfoPanel(m_fogGoal.Complete, PremiumCurrencyPackDefinition.GetPremiumLandDefinition().UnityID);
            else
                InLevel_UIEventHandler.Instance.TryShowFogGoalInfoPanel(this);
        }
    }

    // A premium land's goal only opens its purchase: the purchase lifts its fog.
    public void GoalComplete()
    {
        if (!IsAnyPremiumType())
            Unfog();
    }

    public void DEBUG_UnfogInstantly()
    {
        Unfog();
    }

    // The fog lifts: its cells join the board and the areas around it may now show their goals.
    public void Unfog()
    {
        if (m_unfogged)
            return;
        m_unfogged = true;
        Board board = Singleton<Board>.Instance;
        List<IntCoordinate2D> cells = new List<IntCoordinate2D>(FogCells());
        foreach (IntCoordinate2D cell in cells)
            board.m_fogMap.Set(cell.x, cell.y, FogGroupID.NONE);
        foreach (DrawnObject fog in m_fogObjects)
            fog.DestroyDrawnObject();
        m_fogObjects.Clear();
        foreach (IntCoordinate2D cell in cells)
        {
            if (board.m_mapData.Ground[cell.x][cell.y] != null)
                board.LoadCellDuringGameplay_Unfogged(cell.x, cell.y);
        }
        if (board.m_fogMap.FogAreas.ContainsKey(m_fogGroup))
            board.m_fogMap.FogAreas.Remove(m_fogGroup);
        foreach (Component_FogArea neighbor in m_neighbors)
        {
            if (neighbor != null)
                neighbor.SetVisibilityBasedOnNeighbors();
        }
        m_drawnObject.DestroyDrawnObject();
    }
}
