using System.Collections.Generic;

/// <summary>
/// The help arrows that are on: a tip turns one on, the player's doing what it points at turns it off; leaving the scene
/// turns them all off.
/// </summary>
public static class BouncingArrow
{
    private static readonly HashSet<HelpArrowTypeID> s_enabled = new HashSet<HelpArrowTypeID>();

    public static void Enable(HelpArrowTypeID arrow)
    {
        if (arrow != HelpArrowTypeID.NONE)
            s_enabled.Add(arrow);
    }

    public static void Disable(HelpArrowTypeID arrow)
    {
        s_enabled.Remove(arrow);
    }

    public static void SceneExitCleanup()
    {
        s_enabled.Clear();
    }
}
