/*
 * Reports level start and level end to analytics through GGAnalyticsHelper, and both methods do
 * nothing when the level is null. EndLevel works out which star chains are complete and sends them
 * with the counters in the shared LevelStats. Neither method resets those counters, so the values
 * they hold when EndLevel is called are the ones that get reported.
 */
namespace BrataRen.MergeDragons
{
    public static class LevelUtils
    {
        #region VARIABLES
        /// <summary>
        /// One instance for the whole program. Stats hands out this same object, so every caller
        /// updates and reads the same counters.
        /// </summary>
        private static LevelStats levelStats = new LevelStats();
        public static LevelStats Stats { get { return levelStats; } }
        #endregion VARIABLES

        public static void StartLevel(Level i_level)
        {
            if (i_level != null)
            {
                // The second argument is true when the level has no save file. Attempts are
                // TimesWon + TimesLost: with 3 wins and 2 losses, the call sends 3 and 5.
                GGAnalyticsHelper.SendStartLevelEvent(i_level.Data.IsAHomeArea,
                                                      !i_level.HasSaveFile,
                                                      i_level.ID,
                                                      i_level.Data.TimesWon,
                                                      i_level.Data.TimesWon + i_level.Data.TimesLost,
                                                      -1,
                                                      Currencies.GetCurrencyAmount(CurrencyID.Emblems),
                                                      Currencies.GetCurrencyAmount(CurrencyID.Premium),
                                                      Currencies.GetCurrencyAmount(CurrencyID.Stone),
                                                      i_level.Data.IsSecret,
                                                      i_level.Data.IsChallenge);
            }
        }

        public static void EndLevel(Level i_level, EnumLevelEndStatus i_levelEndStatus)
        {
            if (i_level != null)
            {
                bool starAGot = false;
                bool starBGot = false;
                bool starCGot = false;

                // A complete goal on chain A, B or C sets that chain's flag, and goals on any
                // other chain are ignored. Several complete goals on one chain still give a single
                // true.
                var starGoals = GoalManager.StarGoals;
                foreach (Goal goal in starGoals)
                {
                    if (goal.Complete)
                    {
                        if (goal.ChainID == GoalChainID.A)
                        {
                            starAGot = true;
                        }
                        else if (goal.ChainID == GoalChainID.B)
                        {
                            starBGot = true;
                        }
                        else if (goal.ChainID == GoalChainID.C)
                        {
                            starCGot = true;
                        }
                    }
                }

                // Home areas always report the CAMP status, replacing whatever status the caller
                // passed.
                if (i_level.Data.IsAHomeArea)
                {
                    i_levelEndStatus = EnumLevelEndStatus.CAMP;
                }

                // Non-home levels send PlayerTime.Time as the duration, while home areas send
                // SessionDuration.Time. The optional-challenge flag is true only for a challenge
                // level while CHALLENGE_LEVELS_OPTIONAL is set.
                GGAnalyticsHelper.SendEndLevelEvent(i_levelEndStatus, i_level.ID, i_level.Data.TimesWon + i_level.Data.TimesLost, -1, !i_level.Data.IsAHomeArea ? i_level.PlayerTime.Time : i_level.SessionDuration.Time, i_level.Points,
                                                    Stats.mergeCount, Stats.movesCount, Stats.orderCount, Stats.comboCount,
                                                    starAGot, starBGot, starCGot,
                                                    Stats.coinsEarned, Stats.gemsEarned, Stats.stonesEarned,
                                                    Stats.noOfTilesHealedByMerge, Stats.noOfTilesHealedByHearts, Stats.noOfTilesHealedByBoosts, Stats.noOfTilesHealedByAutomaticallyAtEnd, Stats.allTilesHealed,
                                                    i_level.Data.IsSecret, i_level.Data.IsAHomeArea, i_level.Data.IsChallenge, i_level.Data.IsChallenge && MergeDragonsAppConfig.CHALLENGE_LEVELS_OPTIONAL,
                                                    Stats.totalDeadLandLeft, Stats.totalSuperDeadLandLeft, Stats.totalHealAmountNeededForDeadTilesAtEnd);
            }
        }
    }
}
