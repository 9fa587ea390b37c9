/*
 * Holds one level's configuration, read from a spreadsheet row, together with the player's
 * progress counters for that level, which are loaded from save files. The constructor reads every
 * column it needs, checks a few combinations and reports bad ones through GuiManager.ErrorMessage,
 * then loads the saved stats. After every level is built and registered in
 * LevelDataManager.LevelData, PostLoadProcess links each level to the levels it unlocks, in both
 * directions. Goals are registered through TryVerifyUniqueLocalID_AndAddToGoalIDMap and
 * AddChainGoal. For home areas and event levels, TryUpdateActiveGoalSetIfChainsExist then picks
 * the current goal of each chain. Star totals, challenge attempts, progress-reward thresholds and
 * the map's dead-level value are all derived from the saved counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;

public class LevelData {   
    //
    // STATIC
    //
    public static float     k_goodTimeMultForDefaultBestTime;
    /// <summary>
    /// Base win counts for progress rewards 1, 2 and 3. GetTotalWinsNeededForThisProgressReward
    /// adds k_winRequirementIncrement to them once for every full cycle of three collected rewards.
    /// </summary>
    public static int       k_baseWinsToReward1;
    public static int       k_baseWinsToReward2;
    public static int       k_baseWinsToReward3;
    public static int       k_winRequirementIncrement;    
    public static RangeI     k_countRangePerNormalFreeItem;
    public static float     k_chanceOfFreeEggChest;
    public static float     k_chanceOfFreeEggVaultInsteadOfChest;


    // 
    // SAVE DATA
    //
    public int  MaxStarsAchieved;
    /// <summary>
    /// The saved counters from here down to TimesExitedWithoutEnd are copied by
    /// InitWithSaveFileData and written back by GetSaveDataObject.
    /// </summary>
    public int  HighScore;
    public int  TimesWon;
    public int  TimesWonSinceLastReward;
    public int  NumProgressRewardsCollected;
    public int  TimesLost;
    public bool IsSecret; //This is both save data and static. It can change on the configs.	
    public bool IsTest; //This is how we can hide the level in production.    
    
    /// <summary>
    /// Only assigned by TryLoadHomeStats, which returns early for anything that is not a home area.
    /// </summary>
    public SaveData_HomeStats   HomeStats;
    
    public int TimesExitedWithoutEnd;
    

    //
    // Best Time will be be -1 if the level has not been played.    
    //
    public float BestTime = -1;

    /// <summary>
    /// Keyed by each goal's LocalID. It is created on the first registration, so it stays null
    /// until a goal is added.
    /// </summary>
    public UberDictionary<string, Goal>                     AllGoalsIDMap;
    /// <summary>
    /// Ordered goals per chain, filled only through AddChainGoal. It stays null for levels that
    /// never receive a chain goal, and every chain getter checks for that.
    /// </summary>
    public UberDictionary<GoalChainID, List<Goal>>          ChainGoals;
    /// <summary>
    /// The goals currently counted as stars. For home areas and event levels it is cleared and
    /// rebuilt from the chains. Other levels read it directly for MaxStars and completion counts.
    /// </summary>
    public List<Goal>                                       ActiveStarGoals = new List<Goal>();
    public UberDictionary<FogGroupID, Goal>                 FogGoals = new UberDictionary<FogGroupID, Goal>( "FogGoals", "LevelData.cs" );
    public int                                              MapVersion = -1;
    /// <summary>
    /// Replaces the "{#}" token in localized banner and map names. It stays empty when the "Chain
    /// #" column has no value.
    /// </summary>
    string                                                  LevelChainNumber = string.Empty;    
    
    //
    // STATIC DATA
    //

    public string               LevelID;

    public string               LevelCompletion_PrefabName;
	public int                  LevelCompletion_PrefabAmount;
	public int                  MusicTrackIndex = -1;
    /// <summary>
    /// Localization keys. An empty key makes the matching display property return an empty string
    /// instead of a lookup.
    /// </summary>
    string                      m_locKey_levelBanner            = string.Empty;
    string                      m_locKey_nameOnMapOverride      = string.Empty; //On the 3rd party map, we want to use a special text string, a.k.a. "Well shit..."        
    public EnemyScenarioDefinition   EnemyScenario;
    public WindLoot             WindLootData;
    /// <summary>
    /// Built only when the "Goal Reward Prefab" column has a value; GoalRewardPrefab reads its
    /// Name.
    /// </summary>
    public PrefabRef            _goalRewardPrefabRef;
    /// <summary>
    /// Three chest names each, built from the "Timed Chest Prefix" column. Both arrays stay null
    /// without it, which is what HasTimedChests tests.
    /// </summary>
    public string[]				TimedChests_BasicSize;
	public string[]				TimedChests_BigSize;
	public string               LevelLootPrefix;
    public bool                 IsAHomeArea;
    public EventTypeID          EventType;
    public bool                 Saves;
    public bool                 StartsVisible;
    /// <summary>
    /// Overwritten by the constructor, which forces any value outside 1 to 5 back to 1.
    /// </summary>
    public int                  LevelCompleteSoundIndex = 3;


    // Target Times For Current Play Session
    public float                TimeTarget_Good;
    public float                TimeTarget_Great;
    public float                TimeTarget_Epic;

    // Target Scores.
    public int                  ScoreTarget_Good;   // STAR 1   
    public int                  ScoreTarget_Great;  // STAR 2
    public int                  ScoreTarget_Epic;   // STAR 3

    // Mr Moneybags
    public int                  EnergyCost;

    public string               TomeTipID       = string.Empty;
    public string               LevelStartTipID = string.Empty;

    // NEW EGGS
    public MatchObjectDefinition   FreeRewardEgg;
    public MatchObjectDefinition   RareRewardEgg;    
    public MatchObjectDefinition   FreeReward_Chance1;
    public MatchObjectDefinition   FreeReward_Chance2;
    public MatchObjectDefinition   PremiumReward;
    public float                   PremiumRewardChance;    
    public MatchObjectDefinition   FreeCoin1;
    public RangeI               FreeCoin_CountRange;    
    public bool                 CreationLootDisabled;

    // Nest rewards
    public MatchObjectDefinition   EliteReward_Nest;
    public MatchObjectDefinition   ExaltedReward_Nest;

    public int                  MaxFreeLoot;   
    public bool                 ShowArrowOnTomeTip;
    public Vector3              StartCameraVars;        
    public float                StartZoom4x3Override = 0;
    
    public const float          StartZoomMultiplierIf4x3 = 1.267f;
    public bool                 HasStartCameraVars = false;

    /// <summary>
    /// Per-level name for the first progress reward. Rewards 2 and 3 use the static names shared by
    /// every level.
    /// </summary>
    public string               LevelProgressReward1 = string.Empty;    
    
    public static string        k_levelProgressReward2 = string.Empty;
    public static string        k_levelProgressReward3 = string.Empty;
            
    /// <summary>
    /// IDs of levels this one unlocks. It is kept only until PostLoadProcess turns them into
    /// Children and Parents links.
    /// </summary>
    string[]                    m_levelUnlockIDs = null;
    public bool                 IsChallenge;    

    public List<string>         ShopTags;
    
    /// <summary>
    /// Levels unlocked by this one. PostLoadProcess fills it here, and its Parents counterpart is
    /// filled on the other level.
    /// </summary>
    public List<LevelData> Children = new List<LevelData>();

    public List<LevelData> Parents = new List<LevelData>();

    #region Constructor ......................................
    
    /// <summary>
    /// Columns are read in dependency order. EventType and the banner key must be set before the
    /// sound-index check that uses them. The free and nest eggs must be set before the
    /// HasFreeRewards check. TimeTarget_Good must be set before LoadSaveFileData, whose default
    /// BestTime uses it.
    /// </summary>
    public LevelData( ExcelRow row ) {
        LevelID                     = (string) row["Level ID"];
        MapVersion                  = (int) row["Ver"];
        // Optional column. Without it the chain number stays empty and "{#}" is not substituted.
        if( row["Chain #"].HasValue ) { LevelChainNumber = (string)row["Chain #"]; }
        
        //
        // LEVEL COMPLETION INFO
        //
        LevelCompletion_PrefabName  = (string) row["Level Completion: Prefab Needed"];
        LevelCompletion_PrefabAmount= (int) row["Level Completion: Prefab Count"];
        MusicTrackIndex             = (int) row["Music"];
        m_locKey_levelBanner        = (string) row["Key - Banner"];
        m_locKey_nameOnMapOverride  = (string) row["Key - Map Name Override"];
        IsAHomeArea                 = (bool) row["Is a Home Area"];
        IsChallenge                 = (bool) row["Challenge?"];
        IsSecret                    = (bool) row["Secret?"];
        IsTest                      = (bool) row["Test?"];
        // The sheet stores the opposite flag, so it is inverted here.
        Saves                       = !((bool) row["Don't Save?"]);
        StartsVisible               = (bool) row["Starts Visible"];
        LevelLootPrefix             = (string)row["Level Loot Prefix"];             
        // The sheet's energy cost is passed with the level ID to
        // ChaliceTestManager.GetChaliceCostForLevel, and that call's result is what gets stored.
        EnergyCost                  = ChaliceTestManager.GetChaliceCostForLevel( LevelID, (int) row["Energy Cost"] );
        TomeTipID                   = (string) row["Tome Tip"];
        ShowArrowOnTomeTip          = (bool) row["Show Arrow on Tome Tip"];
        LevelStartTipID             = (string) row["Level Start Tip"];
        // The alternate unlock column is used only when the config flag is on and the column has a
        // value. Otherwise the normal "Level Unlocks" column is read.
        if( MergeDragonsAppConfig.CHALLENGE_LEVELS_OPTIONAL && row["Level Unlocks Challenge AB"].HasValue ) {
            m_levelUnlockIDs = (string[])row["Level Unlocks Challenge AB"];
        }
        else {
            m_levelUnlockIDs = (string[])row["Level Unlocks"];
        }

        // Without this column EventType keeps its default value.
        if( row["Event Type"].HasValue ) {
            int returnedEventType = (int)row["Event Type"];
            EventType = (EventTypeID) returnedEventType;
        }

        ZomblinTowerID = (string) row["Zomblin Tower ID"];

        LevelCompleteSoundIndex = (int) row["Level Complete Sound Index"];
        // Valid indices are 1 to 5. Anything else, such as 0 or 7, is reported only for non-home
        // levels that have a completion prefab and are not resource-collection events. The value
        // is then set to 1 in every case.
        if( LevelCompleteSoundIndex < 1 || LevelCompleteSoundIndex > 5 ) {      
            if( IsALevel && EventType != EventTypeID.Type1_ResourceCollection && LevelCompletion_PrefabName != string.Empty ) {
                GuiManager.ErrorMessage( "Unsupported Level Complete Music Index: " + LevelCompleteSoundIndex + ", in level titled: " + LevelBanner );
            }
            LevelCompleteSoundIndex = 1;
        }
        
        //
        // GOAL DATA
        //
        if( row["Goal Reward Prefab"].HasValue ) {
            _goalRewardPrefabRef = new PrefabRef( (string) row["Goal Reward Prefab"] );
        }


        //
        // SHOP POPUP!
        //
        if( row[ "Shop Tags" ].HasValue ) {
            string[] shopTags = (string[]) row["Shop Tags"];
            if( shopTags != null ) {
                ShopTags = new List<string>();
                ShopTags.AddRange( shopTags );
            }
        }
                        
        // Home areas skip the time and score targets, so those keep their default of zero.
        if( IsAHomeArea == false ) {
            //
            // GENERAL WIN CONDITIONS
            //
            TimeTarget_Good         = Timer.GetSeconds( 0f, (float) row["Good Mins"], (float) row["Good Secs"] );
            TimeTarget_Great        = Timer.GetSeconds( 0f, (float) row["Great Mins"], (float) row["Great Secs"] );
            TimeTarget_Epic         = Timer.GetSeconds( 0f, (float) row["Epic Mins"], (float) row["Epic Secs"] );
            
            ScoreTarget_Good        = (int) row["Good Score"];
            ScoreTarget_Great       = (int) row["Great Score"];
            ScoreTarget_Epic        = (int) row["Epic Score"];
        }

        // The three attempts pair with TimeTarget_Good, Great and Epic and with difficulties
        // Level1 to Level3. GetChallengeV2Data picks among them by TimesWon.
        if(IsChallenge)
        {
            // The v1 time is passed as the total to all three attempts and also initializes
            // ChallengeData_Version1.
            float totalChallengeMinutes = Timer.GetSeconds( 0f, (float) row["v1 Mins"], (float) row["v1 Secs"] );
            ChallengeData = new ChallengeLevelData[ 3 ]; // For now at least, only 3 attempts
            ChallengeData[0] = new ChallengeLevelData( row, "1", TimeTarget_Good, ChallengeLevelDifficultyID.Level1, totalChallengeMinutes );
            ChallengeData[1] = new ChallengeLevelData( row, "2", TimeTarget_Great, ChallengeLevelDifficultyID.Level2, totalChallengeMinutes );  
            ChallengeData[2] = new ChallengeLevelData( row, "3", TimeTarget_Epic, ChallengeLevelDifficultyID.Level3, totalChallengeMinutes );           

            ChallengeData_Version1 = new ChallengeLevelData();
            ChallengeData_Version1.Init( totalChallengeMinutes, (string)row["v1 Reward"], (int)row["v1 Dupe Cost"], ChallengeLevelDifficultyID.Level1, totalChallengeMinutes );
        }
        
        // Without this column the field keeps its initial value of 60.
        if( row["Challenge Secs Inc"].HasValue ) {
            ChallengeTimeLimitSecondsPurchase = (float) row["Challenge Secs Inc"];
        }
                

        //
        // START CAMERA VARS
        //        
        if( row["Start X"].HasValue && row["Start Y"].HasValue && row["Zoom 16x9"].HasValue ) {
            StartCameraVars			    = new Vector3( (float) row["Start X"], (float) row["Start Y"], (float) row["Zoom 16x9"] );            
            StartZoom4x3Override	    = (float) row["Zoom 4x3"];
            HasStartCameraVars          = true;
        }        

        //
        // ENEMIES
        //
        if( row["Enemy Scenario ID"].HasValue ) {   
            string scenarioID               = (string) row["Enemy Scenario ID"];
            // Looks the scenario up by ID in EnemyScenarioDefinition.Scenarios. HasEnemyScenario
            // is true only when this assignment ran.
            EnemyScenario                   = EnemyScenarioDefinition.Scenarios[ scenarioID ];
        }


        //
        // WIND LOOT
        //
        if( row["Wind Loot"].HasValue ) {
            WindLootData = new WindLoot( row );
        }        
        

        //
        // TIMED CHEST
        //
        if( row["Timed Chest Prefix"].HasValue ) {
            string timedChestPrefix = (string) row["Timed Chest Prefix"];
            // For a prefix "Lv", this gives "LvT1", "LvT2", "LvT3" and "LvT1_Big", "LvT2_Big",
            // "LvT3_Big".
            TimedChests_BasicSize = new string[]{ timedChestPrefix + "T1", timedChestPrefix + "T2", timedChestPrefix + "T3" };
            TimedChests_BigSize = new string[]{ timedChestPrefix + "T1_Big", timedChestPrefix + "T2_Big", timedChestPrefix + "T3_Big" };            
        }
        
        // Nest Rewards                
        if( row["Basic Reward Egg"].HasValue ) {
            // Each reward column is optional. When present, its string is used as a key into
            // MatchObjectDefinition.Definitions. Otherwise the field stays null and the Has...
            // properties read that null as "not set".
            FreeRewardEgg = MatchObjectDefinition.Definitions[ (string) row["Basic Reward Egg"] ];
        }
        if( row["Rare Reward Egg"].HasValue ) {          
            RareRewardEgg = MatchObjectDefinition.Definitions[ (string) row["Rare Reward Egg"] ];
        }

        // New coin chest system
        if( row["Free Coin 1"].HasValue ) {
            FreeCoin1 = MatchObjectDefinition.Definitions[ (string) row["Free Coin 1"] ];                
        }
        if( row["Free Coin Count Range"].HasValue ) {
            FreeCoin_CountRange = (RangeI) row["Free Coin Count Range"];
        }

        if( row["Free Reward Chance 1"].HasValue ) {
            FreeReward_Chance1 = MatchObjectDefinition.Definitions[ (string) row["Free Reward Chance 1"] ];                
        }
        if( row["Free Reward Chance 2"].HasValue ) {
            FreeReward_Chance2 = MatchObjectDefinition.Definitions[ (string) row["Free Reward Chance 2"] ];          
        }
        if( row["Premium Loot"].HasValue ) {
            PremiumReward       = MatchObjectDefinition.Definitions[ (string) row["Premium Loot"] ];
            // The chance is read only when premium loot is configured, so it stays 0 otherwise.
            PremiumRewardChance = (float) row["Premium Loot Chance"];
        }

        if( row["Disable Creation Loot?"].HasValue ) {
            CreationLootDisabled = (bool) row["Disable Creation Loot?"];
        }

        // ELITE / EXALTED NEST ODDITY
        if( row["Elite Reward: Egg Nest"].HasValue ) {
            EliteReward_Nest = MatchObjectDefinition.Definitions[ (string) row["Elite Reward: Egg Nest"] ];
        }
        if( row["Exalted Reward: Egg Nest"].HasValue ) {
            ExaltedReward_Nest = MatchObjectDefinition.Definitions[ (string) row["Exalted Reward: Egg Nest"] ];
        }


        MaxFreeLoot = (int) row["Max Free Loot"];

        // Levels that have a basic reward egg must also define both nest rewards. A missing one is
        // reported here, but construction still finishes.
        if( HasFreeRewards ) {        
            if( EliteReward_Nest == null || ExaltedReward_Nest == null ) {
                GuiManager.ErrorMessage( "Level " + LevelID + " Has rewards, but not all the Elite / Exalted Egg Nest Rewards are set." );
            }
        }

        LevelProgressReward1 = (string) row["Progress Reward 1"];
                
        //
        // Load refreshable data
        //
        LoadSaveFileData();
        TryLoadHomeStats();
    }
        
    #endregion ...........................................
    
    /// <summary>
    /// Example: a challenge level with MaxStarsAchieved 3 and TimesWon 5, with version 2 active,
    /// gives 3 + min(5, 3) = 6. With version 2 inactive, ChallengeStars is 0, so the result is 3.
    /// </summary>
    public int                  CombinedStarTotal                { get { return ( IsChallenge == true ) ? MaxStarsAchieved + ChallengeStars : MaxStarsAchieved; } }
    public int                  DisplayStars                     { // we want to show 5 stars in the map if they complete the challenge levels
        get {                                                        
            // When challenge version 2 applies, the map shows ChallengeStars while it is 0 to 2.
            // From 3 up it shows MaxStarsAchieved.
            if( IsChallenge == true && MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED == true && MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE == true ) {
                if (ChallengeStars > 2) {
                    return MaxStarsAchieved; 
                } else {
                    return ChallengeStars;
                }
            }
            else {                
                return MaxStarsAchieved; 
            }                                                         
        }
    }
    /// <summary>
    /// Each win counts as one challenge star, capped at 3. It is always 0 when version 2 is off.
    /// </summary>
    public int                  ChallengeStars                  { get { return MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE == false ? 0 : Mathf.Min( TimesWon, 3 ); } } 
    public bool                 EverCompleted                   { get { return TimesWon > 0; } }
    public int                  TimesPlayed                     { get { return TimesWon + TimesLost; } }
    /// <summary>
    /// Standard levels count the goals in ActiveStarGoals. Home areas and event levels count every
    /// goal across chains A, B and C.
    /// </summary>
    public int                  MaxStars                        { get { return (IsAHomeArea == false && IsEventLevel == false) ? ActiveStarGoals.Count : GoalChainTotalCount ; } }
    /// <summary>
    /// For home areas and event levels, returns a new list joining chains A, B and C in that order.
    /// Other levels get the live ActiveStarGoals list itself.
    /// </summary>
    public List<Goal>           AllStarGoals                    { get { 
        if(IsAHomeArea || IsEventLevel)
        {
            List<Goal> allStarGoals = new List<Goal>();
            if(HasGoalChainA)
                allStarGoals.AddRange(GoalChainA);
            if(HasGoalChainB)
                allStarGoals.AddRange(GoalChainB);
            if(HasGoalChainC)
                allStarGoals.AddRange(GoalChainC);
            return allStarGoals;
        }
        return ActiveStarGoals; }}
    public int                  GoalsCompleteInCurrentStarSet   { get { return CountCompleteGoalsInList(ActiveStarGoals); }}
    public int                  GoalsCompleteTotal              { get { return (IsAHomeArea == false && IsEventLevel == false) ? GoalsCompleteInCurrentStarSet : GoalsCompleteInAllChains ; } }
    /// <summary>
    /// Returns null, not an empty list, when there are no chains or this chain was never added.
    /// Callers use the HasGoalChain and count properties to avoid handling null.
    /// </summary>
    public List<Goal>           GoalChainA                      { get { 
        if( ChainGoals == null || ChainGoals.ContainsKey( GoalChainID.A ) == false ) {
            return null;
        }
        return ChainGoals[ GoalChainID.A ]; 
    }} 
    public List<Goal>           GoalChainB                      { get { 
        if( ChainGoals == null || ChainGoals.ContainsKey( GoalChainID.B ) == false ) {
            return null;
        }
        return ChainGoals[ GoalChainID.B ]; 
    }} 
    public List<Goal>           GoalChainC                      { get { 
        if( ChainGoals == null || ChainGoals.ContainsKey( GoalChainID.C ) == false ) {
            return null;
        }
        return ChainGoals[ GoalChainID.C ]; 
    }}        
    public bool                 HasGoalChainA                   { get { return GoalChainA != null && GoalChainA.Count > 0; }}
    public bool                 HasGoalChainB                   { get { return GoalChainB != null && GoalChainB.Count > 0; }}
    public bool                 HasGoalChainC                   { get { return GoalChainC != null && GoalChainC.Count > 0; }}
    public bool                 HasAnyGoalChains                { get { return HasGoalChainA || HasGoalChainB || HasGoalChainC; }}
    public int                  GoalChainCountA                 { get { return GoalChainA != null ? GoalChainA.Count : 0; }}
    public int                  GoalChainCountB                 { get { return GoalChainB != null ? GoalChainB.Count : 0; }}
    public int                  GoalChainCountC                 { get { return GoalChainC != null ? GoalChainC.Count : 0; }}
    public int                  GoalChainTotalCount             { get { return GoalChainCountA + GoalChainCountB + GoalChainCountC; }}
    public int                  GoalsCompleteInChainA           { get { return CountCompleteGoalsInList(GoalChainA); }}
    public int                  GoalsCompleteInChainB           { get { return CountCompleteGoalsInList(GoalChainB); }}
    public int                  GoalsCompleteInChainC           { get { return CountCompleteGoalsInList(GoalChainC); }}
    public int                  GoalsCompleteInAllChains        { get { return GoalsCompleteInChainA + GoalsCompleteInChainB + GoalsCompleteInChainC; }}
    /// <summary>
    /// Returns false for a chain that does not exist. Otherwise it compares the chain length with
    /// its completed count, so a chain of 4 with 3 complete gives true.
    /// </summary>
    public bool                 HasUncompletedGoals( GoalChainID chainId ) {        
        if( ChainGoals == null || ChainGoals.ContainsKey( chainId ) == false ) {
            return false;
        }
        List<Goal> chainToLookUp = ChainGoals[chainId];
        return chainToLookUp.Count > CountCompleteGoalsInList(chainToLookUp);
    }

    /// <summary>
    /// A null list counts as zero complete, so the per-chain counters work for chains that were
    /// never created.
    /// </summary>
    int CountCompleteGoalsInList( List<Goal> goalList ) {
        int returnNum = 0;
        if( goalList == null ) return 0;
        foreach( Goal goal in goalList ) {
            if( goal.Complete ) returnNum++;
        }
        return returnNum;
    }
    
    public string               LevelChainNumberString          { get { return LevelChainNumber; } }            
    /// <summary>
    /// An empty key gives an empty banner. Otherwise the localized text goes through the "{#}"
    /// substitution.
    /// </summary>
    public string               LevelBanner                     { get { return m_locKey_levelBanner != string.Empty ? DoLevelNameAndBannerSubstitutions( I2.Loc.ScriptLocalization.Get( m_locKey_levelBanner) ) : string.Empty;  } }    
    string                      NameOnMapOverride               { get { return m_locKey_nameOnMapOverride != string.Empty ? DoLevelNameAndBannerSubstitutions( I2.Loc.ScriptLocalization.Get( m_locKey_nameOnMapOverride ) ) : string.Empty;  } }        
    /// <summary>
    /// Returns the raw key, preferring the override, whereas NameOnMap returns the localized and
    /// substituted text with the same preference.
    /// </summary>
    public string               M_LocKey_OnMap                  { get { return m_locKey_nameOnMapOverride != string.Empty ? m_locKey_nameOnMapOverride : m_locKey_levelBanner; } }
    public string               NameOnMap                       { get { return NameOnMapOverride != string.Empty ? NameOnMapOverride : LevelBanner; } }
    public bool                 HasWinCondition                 { get { return LevelCompletion_PrefabName != string.Empty; } }
    public bool                 HasEnemyScenario                { get { return EnemyScenario != null; } }
    public string               GoalRewardPrefab                { get { return _goalRewardPrefabRef.Name; } }
    public bool                 HasTimedChests                  { get { return TimedChests_BasicSize != null && TimedChests_BigSize != null; } }
        
    public bool                 IsALevel                        { get { return IsAHomeArea == false; } }
    public bool                 IsEventLevel                    { get { return EventType != EventTypeID.NONE; } }
    public bool                 IsEventLevel_Type1_ResourceCollection           { get { return EventType == EventTypeID.Type1_ResourceCollection; } }
    public bool                 IsEventLevel_Type2_ScorePuzzle                  { get { return EventType == EventTypeID.Type2_ScorePuzzle; } }

    public bool                 HasFreeRewards                  { get { return FreeRewardEgg != null; }}
    /// <summary>
    /// Pick-and-choose needs both the basic free egg and the first chance reward.
    /// </summary>
    public bool                 HasPickAndChooseRewards         { get { return FreeReward_Chance1 != null && HasFreeRewards; } }
        
    public bool                 HasTomeTip                      { get { return TomeTipID != string.Empty; } }
    /// <summary>
    /// Home areas never have progress rewards, even when the "Progress Reward 1" column is filled.
    /// </summary>
    public bool                 HasProgressRewards              { get { return IsALevel && LevelProgressReward1 != string.Empty; } }
    
    
    
    //
    // CHALLENGE
    //
    public  float                   ChallengeTimeLimitSecondsPurchase         = 60; // Use this value if purchased    
    public  ChallengeLevelData[]    ChallengeData;
    public  ChallengeLevelData      ChallengeData_Version1;

    /// <summary>
    /// With version 2 active, TimesWon 0, 1 or 2 selects attempt index 0, 1 or 2, matching
    /// difficulty Level1 to Level3. At 3 or more wins it returns null, meaning no challenge is
    /// left. With version 2 off, the single Version1 entry is returned.
    /// </summary>
    public ChallengeLevelData GetChallengeV2Data() {                      
        if( MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE ) {
	        if( TimesWon < 3 ) { // If given level has been won less than 3x
                return ChallengeData[ TimesWon ]; //If Times Won is 2, supply Difficulty 3 (The 2nd Index) for purchase
            }                
            return null; // If given level has been won 3x, return null, no challenge.
        }
        return ChallengeData_Version1;
    }
    
    /// <summary>
    /// An invalid index or missing ChallengeData is reported by IsValidChallengeIndex and falls
    /// back to 600, that is 10 × 60.
    /// </summary>
    public float GetChallengeTimeLimit( int challengeIndex ) {
        if( IsValidChallengeIndex( challengeIndex ) ) {
            return ChallengeData[ challengeIndex ].TimeLimit;
        }
        return 10 * 60;
    }

    /// <summary>
    /// Falls back to null when the index is invalid.
    /// </summary>
    public MatchObjectDefinition GetChallengeReward( int challengeIndex ) {
        if( IsValidChallengeIndex( challengeIndex ) ) {
            return ChallengeData[ challengeIndex ].Reward;
        }
        return null;
    }

    /// <summary>
    /// Falls back to a cost of 0 when the index is invalid.
    /// </summary>
    public int GetChallengeRewardDupeCost( int challengeIndex ) {
        if( IsValidChallengeIndex( challengeIndex ) ) {
            return ChallengeData[ challengeIndex ].RewardDupeCostGems;
        }
        return 0;        
    }

    /// <summary>
    /// Reports why an index cannot be used and returns false, so the three getters above can return
    /// their fallbacks instead of indexing the array.
    /// </summary>
    bool IsValidChallengeIndex( int challengeIndex ) {        
        if( ChallengeData == null ) {
            GuiManager.ErrorMessage( "Requesting data about a challenge, but ChallengeData is null." );
        }
        else if( challengeIndex < 0 || challengeIndex >= ChallengeData.Length ) {
            GuiManager.ErrorMessage( "Challenge Index " + challengeIndex + " is out of bounds. Indices of 0, 1, or 2 should be valid, where 0 is the first challenge, 1 is second, 2 is the 3rd and last." );
        }
        else {
            return true;
        }
        return false;
    }


    //
    // ZOMBLIN TOWERS
    //    
    public bool                 HasZomblinTower                     { get { return ZomblinTowerID != string.Empty; } }
    public string               RewardPrefabNameEarned              = string.Empty;    
    public string               ZomblinTowerID                      = string.Empty;
            

    /// <summary>
    /// Must run only after every level is registered in LevelDataManager.LevelData, because it
    /// looks up each unlock ID there. It adds the found level to Children and adds this level to
    /// that level's Parents. Links are appended without a duplicate check, so each call adds them
    /// again. Unknown IDs are reported and skipped.
    /// </summary>
    public void PostLoadProcess() {
        if( m_levelUnlockIDs != null ) {   
            string levelUnlockID = string.Empty;
            for( int i = 0; i < m_levelUnlockIDs.Length; i++ ) {
                levelUnlockID = m_levelUnlockIDs[ i ];
                if( LevelDataManager.LevelData.ContainsKey( levelUnlockID ) ) {
                    Children.Add( LevelDataManager.LevelData[ levelUnlockID ] );
                    LevelDataManager.LevelData[ levelUnlockID ].Parents.Add( this );
                }
                else {
                    GuiManager.ErrorMessage( "Level Data for level " + LevelID + " specifies a Level Unlock that is not a valid ID: " + levelUnlockID );
                }
            }
        }        
    }
    
    
    /// <summary>
    /// Maps progress onto an index into Component_FilledWithDeath.LowToHighDeadLevels, where higher
    /// means more dead. With MaxStars 3, 1 star and at least one win, and 10 levels: (1 + 1) / 4 =
    /// 0.5, then 1 − 0.5 = 0.5, so the result is 5. Never won with 0 stars gives 10. All stars
    /// gives 0.
    /// </summary>
    public int GetMapLocationDeadLevel() {        
        int maxLevels = Component_FilledWithDeath.LowToHighDeadLevels.Count;      
        int deadLevel;

        // Zero star slots would leave no meaningful ratio, so the result is just fully clear (0)
        // if ever won, or fully dead (maxLevels) if not.
        if( MaxStars <= 0 ) {
            // This would likely be a test level, but the level is set up wrong.            
            if( EverCompleted ) {
                return 0;
            }
            return maxLevels;
        }

        float modifier = ( EverCompleted == true ) ? 1 : 0;
        float value = ( MaxStarsAchieved + modifier ) / ( MaxStars + 1f );      
        value = 1 - value;
        // The cast truncates toward zero, so 0.55 × 10 becomes 5.
        deadLevel = (int) ( value * maxLevels );
        return deadLevel;
    }
    
    /// <summary>
    /// Index 5, and any value outside 1 to 4, plays the fifth sound. The constructor has already
    /// limited the index to 1 to 5.
    /// </summary>
    public void PlayLevelCompleteSound() {
        float volume = 1.0f;
        if( LevelCompleteSoundIndex == 1 ) {
            AudioManager.Instance.Play( AudioManager.Instance.SFX_LevelComplete_1, volume );
        }
        else if( LevelCompleteSoundIndex == 2 ) {
            AudioManager.Instance.Play( AudioManager.Instance.SFX_LevelComplete_2, volume );
        }
        else if( LevelCompleteSoundIndex == 3 ) {
            AudioManager.Instance.Play( AudioManager.Instance.SFX_LevelComplete_3, volume );
        }
        else if( LevelCompleteSoundIndex == 4 ) {
            AudioManager.Instance.Play( AudioManager.Instance.SFX_LevelComplete_4, volume );
        }
        else  {
            AudioManager.Instance.Play( AudioManager.Instance.SFX_LevelComplete_5, volume );
        }        
    }
    
    public GameObject GetRandomEggReward() {
        MatchObjectDefinition rewardDef = GetRandomEggRewardDef();
        if( rewardDef != null ) {
            return rewardDef.Prefab;
        }                
        return null;
    }
        
    /// <summary>
    /// With both eggs set, a coin flip decides: false gives the rare egg, true gives the basic egg.
    /// With only one set, that one is always returned. With neither, it returns null, and
    /// GetRandomEggReward passes that on as null.
    /// </summary>
    public MatchObjectDefinition GetRandomEggRewardDef() {
        if( FreeRewardEgg != null && RareRewardEgg != null ) {
            return ( Globals.CoinFlip() == false ) ? RareRewardEgg : FreeRewardEgg;
        }
        else if( FreeRewardEgg != null ) {
            return FreeRewardEgg;
        }
        else if( RareRewardEgg != null ) {
            return RareRewardEgg;
        }        
        return null;
    }
        
    /// <summary>
    /// The first goal with a given LocalID is kept. Any later goal with the same ID is reported and
    /// not added.
    /// </summary>
    public void TryVerifyUniqueLocalID_AndAddToGoalIDMap( Goal goal ) {
        if( AllGoalsIDMap == null ) {
            AllGoalsIDMap = new UberDictionary<string, Goal>( "ChainGoalIDMap", "LevelData.cs" );
        }                
        if( AllGoalsIDMap.ContainsKey( goal.LocalID ) ) {
            GuiManager.ErrorMessage( "HUMAN ERROR: 2+ goals in level " + LevelID + " have the same local ID of " + goal.LocalID );
            return;
        }
        AllGoalsIDMap.Add( goal.LocalID, goal );
    }

    /// <summary>
    /// Only home areas and event levels accept chain goals. Goals with no chain, or on other
    /// levels, are reported and dropped. The order of calls sets the order within each chain.
    /// </summary>
    public void AddChainGoal( Goal goal ) {
        if( goal.ChainID == GoalChainID.NONE ) {
            GuiManager.ErrorMessage( "Trying to add a Chain Goal, but the goal does not have a chain set: " + goal.ToString() );
            return;
        }        
        if( IsAHomeArea == false && IsEventLevel == false ) {
            GuiManager.ErrorMessage( "Trying to add a Chain Goal to a non-home level: " + goal.ToString() );
            return;
        }   
        if( ChainGoals == null ) {
            ChainGoals = new UberDictionary<GoalChainID, List<Goal>>( "ChainGoals", "LevelData.cs" );
        }
        if( ChainGoals.ContainsKey( goal.ChainID ) == false ) {
            ChainGoals.Add( goal.ChainID, new List<Goal>() );
        }

        ChainGoals[ goal.ChainID ].Add( goal );
        // ChainQuestNumber is the goal's 1-based position in its chain: the first goal added to
        // chain B gets 1, the third gets 3.
        goal.ChainQuestNumber = ChainGoals[ goal.ChainID ].Count;        
    }

    /// <summary>
    /// Counts completed goals in every chain for home areas and event levels. For other levels it
    /// counts only the active star set.
    /// </summary>
    public int GetNumStarGoalsComplete() {
        if( IsAHomeArea || IsEventLevel ) {
            return GoalsCompleteInChainA + GoalsCompleteInChainB + GoalsCompleteInChainC;
        }
        return GoalsCompleteInCurrentStarSet;         
    }

    

    /// <summary>
    /// Standard levels return without touching ActiveStarGoals. For the others, the list is rebuilt
    /// with at most one goal per chain, in order A, B, C, so it never holds more than three goals.
    /// </summary>
    public void TryUpdateActiveGoalSetIfChainsExist() {
        if( IsAHomeArea == false && IsEventLevel == false ) {
            return; // Chains are not in use on this level.
        }        
        ActiveStarGoals.Clear();
        if( HasGoalChainA ) PutNextChainGoalIntoStarSlot( GoalChainA );
        if( HasGoalChainB ) PutNextChainGoalIntoStarSlot( GoalChainB );
        if( HasGoalChainC ) PutNextChainGoalIntoStarSlot( GoalChainC );
    }

    /// <summary>
    /// Adds the first incomplete goal in chain order and stops. A fully completed chain adds
    /// nothing.
    /// </summary>
    void PutNextChainGoalIntoStarSlot( List<Goal> orderedChainGoals ) {
        foreach( Goal goal in orderedChainGoals ) {
            if( goal.Complete ) continue;
            ActiveStarGoals.Add( goal );
            return;
        }
    }

    #region .- Level Banner Interpolation Subroutines .....................................................

    #region .- Subroutine: Goal Data Substitutions .........................

    #region .- Goal Data Substitutions: Constants ................................
    const string k_NUMBER_SIGN      = "{#}";                                // Replace with Level Chain Number
    #endregion .- Goal Data Substitutions: Constants ............................

    /// <summary>
    /// With a chain number, "{#}" is replaced, so "Level {#}" with chain number "4" becomes "Level
    /// 4". Without one, the text is returned unchanged. Brace checks run only in debug builds and
    /// only report problems; the returned text is never altered by them.
    /// </summary>
    string DoLevelNameAndBannerSubstitutions( string targetString ) {            
        // chain number        
        if( LevelChainNumber == string.Empty ) {            
            if( Debug.isDebugBuild ) {
                if( targetString.Contains( k_NUMBER_SIGN ) ) {
                    GuiManager.ErrorMessage( "Level contains replacement string, but has no Level Chain Number set: " + targetString + " in level ID " + LevelID );
                }
                else if( targetString.Contains( "{" ) || targetString.Contains( "}" ) ) {
                    GuiManager.ErrorMessage( "Level contains malformed string, with odd brace: " + targetString + " in level ID " + LevelID );
                }
            }
            return targetString; // nevermind
        }

        targetString = targetString.Replace( k_NUMBER_SIGN, LevelChainNumber );
        if( Debug.isDebugBuild ) {
            if( targetString.Contains( "{" ) || targetString.Contains( "}" ) ) {
                GuiManager.ErrorMessage( "Level contains malformed string, with odd brace: " + targetString + " in level ID " + LevelID );
            }
        }
        return targetString;
    }
    #endregion .- Subroutine: Goal Data Substitutions ........................        
    
    #endregion .- Level Banner Interpolation Subroutines ..................................................
    
    #region .- Subroutine: LOAD DATA, SAVE DATA .............................    

    //
    // VERSION CONTROL
    //
    
    const string k_levelDataTagSuffix       = "_stats";
    
    /// <summary>
    /// For LevelID "L1" these give "L1_stats.txt", "L1_stats_TEMP.txt" and "L1_stats_BACKUP.txt".
    /// The home-stats names below follow the same pattern with "_homeStats".
    /// </summary>
    public string SaveFileName              { get { return LevelID + k_levelDataTagSuffix + ".txt"; } }
    public string TempSaveFileName          { get { return LevelID + k_levelDataTagSuffix + "_TEMP.txt"; } }
    public string BackupSaveFileName        { get { return LevelID + k_levelDataTagSuffix + "_BACKUP.txt"; } }
    
    const string k_homeStatsFileSuffix      = "_homeStats";

    public string HomeStatsSaveFileName     { get { return LevelID + k_homeStatsFileSuffix + ".txt"; } }
    public string TempHomeStatsSaveFileName { get { return LevelID + k_homeStatsFileSuffix + "_TEMP.txt"; } }
    public string BackupHomeStatsSaveFileName{ get { return LevelID + k_homeStatsFileSuffix + "_BACKUP.txt"; } }
    
    /// <summary>
    /// Copies the same counters that InitWithSaveFileData restores, so a new saved field has to be
    /// added in both places.
    /// </summary>
    public SaveData_LevelStats GetSaveDataObject() {
        SaveData_LevelStats data            = new SaveData_LevelStats() {
            m_timesWon                      = TimesWon,
            m_timesLost                     = TimesLost,
            m_maxStarsAchieved              = MaxStarsAchieved,
            m_highScore                     = HighScore,
            m_bestTime                      = BestTime,
            m_timesWonSinceLastReward       = TimesWonSinceLastReward,
            m_numProgressRewardsCollected   = NumProgressRewardsCollected,
            m_timesExitedWithoutEnd         = TimesExitedWithoutEnd,
        };
        return data;
    }

    /// <summary>
    /// Called from the constructor but public, so it can reload the counters later. A null result
    /// from GGSaveLoad.LoadLevelStats means no save exists, and the defaults are used.
    /// </summary>
    public void LoadSaveFileData() {
        SaveData_LevelStats storedSaveData =  GGSaveLoad.LoadLevelStats( LevelID );
        if( storedSaveData == null ) {
            NoSaveFile_SetDefaults();
        }        
        else {
            InitWithSaveFileData( storedSaveData );
        }
    }

    /// <summary>
    /// A null result leaves HomeStats as it was.
    /// </summary>
    public void TryLoadHomeStats() {
        if( !IsAHomeArea ) {
            return;
        }        
        SaveData_HomeStats homeStats = GGSaveLoad.LoadHomeStats( LevelID );
        if( homeStats != null ) {
            HomeStats = homeStats;
        }
    }
            
    void InitWithSaveFileData( SaveData_LevelStats data ) {
        TimesWon                    = data.m_timesWon;
        TimesLost                   = data.m_timesLost;
        MaxStarsAchieved            = data.m_maxStarsAchieved;
        HighScore                   = data.m_highScore;
        BestTime                    = data.m_bestTime;
        TimesWonSinceLastReward     = data.m_timesWonSinceLastReward;
        NumProgressRewardsCollected = data.m_numProgressRewardsCollected;
        TimesExitedWithoutEnd       = data.m_timesExitedWithoutEnd;
    }

    /// <summary>
    /// The counters are reset by copying from a newly constructed SaveData_LevelStats, so that
    /// object's field values decide what they start at.
    /// </summary>
    void NoSaveFile_SetDefaults() {
        //
        // SET LOW BEST TIME /BBT
        //
        BestTime = k_goodTimeMultForDefaultBestTime * TimeTarget_Good;

        InitWithSaveFileData( new SaveData_LevelStats() );
    }

    /// <summary>
    /// Returns an empty string when the level has no progress rewards. Otherwise the cycle position
    /// picks reward 1 from this level, or reward 2 or 3 from the shared static names.
    /// </summary>
    public string GetProgressRewardPrefabName() {
        if( HasProgressRewards == false ) {
            return string.Empty;
        }

        int num = GetCurrentProgressRewardNumber();
        if( num == 3 ) {
            return k_levelProgressReward3;
        }
        if( num == 2 ) {
            return k_levelProgressReward2;
        }
        return LevelProgressReward1;
    }

    public string GetProgressRewardPrefab() {        
        return GetProgressRewardPrefabName();
    }

    public int GetCurrentProgressRewardNumber() {
        // Cycles 1, 2, 3, 1, and so on: with 4 rewards collected, 4 % 3 + 1 = 2.
        int num = ( NumProgressRewardsCollected % 3 ) + 1;
        return num;
    }
    
    #region .- Progress Rewards + Progress Map .............................................................

    public int GetProgressToProgressReward() {
        return TimesWonSinceLastReward;
    }

    public float GetProgressPercentToProgressReward() {
        // The float cast avoids integer division: 3 wins of 5 needed gives 0.6. Without progress
        // rewards the divisor is int.MaxValue, so the result is close to 0.
        return TimesWonSinceLastReward / (float) GetTotalWinsNeededForThisProgressReward();
    }

    public int GetWinsNeededForNextReward() {
        // This is the total needed for the current reward minus the wins already counted toward
        // it.
        return GetTotalWinsNeededForThisProgressReward() - TimesWonSinceLastReward;
    }
    
    /// <summary>
    /// Returns int.MaxValue when there are no progress rewards, so the percentage stays near zero.
    /// Example: with 4 rewards collected, the reward number is 2 and 4 / 3 gives 1 completed cycle.
    /// With k_baseWinsToReward2 = 5 and an increment of 2, the result is 5 + 1 × 2 = 7.
    /// </summary>
    public int GetTotalWinsNeededForThisProgressReward() {
        if( HasProgressRewards == false ) {
            return int.MaxValue; // Hey don't crash, at least
        }

        int getNum                          = GetCurrentProgressRewardNumber();
        int numTimesMatchedWinReq           = NumProgressRewardsCollected / 3;
        int increaseWinsbasedOnMatches      = numTimesMatchedWinReq * k_winRequirementIncrement;
        if( getNum == 1 ) {
            return k_baseWinsToReward1 + increaseWinsbasedOnMatches;
        }
        if( getNum == 2 ) {
            return k_baseWinsToReward2 + increaseWinsbasedOnMatches;
        }
        return k_baseWinsToReward3 + increaseWinsbasedOnMatches;
    }
    #endregion .- Progress Rewards + Progress Map ..........................................................
    #endregion .- Subroutine: LOAD DATA, SAVE DATA .........................

    
}
