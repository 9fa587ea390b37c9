using System.Collections.Generic;
using UnityEngine;

// Lets zomblins onto a level that has an enemy scenario: one now and then from the lairs (spawn nexuses), and in
// onslaughts, waves that come quickly one after another. The level's scenario says which zomblin, how often and how many.
public class EnemyDirector : Singleton<EnemyDirector> {
    private const float k_rapidSpawnSeconds = 2f;

    private EnemyScenarioDefinition m_scenario;

    private EnemyDirectorSpawnStateID m_spawnState;
    private OnslaughtStateID m_onslaughtState;
    private float m_normalSpawnIntervalSeconds;
    private int m_numToSpawnThisInterval;
    private int m_totalSpawned_Normal;
    private int m_numSpawned_thisOnslaught;
    private int m_numSpawnedThisInterval;
    private int m_onslaughtWave;
    private int m_numToSpawnThisOnslaught;
    private SaveData_RangeF m_onslaughtTimeRange;
    private Timer m_spawnTimer;
    private Timer m_onslaughtTimer;
    private Timer m_onslaughtRapidSpawnTimer;
    private int m_initialSpawnPointItemLevelTotal;

    private void Awake() {
        m_onslaughtRapidSpawnTimer = new Timer(k_rapidSpawnSeconds);
        TakeScenario();
    }

    // The first time the current level's scenario is seen, its timings and counts become the director's.
    private bool TakeScenario() {
        if (m_scenario == null && Game.Instance != null && Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.Data.HasEnemyScenario) {
            m_scenario = Game.Instance.CurrentLevel.Data.EnemyScenario;
            m_normalSpawnIntervalSeconds = m_scenario.SpawnIntervalSeconds;
            m_numToSpawnThisInterval = m_scenario.SpawnCount;
            m_onslaughtTimeRange = new SaveData_RangeF { m_min = m_scenario.OnslaughtSeconds.Min, m_max = m_scenario.OnslaughtSeconds.Max };
            m_spawnTimer = new Timer(m_normalSpawnIntervalSeconds);
            m_onslaughtTimer = new Timer(Random.Range(m_onslaughtTimeRange.m_min, m_onslaughtTimeRange.m_max));
        }
        return m_scenario != null;
    }

    private bool Running {
        get {
            return TakeScenario() && !DEBUG.EnemiesOff && !Game.IsSimulationPaused();
        }
    }

    private void Update() {
        if (!Running)
            return;

        m_spawnTimer.Update(Time.deltaTime);
        if (m_spawnTimer.Done) {
            for (m_numSpawnedThisInterval = 0; m_numSpawnedThisInterval < m_numToSpawnThisInterval; m_numSpawnedThisInterval++)
                Cheat_SpawnNextEnemy();
            m_spawnTimer.Reset();
        }

        m_onslaughtTimer.Update(Time.deltaTime);
        if (m_onslaughtTimer.Done)
            ForceNextOnslaught();

        if (m_numSpawned_thisOnslaught < m_numToSpawnThisOnslaught) {
            m_onslaughtRapidSpawnTimer.Update(Time.deltaTime);
            if (m_onslaughtRapidSpawnTimer.Done) {
                ForceAnEnemy();
                m_numSpawned_thisOnslaught++;
                m_onslaughtRapidSpawnTimer.Reset();
            }
        }
    }

    private static List<EnemySpawnNexus> Nexuses(bool onlyUnspawned) {
        List<EnemySpawnNexus> nexuses = new List<EnemySpawnNexus>();
        foreach (EnemySpawnNexus nexus in FindObjectsOfType<EnemySpawnNexus>()) {
            if (!string.IsNullOrEmpty(nexus.m_enemyPrefabName) && (!onlyUnspawned || nexus.CanSpawn))
                nexuses.Add(nexus);
        }
        return nexuses;
    }

    // The next zomblin waiting in a lair comes out.
    public void Cheat_SpawnNextEnemy() {
        List<EnemySpawnNexus> nexuses = Nexuses(true);
        if (nexuses.Count == 0)
            return;
        nexuses[Random.Range(0, nexuses.Count)].SpawnEnemy();
        m_totalSpawned_Normal++;
    }

