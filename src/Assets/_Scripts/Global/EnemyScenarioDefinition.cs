/// <summary>
/// An enemy scenario that a level may name, read from the enemy scenario data table.
/// </summary>
public class EnemyScenarioDefinition
{
    private const string k_DataResourceFileName = "_Data_Enemy Scenarios";

    public static UberDictionary<string, EnemyScenarioDefinition> Scenarios = new UberDictionary<string, EnemyScenarioDefinition>("Scenarios", "EnemyScenarioDefinition.cs");

    public string ID;
    public string EnemyPrefab;              // the zomblin that comes
    public float SpawnIntervalSeconds;      // one comes every so often...
    public int SpawnCount;                  // ...this many at a time
    public RangeF OnslaughtSeconds;         // an onslaught comes after a time in this range
    public int OnslaughtSize;               // the first wave's size; each wave after brings one more

    public static void LoadEnemyScenarioDefs()
    {
        ExcelTextDatabase db = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in db.Rows)
        {
            EnemyScenarioDefinition scenario = new EnemyScenarioDefinition();
            scenario.ID = row["Scenario ID"].String();
            if (scenario.ID == string.Empty) continue;
            scenario.EnemyPrefab = row["Enemy Prefab"].String();
            scenario.SpawnIntervalSeconds = row["Spawn Interval Secs"].Float();
            scenario.SpawnCount = row["Spawn Count"].Int32();
            scenario.OnslaughtSeconds = row["Onslaught Secs"].RangeF();
            scenario.OnslaughtSize = row["Onslaught Size"].Int32();

            if (Scenarios.ContainsKey(scenario.ID))
                GuiManager.ErrorMessage("Found two enemy scenarios with the same ID: " + scenario.ID);
            else
                Scenarios.Add(scenario.ID, scenario);
        }
    }
}
