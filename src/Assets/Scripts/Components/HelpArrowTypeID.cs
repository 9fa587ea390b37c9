// The help arrows that point the player at something (tome tips name them in the data's "Arrow ID").
public enum HelpArrowTypeID
{
    NONE,
    DragonBook,
    ExitLevel,
    Friends,
    LevelWinGoal,
    QuestStar,
    ScrollLock,
    TomeTipPointer
}
