/// <summary>
/// The enemies (Zomblins) of the game, read from the enemy data table; each names its object definition and gives it its hit points.
/// </summary>
public static class EnemyDefinition
{
    private const string k_DataResourceFileName = "_Data_Enemies";

    public static void LoadEnemyDefs()
    {
        ExcelTextDatabase db = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in db.Rows)
        {
            string prefabName = row["Prefab Name"].String();
            if (prefabName != string.Empty && !MatchObjectDefinition.Definitions.ContainsKey(prefabName))
            {
                GuiManager.ErrorMessage("Enemy data names a prefab that is not an object definition: " + prefabName);
            }
            else if (prefabName != string.Empty)
            {
                MatchObjectDefinition.Definitions[prefabName].StartingHP = row["Starting HP"].Float();
            }
        }
    }
}
