/// <summary>
/// The projectiles that shooting objects fire, read from the projectile data table; each names the object that shoots it.
/// </summary>
public static class ProjectileDefinition
{
    private const string k_DataResourceFileName = "_Data_Projectiles";

    public static void LoadProjectileDefinitions()
    {
        ExcelTextDatabase db = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in db.Rows)
        {
            string shooter = row["Shooter"].String();
            if (shooter != string.Empty && (!MatchObjectDefinition.Definitions.ContainsKey(shooter) || !MatchObjectDefinition.Definitions[shooter].Shoots))
            {
                GuiManager.ErrorMessage("Projectile data names a shooter that is not an object definition that shoots: " + shooter);
            }
        }
    }
}
