using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A dragon: a DrawnObject with a name, a home camp, work capacity that it spends and regains by sleeping in a home.
// On its own it flies to what can be harvested and harvests it (each harvest drops the thing's harvest loot and spends
// one work capacity); once it has none left it is tired and flies to the nearest home with room, where it sleeps.
public class Monster : Being
{
    private const float k_harvestSeconds = 1.5f;
    private const float k_reach = 0.1f;

    public static int s_baseNumConcurrentHarvesters = 3;
    public static bool Cheat_AllAutonomyOn;

    // Filled while a level loads (homes name their sleepers and relaxers by GUID); used once the level has loaded.
    public static Dictionary<ulong, ulong> LoadingSleeperToHomeGuidMap = new Dictionary<ulong, ulong>();
    public static Dictionary<ulong, ulong> LoadingRelaxerToHomeGuidMap = new Dictionary<ulong, ulong>();

    private static readonly List<Monster> s_monsters = new List<Monster>();

    public string FirstName = string.Empty;
    public string m_homeLevelID = string.Empty;
    public string m_currentLevelID = string.Empty;
    public bool Summoned;
    public Component_MonsterHome HomeCurrentlyInside;

    private int m_workCapacityLeft;
    private bool m_active = true;
    private DrawnObject m_harvestTarget;
    private float m_harvestSeconds;

    public static IEnumerable<Monster> Monsters { get { return s_monsters; } }
    public static int NumMonsters { get { return s_monsters.Count; } }

    // Dragons out on the board with work left in them.
    public static List<Monster> ActiveMonsters
    {
        get { return s_monsters.Where(m => m.m_active && m.HomeCurrentlyInside == null && m.m_workCapacityLeft > 0).ToList(); }
    }

    public MonsterDefinition MonsterDef { get { return Definition.AsMonsterDef; } }

    protected override void Awake()
    {
        base.Awake();
        s_monsters.Add(this);
    }

    public override void DestroyDrawnObject(DeathReasonID deathReason)
    {
        s_monsters.Remove(this);
        base.DestroyDrawnObject(deathReason);
    }

    public static void Monster_SceneChangeCleanup()
    {
        s_monsters.Clear();
    }

    // A dragon new to the board (not one back from a save) belongs to the level it appears in; in a camp that is its home.
    public override void MainInitialization()
    {
        bool isNew = !m_initialized && !LoadedFromSave;
        base.MainInitialization();
        if (isNew && !IsIcon)
            RefreshWorkCapacity();
        if (isNew && Game.Instance.CurrentLevel != null)
            InitLevelIDs();
    }

    // A dragon on the board never stops updating: it works, tires and seeks its home on its own.
    protected override void Sleep()
    {
        if (IsIcon)
            base.Sleep();
    }

    protected override void Update()
    {
        base.Update();
        Level level = Game.Instance != null ? Game.Instance.CurrentLevel : null;
        if (level == null || level.State != LevelStateID.Playing || Game.IsSimulationPaused() || IsIcon || Dead)
            return;
        if (!m_active || HomeCurrentlyInside != null || MatchState != MatchStateID.Idle || InputManager.DraggedObject == this)
            return;
        if (m_workCapacityLeft > 0)
            Update_Harvesting();
        else
            Update_Tired();
    }

    private void Update_Harvesting()
    {
        if (m_harvestTarget == null || !m_harvestTarget.Verify() || m_harvestTarget.Dead || m_harvestTarget.State != MatchStateID.Idle)
        {
            m_harvestTarget = FindHarvestTarget();
            m_harvestSeconds = 0f;
            return;
        }
        if (!FlyTo(m_harvestTarget.Position2D))
            return;
        m_harvestSeconds += Time.deltaTime;
        if (m_harvestSeconds < k_harvestSeconds)
            return;
        m_harvestSeconds = 0f;
        if (Singleton<Board>.Instance.BoardTooFullForBeingToHarvest)
        {
            m_harvestTarget = null;
            return;
        }
        m_harvestTarget.Definition.HarvestLoot.TryDropWithinRadius(m_harvestTarget, 1, true);
        m_workCapacityLeft--;
        if (m_workCapacityLeft <= 0)
            m_harvestTarget = null;
    }

    // The nearest harvestable no other dragon is on, while fewer than the most dragons that may harvest at once are at it.
    private DrawnObject FindHarvestTarget()
    {
        if (Singleton<Board>.Instance.BoardTooFullForBeingToHarvest || s_monsters.Count(m => m.m_harvestTarget != null) >= s_baseNumConcurrentHarvesters)
            return null;
        return Harvestables
            .Where(h => h != null && h.Verify() && !h.Dead && h.State == MatchStateID.Idle && !s_monsters.Any(m => m.m_harvestTarget == h))
            .OrderBy(h => (h.Position2D - Position2D).sqrMagnitude)
            .FirstOrDefault();
    }

    private void Update_Tired()
    {
        List<Component_MonsterHome> homes = Component_MonsterHome.GetAllMonsterHomes();
        Component_MonsterHome home = homes == null ? null : homes.Where(h => h.HasSleepSpace && !h.m_drawnObject.IsIcon)
            .OrderBy(h => (h.m_drawnObject.Position2D - Position2D).sqrMagnitude).FirstOrDefault();
        if (home != null && FlyTo(home.m_drawnObject.Position2D))
            home.EnterHome(this, HomeEnterReasonID.Sleep, false);
    }

