/// <summary>
/// The stages of a challenge level.
/// </summary>
public enum ChallengeLevelDifficultyID
{
    Level1,
    Level2,
    Level3
}
