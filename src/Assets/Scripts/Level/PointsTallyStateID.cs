public enum PointsTallyStateID
{
    NONE,
    PlayerScoreTickUp,
    SpeedBonusTickUp,
    SpeedBonusQualityStamp,
    PlayerScoreQualityStamp,
    NewHighScoreRecord,
    WaitForContinueTap,
}