    // True once there; else the dragon swoops off towards it.
    private bool FlyTo(Vector2 target)
    {
        if ((target - Position2D).magnitude <= k_reach)
            return true;
        SwoopOffGridTo(target.x, target.y);
        return false;
    }

    public void InitLevelIDs()
    {
        m_currentLevelID = Game.Instance.CurrentLevel.ID;
        m_homeLevelID = Game.InAHomeArea ? Game.Instance.CurrentLevel.ID : string.Empty;
    }

    public void RefreshWorkCapacity()
    {
        RefreshWorkCapacity(0);
    }

    public void RefreshWorkCapacity(int bonus)
    {
        m_workCapacityLeft = MonsterDef.WorkCapacity + bonus;
    }

    // Inside a home a dragon is hidden and takes no room on the board.
    public void SetActiveState(bool active)
    {
        m_active = active;
        m_harvestTarget = null;
        if (!active)
            VacateMetaCell();
        Root.SetActive(active);
    }

    // Out of its home and active again; the home moves it off its door as its exit movement says.
    public void ExitedHome(bool setToWander, DrawnObject home)
    {
        m_active = true;
    }

    public void TryEjectFromHome()
    {
        if (HomeCurrentlyInside != null)
            HomeCurrentlyInside.ForceDragonOutOfHome(this, Component_MonsterHome.ExitHomeMovementTypeID.SwoopToAnywhere, false);
    }

    public SaveData_Monster GetMonsterSaveDataObject()
    {
        SaveData_Monster data = new SaveData_Monster();
        data.m_homeLevelID = m_homeLevelID;
        data.m_currentLevelID = m_currentLevelID;
        data.m_workCapacityLeft = m_workCapacityLeft;
        data.m_name = FirstName;
        return data;
    }

    public void InitMonsterFromSaveData(SaveData_Monster data)
    {
        m_homeLevelID = data.m_homeLevelID;
        m_currentLevelID = data.m_currentLevelID;
        m_workCapacityLeft = data.m_workCapacityLeft;
        FirstName = data.m_name;
        SetMatchState(MatchStateID.Idle); // off the grid, it swoops nowhere: at rest, as the others are
    }

    // Homes loaded with the level take back the dragons that were sleeping or relaxing in them.
    public static void LevelLoadComplete()
    {
        foreach (Monster monster in s_monsters.ToList())
        {
            ulong homeGuid;
            if (LoadingSleeperToHomeGuidMap.TryGetValue(monster.GUID, out homeGuid))
                TryEnterHome(monster, homeGuid, HomeEnterReasonID.Sleep);
            else if (LoadingRelaxerToHomeGuidMap.TryGetValue(monster.GUID, out homeGuid))
                TryEnterHome(monster, homeGuid, HomeEnterReasonID.Relax);
        }
        LoadingSleeperToHomeGuidMap.Clear();
        LoadingRelaxerToHomeGuidMap.Clear();
    }

    private static void TryEnterHome(Monster monster, ulong homeGuid, HomeEnterReasonID reason)
    {
        if (!GuidMap.ContainsKey(homeGuid))
            return;
        Component_MonsterHome home = GuidMap[homeGuid].GetComponent<Component_MonsterHome>();
        if (home != null)
            home.EnterHome(monster, reason, true);
    }

    public static int GetTotalDragonsDiscovered()
    {
        return MatchObjectDefinition.Definitions.Values.Count(d => d.IsAMonsterDef && d.m_discoveryState != DiscoveryItemStateID.Undiscovered);
    }

    public static int GetTotalWorkCapacity()
    {
        return s_monsters.Sum(m => m.MonsterDef.WorkCapacity);
    }

    public static int GetTotalRemainingWorkCapacity()
    {
        return s_monsters.Sum(m => m.m_workCapacityLeft);
    }

    public static bool IsBoardTooFullOfActiveMonsters()
    {
        return WouldBoardBeTooFullOfActiveMonstersWithNMore(0);
    }

    public static bool WouldBoardBeTooFullOfActiveMonstersWithNMore(int more)
    {
        return Singleton<Board>.Instance.EmptyLivingCells.Count - more < Globals.k_minFreeLivingTiles;
    }

    // All dragons with work left put it into the target, and are then spent.
    public static void SendAllAvailableToWorkOn(DrawnObject target)
    {
        WorkableOn workable = target.WorkableComponent;
        if (workable == null)
            return;
        foreach (Monster monster in ActiveMonsters)
        {
            workable.AddWork(monster.m_workCapacityLeft);
            monster.m_workCapacityLeft = 0;
        }
    }

    public static void SetBestDragons(out string best1, out string best2, out string best3)
    {
        List<string> best = s_monsters.OrderByDescending(m => m.Definition.DragonPower).Select(m => m.Definition.PrefabName).Take(3).ToList();
        best1 = best.Count > 0 ? best[0] : string.Empty;
        best2 = best.Count > 1 ? best[1] : string.Empty;
        best3 = best.Count > 2 ? best[2] : string.Empty;
    }

    // The home nearest the middle of the screen gets the focus (its wake/sleep control shows).
    public static void SetHomeFocus()
    {
        List<Component_MonsterHome> homes = Component_MonsterHome.GetAllMonsterHomes();
        if (homes == null || homes.Count == 0)
            return;
        Vector2 center = CameraManager.Instance.ScreenCenterWorldCoords;
        Component_MonsterHome.FocusedHome = homes.OrderBy(h => ((Vector2)h.transform.position - center).sqrMagnitude).First();
    }

    public static int TryGetCampTotalStars()
    {
        return LevelDataManager.TotalHomeStarsEarned;
    }
}
