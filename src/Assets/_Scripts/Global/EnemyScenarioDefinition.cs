/// <summary>
/// An enemy scenario that a level may name, read from the enemy scenario data table.
/// </summary>
public class EnemyScenarioDefinition
{
    private const string k_DataResourceFileName = "_Data_Enemy Scenarios";

    public static UberDictionary<string, EnemyScenarioDefinition> Scenarios = new UberDictionary<string, EnemyScenarioDefinition>("Scenarios", "EnemyScenarioDefinition.cs");

    public string ID;

    public static void LoadEnemyScenarioDefs()
    {
        ExcelTextDatabase db = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in db.Rows)
        {
            EnemyScenarioDefinition scenario = new EnemyScenarioDefinition();
            scenario.ID = row["Scenario ID"].String();
            if (scenario.ID == string.Empty) continue;

            if (Scenarios.ContainsKey(scenario.ID))
                GuiManager.ErrorMessage("Found two enemy scenarios with the same ID: " + scenario.ID);
            else
                Scenarios.Add(scenario.ID, scenario);
        }
    }
}
