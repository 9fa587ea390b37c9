/// <summary>
/// Removal of objects when the board reaches critical mass. It keeps nothing between scenes, so a scene change has nothing to clear.
/// </summary>
public static class CriticalMassRemoval
{
    public static void SceneChangeCleanup()
    {
    }
}
