public enum LevelStateID
{
    None,
    Playing,
    Complete,
    Defeat,
    Resetting,
}
