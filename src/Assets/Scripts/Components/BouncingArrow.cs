/// <summary>
/// The help arrows: a tip turns one on, the player's doing what it points at turns it off; leaving the scene turns them all
/// off. An arrow is only drawn, and nothing here draws it.
/// </summary>
public static class BouncingArrow
{
    public static void Enable(HelpArrowTypeID arrow)
    {
    }

    public static void Disable(HelpArrowTypeID arrow)
    {
    }

    public static void SceneExitCleanup()
    {
    }
}
