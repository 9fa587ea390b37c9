/*
 * Holds one challenge level's reward, its duplicate-reward gem cost, its difficulty and its time
 * limit, filled from a spreadsheet row or a direct Init call. The TimeLimit getter adjusts the
 * stored seconds by the shared Variant and the difficulty, so callers should read TimeLimit rather
 * than the raw fields.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class ChallengeLevelData
{
	public MatchObjectDefinition Reward;
	public int RewardDupeCostGems;

	public ChallengeLevelDifficultyID Difficulty;

    /// <summary>
    /// Static and shared by every instance, so changing it changes TimeLimit for all loaded levels
    /// at once.
    /// </summary>
    public static ChallengeLevelV2VariantID Variant = MergeDragonsAppConfig.CHALLENGE_LEVEL_VARIANT;
	private float m_timeLimit;
    private float m_v1TimeLimit;
    /// <summary>
    /// Example with 60 stored seconds: Variant0 gives Round(75) = 75; Variant4 gives 75 at Level1
    /// and 60 otherwise; Variant3 gives 45, 51 and 54 for Levels 1 to 3; Variant5 at Level1 returns
    /// the v1 value instead; any other variant returns 60.
    /// </summary>
    public float TimeLimit
    {
		get
        {
            if (Variant == ChallengeLevelV2VariantID.Variant0_Preservation)
            {
                return Mathf.Round(m_timeLimit * 1.25f);
            }
            else if (Variant == ChallengeLevelV2VariantID.Variant4_EasierFirstPartOnly)
            {
                if (Difficulty == ChallengeLevelDifficultyID.Level1)
                {
                    return Mathf.Round(m_timeLimit * 1.25f);
                }
                else
                {
                    return m_timeLimit;
                }
            }
            else if (Variant == ChallengeLevelV2VariantID.Variant3_Harder)
            {
                if (Difficulty == ChallengeLevelDifficultyID.Level1)
                {
                    return Mathf.Round(m_timeLimit * 0.75f);
                }
                else if (Difficulty == ChallengeLevelDifficultyID.Level2)
                {
                    return Mathf.Round(m_timeLimit * 0.85f);
                }
                else if (Difficulty == ChallengeLevelDifficultyID.Level3)
                { 
                    return Mathf.Round(m_timeLimit * 0.9f);
                }
                else
                {
                    // A difficulty outside Levels 1 to 3 reports an error but still returns the
                    // unadjusted time rather than failing.
                    GuiManager.ErrorMessage("Unknown Challenge Time Difficulty ID: " + Difficulty);
                    return m_timeLimit;
                }
            }
            else if (Variant == ChallengeLevelV2VariantID.Variant5_V1TimesPlus2Levels)
            {
                if (Difficulty == ChallengeLevelDifficultyID.Level1)
                {
                    return m_v1TimeLimit;
                }
                else
                {
                    return m_timeLimit;
                }
            }

            return m_timeLimit;
        }
    }

	public ChallengeLevelData()
	{
	}

	/// <summary>
	/// Column names are built by appending challengeIndex to fixed headers, so one row can describe
	/// several challenges side by side.
	/// </summary>
	public ChallengeLevelData(ExcelRow row, string challengeIndex, float timeLimit, ChallengeLevelDifficultyID difficulty, float v1TimeLimit)
	{
        Init
        (
            timeLimit,
            (string)row["Challenge Reward " + challengeIndex],
            (int)row["Reward Dupe Cost Gems " + challengeIndex],
            difficulty,
            v1TimeLimit
        );
	}

	public void Init(float timeLimitSeconds, string rewardID, int rewardDupeCost, ChallengeLevelDifficultyID difficulty, float v1TimeLimit)
	{
		m_timeLimit = timeLimitSeconds;
		Difficulty = difficulty;
        m_v1TimeLimit = v1TimeLimit;

		// An unknown reward ID only reports an error: Reward keeps its prior value, which is null
		// on a new instance, while the other fields are still set.
		if (!MatchObjectDefinition.Definitions.ContainsKey(rewardID))
		{
			GuiManager.ErrorMessage("Challenge Level Data cannot find reward by ID: " + rewardID);
		}
		else
		{
			Reward = MatchObjectDefinition.Definitions[rewardID];
		}
		RewardDupeCostGems = rewardDupeCost;
	}
}
