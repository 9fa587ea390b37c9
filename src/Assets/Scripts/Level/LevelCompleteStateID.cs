public enum LevelCompleteStateID
{
    None,
    PauseBeforeHealDeadLand,
    HealDeadLand,
    BringDeadThingsToLife,
    CreateLifeOnEmptyTiles,
    UnSummon,
    LevelWinBanner,
    PauseBeforeLevelStatsScreen,
    StarTally,
    TimeTally,
    PointsTally,
    BringHomeMenu,
    ReturnToWorldMap,
}
