using System.Collections.Generic;


public class LevelDataManager
{
    private const string k_DataResourceFileName = "_Data_Levels";

    public static UberDictionary<string, LevelData> LevelData = new UberDictionary<string, LevelData>("LevelData", "LevelDataManager.cs");
    public static int TotalStarsEarned { get { return TotalLevelStarsEarned + TotalHomeStarsEarned; } }
    public static List<LevelData> LevelsThatDestroyZomblinTowers = new List<LevelData>();


    public static int TotalLevelStarsEarned = 0;
    public static int TotalLevelStarsPossible = 0;

    public static int TotalHomeStarsEarned = 0;
    public static int TotalHomeStarsPossible = 0;




    public static int TotalStarsPossible { 
        get {
            return TotalLevelStarsPossible + TotalHomeStarsPossible;
        }
    }



    public static void LoadLevelData()
    {
        LoadSheet();

        ReTallyNumStarsEarned();
    }


    public static void ReloadFromSave()
    {
        LevelData.Clear();
        LevelsThatDestroyZomblinTowers.Clear();
        LoadSheet();

        ReTallyNumStarsEarned();
    }


    /// <summary>
    /// After all level data is loaded, we have a final process step that will use all the level data info to determine if
    /// it is a variant level of a base level, etc. That's why this is a separate loop.
    /// </summary>
    private static void LoadSheet()
    {
        ExcelTextDatabase db = new ExcelTextDatabase(k_DataResourceFileName);

        foreach(ExcelRow row in db.Rows)
        {
            string key = row["Level ID"].String();
            if (key == string.Empty) continue;

            var newLevel = new LevelData(row);
            LevelData.Add(key, newLevel);
            
            // Also have TestLevelService grab the data for its checks
            BrataRen.MergeDragons.LorraVex.GetLevelTestToolService().AddLevelData(key, newLevel);

            if(newLevel.HasZomblinTower) LevelsThatDestroyZomblinTowers.Add(newLevel);
        }

        // Now that we have all the levels in here, we can start determining things that are a combination of different levels in this data (like that a variant level links to a "real" level).
        foreach(LevelData level in LevelData.Values)
        {
            level.PostLoadProcess();
        }
    }

    


    public static int GetNumLevelsWon()
    {
        int total = 0;
        foreach(LevelData levelData in LevelData.Values)
        {
            if(levelData.EverCompleted) total += 1;
        }
        return total;
    }


    public static LevelData GetLevelThatDestroysZomblinTowerOfTypeAtIndex(string towerType, int indexOfTowerType)
    {
        int typeMatches = 0;
        foreach(LevelData levelData in LevelsThatDestroyZomblinTowers)
        {
            if(levelData.ZomblinTowerID != towerType) continue;

            if(typeMatches == indexOfTowerType)
            {
                return levelData;
            }
            else typeMatches += 1;
        }

        return null;
    }



    public static void ReTallyNumStarsEarned()
    {
        int baseLevelsEarned = 0;
        int homeLevelsEarned = 0;


        foreach (LevelData levelData in LevelData.Values)
        {
            // it's the one we're parsing the goals for right now, so pull the goal data from the singleton
            if (levelData.IsAHomeArea && Game.InAHomeArea && Game.Instance.CurrentLevel.ID == levelData.LevelID)
            {
                homeLevelsEarned += Game.Instance.CurrentLevel.Data.GoalsCompleteInAllChains;
            }
            else if (levelData.IsAHomeArea && levelData.HomeStats != null)
            {
                homeLevelsEarned += levelData.HomeStats.m_starsEarned;
            }
            else
            {
                baseLevelsEarned += levelData.CombinedStarTotal;
            }
        }

        TotalLevelStarsEarned = baseLevelsEarned;

        if(TotalHomeStarsEarned < homeLevelsEarned)
        {
            if(BrataRen.MergeDragons.LorraVex.GetFriendService().HasCampProfileBeenSet())
            {
                GGUserModel.Player me = BrataRen.MergeDragons.LorraVex.GetFriendService().GetMyUserModel();
                BrataRen.MergeDragons.LorraVex.GetFriendService().SetUserStats(me.DragonPower, homeLevelsEarned, me.Score, me.DragonsDiscovered, me.BestLevelId, () => { }, () => { });
            }
        }
        TotalHomeStarsEarned = homeLevelsEarned;


        Currencies.UpdateShopPips();

        if (Singleton<InLevel_UIEventHandler>.Exists)
        {
            Singleton<InLevel_UIEventHandler>.Instance.ForceUpdateHomeStarTally(true);
        }
    }




