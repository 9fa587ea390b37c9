public enum LevelDefeatedStateID
{
    None,
    SummonOnslaught,
    ShowDefeatHeadline,
    CameraFade,
    ReturnToWorldMap,
}