    // A zomblin comes whether or not a lair is waiting: at a lair if there is one, else at the board's edge.
    public void ForceAnEnemy() {
        if (!TakeScenario())
            return;
        List<EnemySpawnNexus> nexuses = Nexuses(false);
        if (nexuses.Count > 0) {
            EnemySpawnNexus nexus = nexuses[Random.Range(0, nexuses.Count)];
            DrawnObject.CreateAtPointAndSwoopToFreeCell(nexus.m_enemyPrefabName, nexus.GetComponent<DrawnObject>().Position2D);
            return;
        }
        List<Cell> edge = Singleton<Board>.Instance.OutterRingCells;
        if (edge == null || edge.Count == 0)
            return;
        DrawnObject.CreateAtPointAndSwoopToFreeCell(m_scenario.EnemyPrefab, edge[Random.Range(0, edge.Count)].Center);
    }

    public void ForceNextOnslaught() {
        if (!TakeScenario())
            return;
        m_numToSpawnThisOnslaught = m_scenario.OnslaughtSize + m_onslaughtWave;
        m_onslaughtWave++;
        m_numSpawned_thisOnslaught = 0;
        m_onslaughtRapidSpawnTimer.Reset();
        m_onslaughtTimer = new Timer(Random.Range(m_onslaughtTimeRange.m_min, m_onslaughtTimeRange.m_max));
    }

    public SaveData_EnemyDirector GetSaveDataObject() {
        SaveData_EnemyDirector data = new SaveData_EnemyDirector();
        data.m_spawnState = m_spawnState;
        data.m_onslaughtState = m_onslaughtState;
        data.m_normalSpawnIntervalSeconds = m_normalSpawnIntervalSeconds;
        data.m_numToSpawnThisInterval = m_numToSpawnThisInterval;
        data.m_totalSpawned_Normal = m_totalSpawned_Normal;
        data.m_numSpawned_thisOnslaught = m_numSpawned_thisOnslaught;
        data.m_numSpawnedThisInterval = m_numSpawnedThisInterval;
        data.m_onslaughtWave = m_onslaughtWave;
        data.m_numToSpawnThisOnslaught = m_numToSpawnThisOnslaught;
        data.m_onslaughtTimeRange = m_onslaughtTimeRange;
        data.m_spawnTimer = m_spawnTimer.GetSaveDataObject();
        data.m_onslaughtTimer = m_onslaughtTimer.GetSaveDataObject();
        data.m_onslaughtRapidSpawnTimer = m_onslaughtRapidSpawnTimer.GetSaveDataObject();
        data.m_initialSpawnPointItemLevelTotal = m_initialSpawnPointItemLevelTotal;
        return data;
    }

    public void InitFromSaveData(SaveData_EnemyDirector data) {
        TakeScenario();
        m_spawnState = data.m_spawnState;
        m_onslaughtState = data.m_onslaughtState;
        m_normalSpawnIntervalSeconds = data.m_normalSpawnIntervalSeconds;
        m_numToSpawnThisInterval = data.m_numToSpawnThisInterval;
        m_totalSpawned_Normal = data.m_totalSpawned_Normal;
        m_numSpawned_thisOnslaught = data.m_numSpawned_thisOnslaught;
        m_numSpawnedThisInterval = data.m_numSpawnedThisInterval;
        m_onslaughtWave = data.m_onslaughtWave;
        m_numToSpawnThisOnslaught = data.m_numToSpawnThisOnslaught;
        if (data.m_onslaughtTimeRange != null)
            m_onslaughtTimeRange = data.m_onslaughtTimeRange;
        if (data.m_spawnTimer != null)
            m_spawnTimer.InitFromSaveData(data.m_spawnTimer);
        if (data.m_onslaughtTimer != null)
            m_onslaughtTimer.InitFromSaveData(data.m_onslaughtTimer);
        if (data.m_onslaughtRapidSpawnTimer != null)
            m_onslaughtRapidSpawnTimer.InitFromSaveData(data.m_onslaughtRapidSpawnTimer);
        m_initialSpawnPointItemLevelTotal = data.m_initialSpawnPointItemLevelTotal;
    }
}