    public static int GetTotalDragonPowerInAllCamps()
    {
        int total = 0;
        foreach (LevelData levelData in LevelData.Values)
        {
            if (levelData.IsAHomeArea && levelData.HomeStats != null)
            {
                total += levelData.HomeStats.m_dragonPower;
            }
        }

        return total;
    }

    public static string GetIdOfBestHome()
    {
        string bestHomeId = "MonsterHouse_1";
        if (Game.InAHomeArea || Game.GameState == GameStateID.InLevel)
        {
            bestHomeId = GetIdOfBestHome();
        }
        else
        {
            foreach (LevelData levelData in LevelData.Values)
            {
                if (levelData.IsAHomeArea && levelData.HomeStats != null)
                {
                    bestHomeId = levelData.HomeStats.m_bestHomeId;
                    break;  // This is OK right now because all homes have the same bestHomeID. This needs to change if we have multiple tiers of homes with different best ids.
                }
            }
        }

        return bestHomeId;
    }

    public static int GetBestHomeDiscount()
    {
        int bestHomeDiscount = 0;
        if (Game.InAHomeArea || Game.GameState == GameStateID.InLevel)
        {
            string bestHomeId = GetIdOfBestHome();
            bestHomeDiscount = (int)MatchObjectDefinition.Definitions[bestHomeId].FloatRegister3;
        }
        else
        {
            foreach (LevelData levelData in LevelData.Values)
            {
                if (levelData.IsAHomeArea && levelData.HomeStats != null)
                {
                    bestHomeDiscount = levelData.HomeStats.m_homeSleepDiscount;
                    break;  // This is OK right now because all homes have the same bestHomeID. This needs to change if we have multiple tiers of homes with different best ids.
                }
            }
        }
        return bestHomeDiscount;
    }


    /// <summary>
    /// This is a test to see if the level required to unlock the feature has been completed by the user already.
    /// </summary>
    public static bool UnlockedRewardsYet()
    {
        if(!LevelData.ContainsKey(LevelIDThatRewardsUnlockOn))
        {
            GuiManager.ErrorMessage("Could not find Level ID " + LevelIDThatRewardsUnlockOn + " in the LevelData dictionary.");
            return true;
        }

        if(Game.InLevelOrHome && Game.Instance.CurrentLevel.ID == LevelIDThatRewardsUnlockOn) return true;

        return LevelData[LevelIDThatRewardsUnlockOn].EverCompleted;
    }
    public const string LevelIDThatRewardsUnlockOn = "Level_Grasslands_3";

    public const int k_minPickAndChooseRewardsAllowed = 2;
    public const int k_maxPickAndChooseRewardsAllowed = 10;
    public static int GetNumPickAndChooseRewardsAllowed()
    {
        if (TotalStarsEarned < 1) return k_minPickAndChooseRewardsAllowed;
        if (TotalStarsEarned < 25) return 3;
        if (TotalStarsEarned < 50) return 4;
        if (TotalStarsEarned < 75) return 5;
        if (TotalStarsEarned < 100) return 6;
        if (TotalStarsEarned < 150) return 7;
        if (TotalStarsEarned < 200) return 8;
        if (TotalStarsEarned < 300) return 9;
        else return k_maxPickAndChooseRewardsAllowed;
    }





    public LevelData this[string indexer]{
        get{
            if(LevelData.ContainsKey(indexer)) return LevelData[indexer];
            GuiManager.ErrorMessage("Trying to access data for a level [" + indexer + "] that doesn't have data.");
            return null;
        }
    }


}
