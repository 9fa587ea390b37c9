/*
 * Runs one level from asset-bundle preparation to exit. Static helpers work out which bundles and
 * assets a level needs, and Load parses the map XML and builds a Level. The constructor puts any
 * save file into the static SaveData_Level.CurrentLoadedData, shifts old home saves, builds the
 * board, restores state from the save and then disposes that data. Each frame, Update dispatches
 * on the LevelStateID (Playing, Complete, Defeat or Resetting); the last three are chains of
 * substates that wait on the shared m_stateDelay timer. On a win the level heals dead land,
 * revives decayed objects, spawns life on empty tiles, unsummons monsters and tallies stars and
 * points before the bring-home menu and the return to the world map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;

#region Level

/// <summary>
/// Holds the mutable per-level state (points, timers, substate enums) next to static loading and
/// save-name helpers; the constructor registers the new instance with Game.Instance before the
/// board is built.
/// </summary>
public class Level
{
    private bool m_startedMusic;  // so we don't start playing the track twice.  in LoadComplete_StartPlaying(), which is called twice.  don't want a second level track playing when showing level end goals.

    /// <summary>
    /// Win-sequence waits in seconds; the ones used are given to m_stateDelay as the wait before
    /// the next substate may act.
    /// </summary>
    private const float k_win_preTimeTallyDelay                 = 0.25f;
    private const float k_win_qualityStampDelay                 = 0.15f;
    private const float k_win_unsummonDelay                     = 1.0f;
    private const float k_win_newRecordStampDelay               = 0.2f;
    private const float k_win_pointsPreSpeedBonusDelay          = 0.2f;
    private const float k_win_preScoreUIShowDelay               = 0.25f;
    private const float k_win_preScoreTallyDelay                = 0.15f;
    private const float k_win_pauseBetweenHeals                 = 0.2f;
    private const float k_win_displayLevelBannerFor             = 1.5f;
    /// <summary>
    /// Set in SetState when there are dead cells or decayed objects to deal with after the win.
    /// </summary>
    private const float k_win_pauseBeforeHealDeadLand           = 2.0f;
    /// <summary>
    /// Wait after the unsummon step finds no monsters left, before the level-complete banner
    /// appears.
    /// </summary>
    private const float k_win_pauseBeforeLevelCompleteBanner    = 2.5f;
    /// <summary>
    /// Gap between stars in the star tally; the tally makes this timer once and then calls Reset on
    /// it for each later star.
    /// </summary>
    private const float k_win_delayBeforeEachStar               = 0.6f;

    /// <summary>
    /// Used by Update_Resetting only when the instant unsummon found at least one monster;
    /// otherwise the reset exits without waiting.
    /// </summary>
    private const float k_resetDelayAfterUnsummon = 2.0f;

    // defeat constants:
    private const float k_defeat_pauseBeforeDefeatBanner    = 6.0f;
    private const float k_defeat_pauseBeforeCameraFade      = 5.0f;
    /// <summary>
    /// Used twice, as the fade duration and as the wait before returning to the world map, so the
    /// map is requested only after the full fade time.
    /// </summary>
    private const float k_defeat_cameraFade                 = 5.0f;
    /// <summary>
    /// Scale passed to each dead cell's InstantHeal during the win heal pass.
    /// </summary>
    public static float s_winDeadTileRestorePointsMult;
    /// <summary>
    /// Score multipliers for finishing fast: Max applies at or under the epic time target, and
    /// times between the epic and good targets pick a point inside the range.
    /// </summary>
    public static RangeF s_speedBonusPointsMutliplierRange;

    private const float PRE_REQ_LOAD_WEIGHT = 0.2f;
    private const float POST_REQ_LOAD_WEIGHT = 0.8f;
    //---------------------------------------------------------

    private LevelStateID m_state;
    /// <summary>
    /// Changes normally go through SetState, but LoadComplete_StartPlaying and
    /// JustLoaded_ButRewardsComplete_ExitToWorld write m_state directly and skip SetState's side
    /// effects.
    /// </summary>
    public LevelStateID State                           { get { return m_state; } }

    private LevelCompleteStateID m_completedState;
    /// <summary>
    /// Current win step; it only means something while State is Complete, and ShouldSimulateLevel
    /// and AllowGoalProgress read it.
    /// </summary>
    public LevelCompleteStateID CompletedState          { get { return m_completedState; } }

    private LevelDefeatedStateID m_defeatedState;
    /// <summary>
    /// Current defeat step; SetState sets it to SummonOnslaught on entering Defeat.
    /// </summary>
    public LevelDefeatedStateID DefeatedState           { get { return m_defeatedState; } }

    /// <summary>
    /// Reset step; SetState sets it to StartReset on entering Resetting and Update_Resetting
    /// advances it.
    /// </summary>
    public ResettingStateID m_resettingState;

    /// <summary>
    /// Update_Resetting reads this to end a reset as SUCCESS when it is ResetIsASuccess, and as
    /// RESTART otherwise.
    /// </summary>
    public SpecialStateID m_specialStateID;

    /// <summary>
    /// Sub-steps of the star, time and points tallies; the method that hands control to the next
    /// tally sets or clears each one.
    /// </summary>
    private StarTallyStateID m_starTallyState;
    private TimeTallySateID m_timeTallyState;
    private PointsTallyStateID m_pointsTallyState;

    /// <summary>
    /// Key into LevelDataManager.LevelData and the base of the save file names; for example,
    /// "Level_Home" gives "Level_Home.txt".
    /// </summary>
    public string ID { get; private set; }  // levelID
    /// <summary>
    /// Resource path given by Load, of the form "Levels/" plus the level name.
    /// </summary>
    private string m_filePath;

    /// <summary>
    /// This level's entry from LevelDataManager.LevelData; the win and defeat paths update its
    /// stats before SaveLevelStats writes them.
    /// </summary>
    public LevelData Data;

    /// <summary>
    /// Running score; UpdatePointsCount keeps it at zero or above, and InitWithSaveFileData
    /// restores it from the save.
    /// </summary>
    public int Points;
    /// <summary>
    /// Timer whose display string is ticked up during the time tally.
    /// </summary>
    private Timer m_winPlayerTime;

    /// <summary>
    /// Speed-bonus flag and stamp are set by CalculateSpeedMultiplierBonusAndStamp; a NONE stamp
    /// makes the tally skip its stamp step.
    /// </summary>
    private bool m_hasSpeedBonus;
    private WinStampTierID m_speedStamp;
    /// <summary>
    /// Set by Update_Complete_Points_LockInScoreStamp; it stays NONE when the score is below every
    /// target.
    /// </summary>
    private WinStampTierID m_scoreStamp;

    /// <summary>
    /// Shuffled copy of the board's dead cells; each heal tick takes one from the front.
    /// </summary>
    private List< Cell > m_deadCells;
    /// <summary>
    /// Decayed objects still to transform, taken from the front; null and empty both mean there is
    /// nothing to do.
    /// </summary>
    private List< DrawnObject > m_decayedObjects;
    /// <summary>
    /// Monsters with a home level, unsummoned one per tick; set to null when none are found.
    /// </summary>
    private List< Monster > m_monstersToUnSummon;

    /// <summary>
    /// Set to true only at the end of the constructor, after the board and the save data are in
    /// place.
    /// </summary>
    public bool LoadComplete            { get; private set; }   // all these static data setup stages (and internet pauses btw them) might be handled better with an enum instead of a bunch of bools
    /// <summary>
    /// Restored from the save file; together with LevelComplete it decides whether a reload resumes
    /// play.
    /// </summary>
    public bool RewardsSavedToFile      { get; set; }
    public bool LevelComplete           { get; private set; }
    /// <summary>
    /// True only while neither flag is set; LoadComplete_StartPlaying treats a false result as a
    /// reload into a finished level and sends it to the world map.
    /// </summary>
    public bool ReloadIntoLevelAllowed  { get { return RewardsSavedToFile == false && LevelComplete == false; } }

    public UberDictionary< FogGroupID, Goal > FogGoals      { get { return Data.FogGoals; } }

    /// <summary>
    /// Shared wait for the win, defeat and reset chains; some steps replace it with a new Timer and
    /// others call Set or Reset on it, so a held reference can go stale.
    /// </summary>
    private Timer m_stateDelay              = new Timer();
    public Timer PlayerTime                 { get { return m_playerTime; } }
    public Timer SessionDuration            { get { return m_sessionDuration; } }
    /// <summary>
    /// Grows only on frames when Update_Playing simulates; InitWithSaveFileData replaces it with
    /// the saved value, and the win tally and tracking read it.
    /// </summary>
    private Timer m_playerTime              = new Timer( 0.0f );
    /// <summary>
    /// Grows alongside m_playerTime but is never restored from the save, so it counts this session
    /// only.
    /// </summary>
    private Timer m_sessionDuration         = new Timer( 0.0f );
    /// <summary>
    /// Half-second timer behind the tick-up animations; it is reset before each tick-up, and its
    /// PercentElapsed scales the value shown.
    /// </summary>
    private Timer m_uiTickUpTime            = new Timer( 0.5f );
    public Timer WinPlayerTime              { get { return m_winPlayerTime; } }

    /// <summary>
    /// Set when any home-area level is built; being static, it stays true after leaving the level.
    /// </summary>
    public static bool UnlockedAnyCamps     = false;

    /// <summary>
    /// Seconds since the last auto-save, increased every frame by Update whatever the state.
    /// </summary>
    private float autoSaveElapsed;

    /// <summary>
    /// Order matters: the save must be in SaveData_Level.CurrentLoadedData before the migration and
    /// InitWithSaveFileData read it, and it is disposed only after the goals are set up.
    /// </summary>
    public Level( LoadedXmlData xmlData, string path, string levelName )
    {
        ID = levelName;
        Data = LevelDataManager.LevelData[ levelName ];
        // Registered with the game before the board loads, while the level is still being built.
        Game.Instance.SetLevel( this );

        // Leaves the static CurrentLoadedData null when this level has no save.
        LoadSaveFileIntoMemoryIfExists();

        List<string> additiveResourceNames = GetAdditiveMapResourceNames(levelName);
        // The additive map resources are merged into the same MapData as the main XML before the
        // board is built.
        MapData mapData = new MapData(xmlData, additiveResourceNames);

        // Home saves with narrower fog rows are shifted here, before the board is loaded from this
        // map.
        if (NeedsMigrationForPremiumLand(levelName))
        {
            MigrateCampForPremiumLand(mapData);
        }

        m_filePath = path;
        Singleton<Board>.Instance.LoadNewBoard( this, mapData );

        InitWithSaveFileData();

        // Without a save, event levels and home areas still pick their active goal chain; with a
        // save, InitWithSaveFileData has already done this.
        if ( SaveData_Level.CurrentLoadedData == null && ( Data.IsEventLevel || Data.IsAHomeArea ) )
        {
            Data.TryUpdateActiveGoalSetIfChainsExist();
        }

        GoalManager.SetLevelGoalsTextAndState( Data.ActiveStarGoals, levelName );
        // From here on CurrentLoadedData is gone, so anything that needs the save must run above
        // this line.
        SaveData_Level.DisposeLoadedData();

        // Does work only for home areas; it drops the saved bring-home rewards as one orb.
        BringHomeItems_CheckForAndDrop();
        AudioBundle.ResetSequentialPlayIndicesForAllBundles();

        // Set last, so a true value means the whole constructor ran.
        LoadComplete = true;

        if ( Data.IsAHomeArea )
        {
            UnlockedAnyCamps = true;
        }
    }

    /// <summary>
    /// Two-phase load. The prerequisites come first, because the second phase reads the level map
    /// and save data to list the remaining bundles. Progress from phase one goes to
    /// preProgressCallback, and progress from phase two goes to progressCallback.
    /// </summary>
    public static void LoadAllRequiredAssetBundlesForLevel(string levelName, AssetBundleProgressEvent preProgressCallback, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
    {
        LoadPrerequisiteAssetBundlesForLevel(levelName, (AssetBundleProgressEventData preProgressEvent) =>
        {
            if (preProgressCallback != null) preProgressCallback.Invoke(preProgressEvent);
            return;
        },
        (Dictionary<string, AssetBundle> preLoadedBundles, string preError) =>
        {
            // When a prerequisite load fails, the bundles that did load are logged and the chain
            // ends without the second phase.
            if (!string.IsNullOrEmpty(preError))
            {
                Globals.RecordException("AssetBundleLookupFail", preError, new Dictionary<string, string>
                {
                    {"ab_pre_lookup", levelName},
                    {"ab_pre_fail", string.Join(",", preLoadedBundles.Keys)},
                });
                responseCallback.Invoke(preLoadedBundles, preError);
                return;
            }

            var required = GetRequiredAssetBundlesForLevel(levelName);
            // Nothing more to fetch: full progress is reported and the prerequisite bundles are
            // returned as the result.
            if (required.Count == 0)
            {
                if (progressCallback != null) progressCallback.Invoke(new AssetBundleProgressEventData(1.0f, 0, levelName, 0));
                if (responseCallback != null) responseCallback.Invoke(preLoadedBundles, null);
                return;
            }

            // In this branch the result holds only the second load's dictionary; the first phase's
            // bundles are not merged in.
            LorraVex.GetAssetBundleService().LoadAssetBundlesAsync(new List<string>(required), (AssetBundleProgressEventData postProgressEvent) =>
            {
                if (progressCallback != null) progressCallback.Invoke(postProgressEvent);
                return;
            },
            (Dictionary<string, AssetBundle> postLoadedBundles, string postError) =>
            {
                if (!string.IsNullOrEmpty(postError))
                {
                    Globals.RecordException("AssetBundleLookupFail", postError, new Dictionary<string, string>
                    {
                        {"ab_post_lookup", levelName},
                        {"ab_post_fail", string.Join(",", postLoadedBundles.Keys)},
                    });
                    if (responseCallback != null) responseCallback.Invoke(postLoadedBundles, postError);
                    return;
                }

                if (responseCallback != null) responseCallback.Invoke(postLoadedBundles, null);
                return;
            });
        } );
    }

    /// <summary>
    /// Loads the prerequisite set when it is not empty; otherwise it reports full progress and an
    /// empty dictionary at once, so the caller's callbacks still run.
    /// </summary>
    private static void LoadPrerequisiteAssetBundlesForLevel(string levelName, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
    {
        var prerequisites = GetPrerequisiteAssetBundlesForLevel(levelName);
        if (prerequisites.Count > 0)
        {
            var message = string.Format("Loading prerequisite asset bundles for level={0}, prerequisites={1}", levelName, string.Join(", ", prerequisites));
            Crashlytics.Log(message);
            LorraVex.GetAssetBundleService().LoadAssetBundlesAsync(new List<string>(prerequisites), progressCallback, responseCallback);
        }
        else
        {
            if (progressCallback != null) progressCallback.Invoke(new AssetBundleProgressEventData(1.0f, 0, string.Empty, 0));
            if (responseCallback != null) responseCallback.Invoke(new Dictionary<string, AssetBundle>(), null);
        }
    }

    /// <summary>
    /// Builds the first-phase set. "all_event_data_bundle" is added every time, even when loaded,
    /// while the other bundles are skipped once loaded.
    /// </summary>
    private static HashSet<string> GetPrerequisiteAssetBundlesForLevel(string levelName)
    {
        var result = new HashSet<string>();

        result.Add("all_event_data_bundle");
        var currentEvent = GGEventManager.GetCurrentEvent();
        // Applies only when the current event's level is this level: its bundles whose names
        // contain "_data_" and are not yet loaded.
        if (currentEvent?.GetAssetBundleNames() != null && levelName == currentEvent.GetLevelId())
        {
            foreach (var bundleName in currentEvent.GetAssetBundleNames())
            {
                if (bundleName.Contains("_data_") && !LorraVex.GetAssetBundleService().IsAssetBundleLoaded(bundleName))
                {
                    result.Add(bundleName);
                }
            }
        }

        // Adds the bundle that holds the asset named after the level, unless it is already loaded.
        var bundleInfo = LorraVex.GetAssetBundleService().GetBundleInfoForAsset(levelName);
        if (bundleInfo != null && !LorraVex.GetAssetBundleService().IsAssetBundleLoaded(bundleInfo.name))
        {
            result.Add(bundleInfo.name);
        }

        return result;
    }

    /// <summary>
    /// Second-phase set: every unloaded bundle of the current event (when that event is this
    /// level's) plus the bundle of each asset from GetRequiredAssetsForLevel. Asset bundles are
    /// added even when loaded; the HashSet removes duplicates.
    /// </summary>
    private static HashSet<string> GetRequiredAssetBundlesForLevel(string levelName)
    {
        var required = new HashSet<string>();
        try
        {
            {
                var currentEvent = GGEventManager.GetCurrentEvent();
                if (currentEvent != null && levelName == currentEvent.GetLevelId())
                {
                    foreach (var bundleName in currentEvent.GetAssetBundleNames())
                    {
                        if (!LorraVex.GetAssetBundleService().IsAssetBundleLoaded(bundleName))
                        {
                            required.Add(bundleName);
                        }
                    }
                }
            }

            {
                var requiredAssets = GetRequiredAssetsForLevel(levelName);
                foreach (var requiredAsset in requiredAssets)
                {
                    var bundleInfo = LorraVex.GetAssetBundleService().GetBundleInfoForAsset(requiredAsset);
                    if (bundleInfo != null)
                    {
                        required.Add(bundleInfo.name);
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // Any failure during the lookup is logged, and whatever was collected so far is
            // returned, so the load goes on with a partial set.
            AssetBundleUtility.LogError(string.Format("Failed to lookup asset bundles for level={0}: {1}", levelName, ex.Message));
        }
        return required;
    }

    /// <summary>
    /// Collects the asset names the level needs: the map XML resources, prefabs on each map tile
    /// layer, and the prefabs and loot of saved objects. For the home level it also adds the plinth
    /// map when the retention flag is on, plus smart timed shop items, bring-home rewards and owned
    /// monsters.
    /// </summary>
    public static HashSet<string> GetRequiredAssetsForLevel(string levelName)
    {
        // Always true here, so the save-data pass below always runs.
        bool includeLevelEntities = true;

        var requiredAssets = new HashSet<string>();

        // Load the level xml map data
        var levelResourceName = GetLevelResourceName(levelName);
        requiredAssets.Add(levelResourceName);

        var additiveResourceNames = GetAdditiveMapResourceNames(levelName);
        foreach (var resourceName in additiveResourceNames)
        {
            requiredAssets.Add(resourceName);
        }

        // Parses the map only to scan its tiles; no board is built from it.
        var xmlData = new LoadedXmlData(levelResourceName);
        var mapData = new MapData(xmlData, additiveResourceNames);

        // Add assets referenced by the map tiles
        MapTileLayerID[] mapTileLayerIDs = (MapTileLayerID[]) System.Enum.GetValues(typeof (MapTileLayerID));
        foreach (var layerID in mapTileLayerIDs)
        {
            TiledTile[][] layer = mapData.Layers[layerID];
            if (layer == null)
            {
                continue;
            }

            for (int x = 0; x < mapData.m_widthInCells; ++x)
            {
                for (int y = 0; y < mapData.m_heightInCells; ++y)
                {
                    // Tiles can be null; only cells whose tile has a prefab name are added.
                    if (layer[x][y]?.PrefabName != null)
                    {
                        requiredAssets.Add(layer[x][y].PrefabName);
                    }
                }
            }
        }

        // Add assets referenced by prefab spawned entities (if in edit mode or played already)
        if (includeLevelEntities)
        {
            // A level with saved state has placed entities whose prefabs, and any custom loot they
            // carry, must also be available.
            var saveData = GGSyncManager.Instance.GetGameState(levelName);
            if (!saveData.IsEmpty())
            {
                var levelData = new SaveData_Level(saveData);
                if (levelData.m_drawnObjectsData != null)
                {
                    foreach (var o in levelData.m_drawnObjectsData)
                    {
                        requiredAssets.Add(o.m_prefabName);
                        if (o.m_customLootData != null)
                        {
                            if (o.m_customLootData.m_lootPrefabNames != null)
                            {
                                foreach (var n in o.m_customLootData.m_lootPrefabNames)
                                {
                                    if (!string.IsNullOrEmpty(n))
                                    {
                                        requiredAssets.Add(n);
                                    }
                                }
                            }
                            if (o.m_customLootData.m_instanceLoot != null)
                            {
                                foreach (var n in o.m_customLootData.m_instanceLoot)
                                {
                                    if (!string.IsNullOrEmpty(n.m_prefabName))
                                    {
                                        requiredAssets.Add(n.m_prefabName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Special case for home, which downloads/renders different assets on load
        if (levelName == "Level_Home")
        {
            // When spawning from a prefab, assets downloaded after app start are not available
            if (MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED)
            {
                // Don't load the entire home map on load, since the XML changes on premium unlock
                // Instead, the map will be loaded separately when premium unlock happens
                string plinthLevelResourceName = GetLevelResourceName("Level_Home_PlinthOnly");
                requiredAssets.Add(plinthLevelResourceName);

                // The plinth map is parsed without additive maps and scanned the same way as the
                // main map.
                var plinthLoadedXmlData = new LoadedXmlData(plinthLevelResourceName);
                var plinthXmlData = new MapData(plinthLoadedXmlData);
                foreach (var layerID in mapTileLayerIDs)
                {
                    TiledTile[][] plinthLayer = plinthXmlData.Layers[layerID];
                    if (plinthLayer == null)
                    {
                        continue;
                    }

                    for (int x = 0; x < plinthXmlData.m_widthInCells; ++x)
                    {
                        for (int y = 0; y < plinthXmlData.m_heightInCells; ++y)
                        {
                            if (!string.IsNullOrEmpty(plinthLayer[x][y]?.PrefabName))
                            {
                                requiredAssets.Add(plinthLayer[x][y].PrefabName);
                            }
                        }
                    }
                }
            }

            // Shop entries with no prefab ID are skipped.
            foreach (var shopItem in ShopSaveManager.SmartTimedShopEntries)
            {
                if (!string.IsNullOrEmpty(shopItem?.m_prefabId))
                {
                    requiredAssets.Add(shopItem.m_prefabId);
                }
            }

            // NOTE: by time the home level loads, GGBringHomeReturn and/or OwnedMonsterManager are already loaded into memory
            {
                var bringHomeData = GGSyncManager.Instance.GetGameState("_BringHome");
                if (bringHomeData != null)
                {
                    var saveData = new SaveData_BringHome(bringHomeData);
                    if (saveData.m_drawnObjectsData != null)
                    {
                        foreach (var bringHomeObjectsData in saveData.m_drawnObjectsData)
                        {
                            var prefabName = bringHomeObjectsData?.Definition?.PrefabName;
                            if (!string.IsNullOrEmpty(prefabName))
                            {
                                requiredAssets.Add(prefabName);
                            }
                        }
                    }
                }
            }

            {
                // Owned monsters currently placed in this level; entries that fail IsValid are
                // skipped.
                var ownedMonstersData = OwnedMonsterManager.GetMonstersWithCurrentLevel(levelName);
                foreach (var monsterData in ownedMonstersData)
                {
                    if (monsterData.IsValid())
                    {
                        requiredAssets.Add(monsterData.m_prefabName);
                    }
                }
            }
        }

        return requiredAssets;
    }

    /// <summary>
    /// Builds and starts a level by name and returns it. Building errors and starting errors are
    /// caught separately and shown through GuiManager, and the result is still null when the
    /// constructor threw.
    /// </summary>
    public static Level Load(string levelName)
    {
        string levelID = levelName;
        // Cleared at the start of each load; the complete, defeat and reset paths set it to true
        // just before returning to the world map.
        Game.Instance.DeleteCurrentLevel = false;

        // Load the level xml map file
        string levelResourcePath = GetLevelResourceName(levelName);

        Level lvl = null;
        try
        {
            LoadedXmlData xml = new LoadedXmlData( levelResourcePath );
            lvl = new Level( xml, levelResourcePath, levelID );

            if (IsHomeLevel(levelName) && MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED)
            {
                // Premium land cannot be contained within the main XML map file or else it would shift the camp and leave the save files in the wrong place
                // Instead, we load the premium land assets into memory asynchronously and then additively load the premium land into place later
                string plinthOnlyLevelResourcePath = GetLevelResourceName("Level_Home_PlinthOnly");

                var additiveXml = new LoadedXmlData(plinthOnlyLevelResourcePath);
                lvl.AdditivelyLoadLand(additiveXml);

                // Cannot warm up directional links until all land assets are loaded
                Singleton<Board>.Instance.SetAllCellDirectionalLinks();
            }

        }
        catch (System.Exception ex)
        {
            GuiManager.ErrorMessage(ex, "Error trying to load xml Level file: " + levelResourcePath);
        }

        try
        {
            // Offers load only after the level has started; the home level also requests its
            // dragon power and camp entry offers.
            LevelUtils.StartLevel(lvl);

            // Give higher priority to ingame level offers
            LorraVex.GetCRMOfferService().LoadOffers();
            CRMOfferManager.Instance.UpdateLoginCounter();
            LorraVex.GetCRMOfferService().ShowOffer(null);
            if (IsHomeLevel(levelName))
            {
                GGCRMOfferHelper.RequestDragonPowerOffer();
                GGCRMOfferHelper.RequestCampEntryOffer();
            }
        }
        catch (System.Exception ex)
        {
            GuiManager.ErrorMessage(ex, "Level.Load(" + levelName + ") failed: " + ex.Message);
        }

        return lvl;
    }

    public static bool Exists(string levelID)
    {
        return LevelDataManager.LevelData.ContainsKey(levelID);
    }

    /// <summary>
    /// Only the home level has additive maps: PL2 whenever its config state is not UNUSED, and PL3
    /// once premium land was purchased. The constructor and the asset scan both call this, so both
    /// see the same land.
    /// </summary>
    private static List<string> GetAdditiveMapResourceNames(string levelName)
    {
        List<string> additiveResourceNames = new List<string>();

        if (levelName == "Level_Home")
        {
            if (MergeDragonsAppConfig.PREMIUM_LAND_2_STATE != LandConstants.PremiumLand2.UNUSED)
            {
                additiveResourceNames.Add(GetLevelResourceName("Level_Home - Add PL2"));
            }
            if (ShopSaveManager.DidPurchasePremiumLand)
            {
                additiveResourceNames.Add(GetLevelResourceName("Level_Home - Add PL3"));
            }

        }

        return additiveResourceNames;
    }

    /// <summary>
    /// Merges only the Ground and Entities layers of another map into the live board; Load uses it
    /// for the home plinth map once the base board exists.
    /// </summary>
    public void AdditivelyLoadLand(LoadedXmlData xmlData)
    {
        MapData additivesMapData = new MapData(xmlData);
        Singleton<Board>.Instance.AdditivelyAddBoardLayerFromData(MapTileLayerID.Ground, additivesMapData);
        Singleton<Board>.Instance.AdditivelyAddBoardLayerFromData(MapTileLayerID.Entities, additivesMapData);
    }

    public void SetSpecialState( SpecialStateID newSpecialState) {
        m_specialStateID = newSpecialState;
    }
	/// <summary>
	/// Repeated states are ignored, and Complete is refused unless the level is Playing, so a win
	/// can't start from Defeat or Resetting. Entering Complete, Defeat or Resetting also primes
	/// that state's first substate and sends tracking with whole minutes played, e.g. 125 seconds
	/// gives 2.
	/// </summary>
	public void SetState( LevelStateID newState )
	{
        Debug.Log("游戏结束游戏结束游戏结束 SetState");

		if ( m_state == newState )
			return;

		// can't enter win state until we're playing.
		if ( newState == LevelStateID.Complete && m_state != LevelStateID.Playing )
			return;

		m_state = newState;

		if ( m_state == LevelStateID.Complete )
		{
			// Saved with the level; together with RewardsSavedToFile it blocks reloading back into
			// play.
			LevelComplete = true;
            AdjustEvents.OnLevelComplete(ID);

			Singleton< GGChallengeLevelController >.Instance.Deactivate();
			Singleton< InLevel_UIEventHandler >.Instance.HideNonLevelWinUI();

			Singleton< InLevel_UIEventHandler >.Instance.ToWinGoalStar_GlowRays.SetActive( true );
			MusicManager.AudioPlayer.FadeOut( 5.0f, 0.0f );  

			// The decayed-object list is built here only to choose the branch below; the heal path
			// clears it and rebuilds it once the dead cells are done.
			SetValidDecayedObjects();
			Track.LevelWin_Time(Data, (int)(m_playerTime.Time / 60f));
			if ( Data.EverCompleted == false )
			{
				Track.LevelWin_FirstTime(Data);
			}

			// Nothing to heal or revive, so the chain jumps straight to the unsummon step.
			if ( Singleton< Board >.Instance.DeadCells.Count == 0 && ( m_decayedObjects == null || m_decayedObjects.Count == 0 ) )
			{
				// no work to do -- straight to uunsummon phase.
				SetToUnsummonDelayState();
			}
			else
			{
				ClearValidDecayedObjects();
				m_completedState = LevelCompleteStateID.PauseBeforeHealDeadLand;
				m_stateDelay = new Timer( k_win_pauseBeforeHealDeadLand );
			}
		}
		else if ( m_state == LevelStateID.Defeat )
		{
			// The new Timer starts the defeat chain; SummonOnslaught replaces its length on the
			// first defeat update.
			m_defeatedState = LevelDefeatedStateID.SummonOnslaught;
			m_stateDelay = new Timer();
			Track.LevelLose(Data, (int)(m_playerTime.Time / 60f));
        }
		else if( m_state == LevelStateID.Resetting )
		{
			m_resettingState = ResettingStateID.StartReset;
			Track.LevelReset(Data, (int)(m_playerTime.Time / 60f));
        }
	}

    /// <summary>
    /// Returns false while gameplay should freeze: the final win steps, an ad, a modal popup, a
    /// scene change, a challenge shop tutorial or open shop, or a visible tome tip. Update_Playing
    /// uses the result to pause the challenge timer and both play timers.
    /// </summary>
    public bool ShouldSimulateLevel()
    {
        // If it shouldn't update, consume the elapsed time.
        if ( m_state == LevelStateID.Complete )
        {
            if ( m_completedState == LevelCompleteStateID.BringHomeMenu || m_completedState == LevelCompleteStateID.ReturnToWorldMap )
                return false;
        }

        if (AdManager.AdIsPlaying == true)
            return false;

        if (BrataRen.MergeDragons.Components.ModalDialogCounter.AreAnyPopupsShowing() == true)
        {
            return false;
        }

        if (Game.IsChangingScenes == true)
        {
            return false;
        }

        //InLevel_UI may not exist (ex. if there's an error and Level crashed/was pre-empted in Game.Start())
        if ( Singleton<InLevel_UIEventHandler>.Exists )
        {
			if ( MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED )
			{
				// Checked only when challenge levels are enabled in the app config.
				if ( Singleton<GGChallengeLevelController>.Instance.ShopTutorialState != GGChallengeLevelController.TutorialState.Disabled || Singleton<InLevel_UIEventHandler>.Instance.IsAnyShopShowing )
				{
					return false;
				}
			}
			if ( Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent != null && Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.IsShowing )
			{
				return false;
			}
		}

        return true;
    }

    /// <summary>
    /// Sets Playing directly without SetState, so none of SetState's side effects run. A reload
    /// into a finished level goes straight to the world-map exit, and a reload with no living cells
    /// switches to Defeat.
    /// </summary>
    public void LoadComplete_StartPlaying()
    {
        m_state = LevelStateID.Playing;

        // Levels without wind loot skip this.
        if (Data.WindLootData != null)
            Data.WindLootData.InitForNewLevel();

		if ( ReloadIntoLevelAllowed == false )
		{
			// we're reloading into a level that is complete, but not reward lock in phases complete
			// so do it now
			JustLoaded_ButRewardsComplete_ExitToWorld();
		}
		else if ( Singleton<Board>.Instance.LivingCells.Count == 0 )
		{
			// we are reloading into a level and we discover we should be on defeat.
			SetState( LevelStateID.Defeat );
		}

        Currencies.UpdateShopPips();
        Currencies.UpdateShopBanners();

        // If we dont call this, leaderboard won't get up to date.
        GoalManager.RefreshActiveGoals();

        Singleton<InLevel_UIEventHandler>.Instance.ScrollLockButton.Init_LevelLoaded();
    }

    /// <summary>
    /// Shows the level's own start tip, or for challenge levels the tip for difficulty 1, 2 or 3.
    /// Music starts now only when no tip was shown; otherwise TomeTipFinishedShowing starts it.
    /// Returns whether a tip appeared.
    /// </summary>
    public bool ShowLevelStartTipAndStartMusic()
    {
        bool shownATip = false;

        if ( Data.LevelStartTipID != string.Empty )
        {
            shownATip = TomeTip.ShowDialog( Data.LevelStartTipID );
        }
        else if ( Data.IsChallenge )
        {
            if ( Data.GetChallengeV2Data().Difficulty == ChallengeLevelDifficultyID.Level1 )
            {
                shownATip = TomeTip.ShowGameTip( GameTipTypeID.Tip_Challenge_Stage1 );
            }
            else if ( Data.GetChallengeV2Data().Difficulty == ChallengeLevelDifficultyID.Level2 )
            {
                shownATip = TomeTip.ShowGameTip( GameTipTypeID.Tip_Challenge_Stage2 );
            }
            else if ( Data.GetChallengeV2Data().Difficulty == ChallengeLevelDifficultyID.Level3 )
            {
                shownATip = TomeTip.ShowGameTip( GameTipTypeID.Tip_Challenge_Stage3 );
            }
        }

        if ( shownATip == false )
        {
            StartMusic();
        }

        return shownATip;
    }

    public void TomeTipFinishedShowing()
    {
        Singleton<InLevel_UIEventHandler>.Instance.OnTomeTipFinish();

        StartMusic();
    }

    /// <summary>
    /// Both tip paths call this; the flag makes sure the track starts only once.
    /// </summary>
    private void StartMusic()
    {
        if ( m_startedMusic )
            return;

        m_startedMusic = true;

        Singleton<MusicManager>.Instance.StartTrack();  // starts playing the track loaded at the beginning of the inLevel load
    }

    public bool IsHomeLevel()
    {
        return ID.Equals("Level_Home");
    }

    /// <summary>
    /// Exact, case-sensitive match on the level name.
    /// </summary>
    private static bool IsHomeLevel(string name)
    {
        return name.Equals("Level_Home");
    }

    /// <summary>
    /// Resource path used for both the main and additive map XML.
    /// </summary>
    private static string GetLevelResourceName(string levelName)
    {
        return "Levels/" + levelName;
    }

    /// <summary>
    /// True only for the home level when a save exists and its first fog row has 25 entries; such
    /// saves are shifted by MigrateCampForPremiumLand.
    /// </summary>
    private bool NeedsMigrationForPremiumLand(string levelId)
    {
        bool isHomeLevel = levelId.Equals("Level_Home");
        bool savedDataExists = SaveData_Level.CurrentLoadedData != null;
        bool savedDataNeedsMigration = savedDataExists && SaveData_Level.CurrentLoadedData.m_boardData.m_fogMapData.m_fogGroupIDMap[0].Length == 25;
        return savedDataExists && isHomeLevel && savedDataNeedsMigration;
    }

    /// <summary>
    /// Widens each saved fog row to the new map width. The new leading entries come from the map's
    /// fog layer (NONE where a tile is null), and the old entries move right by the extra count.
    /// Saved cells get the same shift in m_yIndex, and every saved object moves by the world offset
    /// of that many grid steps. Example: old width 4, new width 6 gives 2 extra; a row [a,b,c,d]
    /// becomes [m0,m1,a,b,c,d], and a cell at y 3 moves to y 5.
    /// </summary>
    private void MigrateCampForPremiumLand(MapData mapData)
    {
        // Update fog map to make room for premium land rows
        SaveData_Board boardSaveData = SaveData_Level.CurrentLoadedData.m_boardData;
        SaveData_FogMap fogMapSaveData = boardSaveData.m_fogMapData;

        int newColsWidth = mapData.Ground[0].Length;
        int oldColsWidth = boardSaveData.m_fogMapData.m_fogGroupIDMap[0].Length;
        int numExtraCols = newColsWidth - oldColsWidth;
        for (int rowIndex = 0; rowIndex < fogMapSaveData.m_fogGroupIDMap.Length; ++rowIndex)
        {
            FogGroupID[] oldRow = fogMapSaveData.m_fogGroupIDMap[rowIndex];
            FogGroupID[] row = new FogGroupID[newColsWidth];

            // Use the premium land fog ids from the map data
            for (int colIndex = 0; colIndex < numExtraCols; ++colIndex)
            {
                TiledTile tile = mapData.Fog[rowIndex][colIndex];
                row[colIndex] = tile == null ? FogGroupID.NONE : tile.FogGroup;
            }

            // Copy the old non-premium land fog ids
            System.Array.Copy(oldRow, 0, row, numExtraCols, oldColsWidth);
            fogMapSaveData.m_fogGroupIDMap[rowIndex] = row;
        }

        // Update cells for new grid indices
        foreach (SaveData_Cell cellSaveData in boardSaveData.m_cellsData)
        {
            cellSaveData.m_yIndex += numExtraCols;
        }

        // Update positions of all entities
        List<SaveData_DrawnObject> drawnObjectsSaveData = SaveData_Level.CurrentLoadedData.m_drawnObjectsData;
        // The grid coordinate system must be set up before MapGridToWorld can turn the column
        // shift into a world offset.
        Singleton<Board>.Instance.SetUpGridCoordinateSystem();
        Vector2 oldWorldPosition = Board.MapGridToWorld(0f, 0f);
        Vector2 newWorldPosition = Board.MapGridToWorld(0f, numExtraCols);
        // The world-space difference between grid (0,0) and (0,numExtraCols) is added to every
        // saved object's position.
        Vector3 deltaWorldPosition = newWorldPosition - oldWorldPosition;
        foreach (SaveData_DrawnObject entityData in drawnObjectsSaveData)
        {
            entityData.m_position += deltaWorldPosition;
        }

        Debug.Log("Migrated old camp data for premium land");
    }

    /// <summary>
    /// True for home saves whose first fog row holds 35 entries; false for other levels or when
    /// there is no save.
    /// </summary>
    private static bool DoesSaveFileHasPremiumLand(string levelID)
    {
        bool isHomeLevel = IsHomeLevel(levelID);
        if (!isHomeLevel)
        {
            return false;
        }
        SaveData_Level loadedSaveData = LoadSaveFileWithID(levelID);
        if (loadedSaveData == null)
        {
            return false;
        }
        return loadedSaveData.m_boardData.m_fogMapData.m_fogGroupIDMap[0].Length == 35;
    }

	/// <summary>
	/// Per-frame entry: the auto-save timing runs in every state, then the handler for the current
	/// state runs, then the shared static timers tick.
	/// </summary>
	public void Update()
	{
        AutoSaveTick();
        if (ShouldAutoSave())
        {
            AutoSave();
        }

		if ( m_state == LevelStateID.Playing )
		{
			Update_Playing();
		}
		else if ( m_state == LevelStateID.Complete  )
		{
			Update_Complete();
		}
		else if ( m_state == LevelStateID.Defeat )
		{
			Update_Defeat();
		}
		else if ( m_state == LevelStateID.Resetting )
		{
			Update_Resetting();
		}
		else if ( m_state == LevelStateID.None )
		{
			// Reaching None here is reported each frame without changing state.
			GuiManager.ErrorMessage ("Somehow we have GameState == InLevel, but LevelState == NONE");
		}
		else
		{
			GuiManager.ErrorMessage ("Unhandled LevelState in Game.cs: " + m_state);
		}

        UniversalUpdates();
	}

    private void AutoSaveTick()
    {
        autoSaveElapsed += Time.deltaTime;
    }

    /// <summary>
    /// Example: with an interval of 30, an elapsed time of 30.02 triggers a save, and AutoSave then
    /// sets the count back to 0, dropping the overshoot.
    /// </summary>
    private bool ShouldAutoSave()
    {
        return autoSaveElapsed > MergeDragonsAppConfig.AUTO_SAVE_INTERVAL;
    }

    private void AutoSave()
    {
        GGSaveLoad.AutoSaveLevel();
        autoSaveElapsed = 0f;
    }

    /// <summary>
    /// Static, so it keeps its value across levels; it is ticked here only when it has been set.
    /// </summary>
    public static Timer TimeUntilCanReplayDiscoverySound;
    public void UniversalUpdates()
    {
        if ( TimeUntilCanReplayDiscoverySound != null )
            TimeUntilCanReplayDiscoverySound.Update( Time.deltaTime );
    }

    private void Update_Playing()
    {
        bool shouldSimulate = ShouldSimulateLevel();

        // The challenge controller is paused on every frame the level does not simulate, and the
        // play timers stop with it.
        Singleton<GGChallengeLevelController>.Instance.SetPaused( shouldSimulate == false );

        if ( shouldSimulate == false )
            return;

        m_playerTime.AddTime( Time.deltaTime );
        m_sessionDuration.AddTime( Time.deltaTime );

        if (Data.WindLootData != null)
            Data.WindLootData.Update();
    }

    /// <summary>
    /// Adds delta and clamps at zero, e.g. 10 points plus -25 gives 0. Bonus points also switch the
    /// GUI to its bonus sound and effect, and GoalManager is told after every change.
    /// </summary>
    public void UpdatePointsCount(int delta , bool isBonusPoints)
    {
        Points += delta;
        if ( Points < 0 )
        {
            Points = 0;
        }

        if ( isBonusPoints )
            Singleton<GuiManager>.Instance.SwapToBonusPointSoundAndVFX();

        GoalManager.ScoreUpdated();
    }

    public void UpdatePointsCount(int delta)
    {
        UpdatePointsCount(delta , false);
    }

    /// <summary>
    /// Raises MaxStarsAchieved when the total number of completed goals exceeds it, storing the
    /// count for the current star set.
    /// </summary>
    public void LevelComplete_LockInAccomplishedGoals()
    {
        if ( Data.GoalsCompleteTotal > Data.MaxStarsAchieved )
            Data.MaxStarsAchieved = Data.GoalsCompleteInCurrentStarSet;

    }

    /// <summary>
    /// Runs on the way to the world map after a win. Progress rewards come first, then one more win
    /// is counted, then the high score is set if beaten, and the best time if faster or not yet set
    /// (a BestTime of 0 or less counts as unset).
    /// </summary>
    public void LevelComplete_LockInLevelStats()
    {
        LevelComplete_LockInAnyProgressRewards();

        Data.TimesWon++;

        if ( Points > Data.HighScore )
            Data.HighScore = Points;

        if ( m_playerTime.Time < Data.BestTime || Data.BestTime <= 0.0f )
            Data.BestTime = m_playerTime.Time;
    }

    /// <summary>
    /// Puzzle challenges count either a win or a loss, and only the high score is updated; best
    /// time is left alone.
    /// </summary>
    public void PuzzleChallengeLevelComplete_LockInLevelStats(bool won)
    {
        if (won)
        {
            Data.TimesWon++;
        }
        else
        {
            Data.TimesLost++;
        }

        if (Points > Data.HighScore)
            Data.HighScore = Points;
    }

    /// <summary>
    /// Tracks wins toward the next progress reward. When only one more win was needed, the reward
    /// prefab is recorded and added to the saved bring-home rewards, and the counters restart;
    /// otherwise the win count since the last reward grows by one.
    /// </summary>
    void LevelComplete_LockInAnyProgressRewards()
    {
        if ( Data.HasProgressRewards == false )
            return;  // no object to place for the player to earn at home.

        if (Data.GetWinsNeededForNextReward() == 1)
        {
            // avoid setting it in LevelComplete_End, because the level should not end to fail to save this, then load a new save without anything saved.
            Data.RewardPrefabNameEarned = Data.GetProgressRewardPrefabName();
            SaveLoad.AddItemToSavedBringHomeRewards(Data.RewardPrefabNameEarned);
            Data.TimesWonSinceLastReward = 0;
            Data.NumProgressRewardsCollected++;
        }
        else
        {
            Data.TimesWonSinceLastReward++;
        }
    }

    /// <summary>
    /// StartReset runs once. It unsummons all monsters and ends the level as SUCCESS or RESTART
    /// depending on m_specialStateID. Then it either pauses for k_resetDelayAfterUnsummon (when
    /// something was unsummoned) or goes to ResetAndExit. ResetAndExit marks the save for overwrite
    /// and requests the world map on each frame it runs.
    /// </summary>
    private void Update_Resetting()
    {
        if ( m_resettingState == ResettingStateID.StartReset )
        {
            bool didUnsummon = Update_Instant_UnSummonAll();

            if (didUnsummon)
            {
                m_resettingState = ResettingStateID.PauseBeforeExit;
                m_stateDelay = new Timer(k_resetDelayAfterUnsummon);
            }
            else
            {
                m_resettingState = ResettingStateID.ResetAndExit;
            }

            if( m_specialStateID == SpecialStateID.ResetIsASuccess)
            {
                LevelUtils.EndLevel(this, EnumLevelEndStatus.SUCCESS);
            }
            else 
            {
                LevelUtils.EndLevel(this, EnumLevelEndStatus.RESTART);
            }
        }
        else if ( m_resettingState == ResettingStateID.PauseBeforeExit )
        {
            m_stateDelay.Update( Time.deltaTime );

            if ( m_stateDelay.Done )
                m_resettingState = ResettingStateID.ResetAndExit;
        }
        else if( m_resettingState == ResettingStateID.ResetAndExit )
        {
            // Exit to world map and enable overwrite mode of the level save file
            Game.Instance.DeleteCurrentLevel = true;
            Game.Instance.Request_LoadWorldMap();
        }
        else if ( m_resettingState == ResettingStateID.None)
        {
            GuiManager.ErrorMessage( "Somehow in the Resetting state without the resetting substate set to anything but NONE." );
            // A None substate is reported and set to StartReset, so the reset still runs on the
            // next frame.
            m_resettingState = ResettingStateID.StartReset;
        }
    }

	/// <summary>
	/// The shared delay is advanced here once per frame, and each step below only reads Going
	/// before acting. BringHomeMenu idles until BringHomeMenuDone switches to ReturnToWorldMap.
	/// </summary>
	private void Update_Complete()
	{
        Debug.Log("游戏结束游戏结束游戏结束 Update_Complete");
		m_stateDelay.Update( Time.deltaTime );

		if ( m_completedState == LevelCompleteStateID.None )
		{
			GuiManager.ErrorMessage("Should not be in Level::Update_Complete() when m_completedState is set to NONE.");
		}
		else if ( m_completedState == LevelCompleteStateID.PauseBeforeHealDeadLand )
		{
			Update_Complete_PauseBeforeHealDeadLand();
		}
		else if ( m_completedState == LevelCompleteStateID.HealDeadLand )
		{
			Update_Complete_HealDeadLand();
		}
		else if ( m_completedState == LevelCompleteStateID.BringDeadThingsToLife )
		{
			Update_Complete_BringDeadThingsToLife();
		}
		else if ( m_completedState == LevelCompleteStateID.CreateLifeOnEmptyTiles )
		{
			Update_Complete_CreateLifeOnEmptyTiles();
		}
		else if ( m_completedState == LevelCompleteStateID.UnSummon )
		{
			Update_Complete_UnSummon();
		}
		else if ( m_completedState == LevelCompleteStateID.LevelWinBanner )
		{
			Update_Complete_LevelWinBanner();
		}
		else if ( m_completedState == LevelCompleteStateID.PauseBeforeLevelStatsScreen )
		{
			Update_Complete_PauseAfterLevelCompleteText();
		}
		else if ( m_completedState == LevelCompleteStateID.StarTally )
		{
			Update_Complete_StarTally();
		}
		else if ( m_completedState == LevelCompleteStateID.TimeTally )
		{
			Update_Complete_Time();
		}
		else if ( m_completedState == LevelCompleteStateID.PointsTally )
		{
			Update_Complete_Points();
		}
		else if ( m_completedState == LevelCompleteStateID.BringHomeMenu )
		{
			//nop -- we're waiting for the menu to finish
		}
    	else if (m_completedState == LevelCompleteStateID.ReturnToWorldMap)
    	{
            // Stats are locked in and written before leaving, and TimesExitedWithoutEnd is cleared
            // because this exit counts as a finished level.
            LevelComplete_LockInAccomplishedGoals();
            LevelComplete_LockInLevelStats();
            Data.TimesExitedWithoutEnd = 0;
            BrataRen.MergeDragons.GGSaveLoad.SaveLevelStats(Data.GetSaveDataObject(), ID);

            // Exit to world map and enable overwrite mode of the level save file
            Game.Instance.DeleteCurrentLevel = true;
            AndroidBackPathItem.LevelJustWonOrLost(Data.LevelID);
            WorldMapManager.RefreshTowerActiveState();
            Game.Instance.Request_LoadWorldMap();
    	}
    	else
    	{
        	GuiManager.ErrorMessage("Unhandled Level Complete State: " + m_completedState);
    	}

	}

    /// <summary>
    /// After the opening pause, takes a shuffled copy of the dead cells, so healing order is
    /// random. It also records end-of-level stats: how many cells were dead, how many are immune,
    /// and the total HP needed to heal the non-immune ones.
    /// </summary>
    private void Update_Complete_PauseBeforeHealDeadLand()
    {
        if (m_stateDelay.Going)
            return;

        if ( Singleton<Board>.Instance.DeadCells.Count != 0 )
        {
            m_deadCells = Globals.RandomizedListCopy( Singleton<Board>.Instance.DeadCells );
            LevelUtils.Stats.noOfTilesHealedByAutomaticallyAtEnd = Singleton<Board>.Instance.DeadCells.Count;
            LevelUtils.Stats.totalDeadLandLeft = Singleton<Board>.Instance.DeadCells.Count;
            LevelUtils.Stats.totalSuperDeadLandLeft = Singleton<Board>.Instance.DeadCells.FindAll(p => p.DeathComponent.IsImmune()).Count;
            LevelUtils.Stats.totalHealAmountNeededForDeadTilesAtEnd = Singleton<Board>.Instance.DeadCells.FindAll(p => !p.DeathComponent.IsImmune()).Sum(p => p.DeathComponent.DeadLevel.HP);
        }

        // Moves on even with no dead cells; HealDeadLand then finds an empty list.
        m_completedState = LevelCompleteStateID.HealDeadLand;
        m_stateDelay.Set( k_win_pauseBetweenHeals );
    }

    /// <summary>
    /// Heals one cell per k_win_pauseBetweenHeals tick from the front of the shuffled list. Once
    /// the list is used up, it switches to BringDeadThingsToLife and rebuilds the decayed-object
    /// list.
    /// </summary>
    private void Update_Complete_HealDeadLand()
    {
        if ( m_deadCells == null || m_deadCells.Count == 0 )
        {
            m_stateDelay.Reset();
            m_completedState = LevelCompleteStateID.BringDeadThingsToLife;
            SetValidDecayedObjects();
        }

        if ( m_stateDelay.Going )
            return;

        m_stateDelay.Reset();

        Cell curCell = m_deadCells[ 0 ];
        m_deadCells.RemoveAt( 0 );
        // A cell that is gone, or has lost its death component, is skipped but still uses up a
        // tick.
        if ( curCell != null && curCell.DeathComponent != null )
            curCell.DeathComponent.InstantHeal(s_winDeadTileRestorePointsMult);
    }
    /// <summary>
    /// Rebuilds m_decayedObjects from every drawn object that is killable and marked as a decay
    /// object. With no drawn objects at all it returns early and leaves the previous list as it
    /// was.
    /// </summary>
    private void SetValidDecayedObjects()
    {
        List< DrawnObject > allObjects = DrawnObject.GetAllDrawnObjects();
        if ( allObjects.Count == 0 )
            return;

        m_decayedObjects = new List<DrawnObject>();
        foreach ( var current in allObjects )
        {
            if ( current.IsInAKillableState() && current.Definition.IsDecayObject )
            {
                m_decayedObjects.Add( current );
            }
        }
    }

    private void ClearValidDecayedObjects()
    {
        // Cleared and set to null; the callers treat null and empty the same way.
        m_decayedObjects?.Clear();
        m_decayedObjects = null;
    }

    /// <summary>
    /// Called from SetState when nothing needs healing, and at the end of the life-spawning step;
    /// it waits k_win_unsummonDelay before the first unsummon.
    /// </summary>
    private void SetToUnsummonDelayState()
    {
        m_stateDelay.Set( k_win_unsummonDelay );

        SetUnSummonMonsterList();

        m_completedState = LevelCompleteStateID.UnSummon;
    }

    /// <summary>
    /// Replaces one decayed object per tick with a drop from its TransformOnLevelWinLootTable.
    /// Objects that are gone, no longer killable or currently selected are removed from the list
    /// without being transformed.
    /// </summary>
    private void Update_Complete_BringDeadThingsToLife()
    {
        // nothing to heal anymore -- switch to unsummon
        if ( m_decayedObjects == null || m_decayedObjects.Count == 0 )
        {
            SetToSpawnLifeOnEmptyTilesState();
            return;
        }

        // waiting.
        if ( m_stateDelay.Going )
            return;

        // ready to heal.
        m_stateDelay.Reset();
        DrawnObject curObj = m_decayedObjects[0];
        m_decayedObjects.RemoveAt(0);

        if ( curObj != null && curObj.gameObject != null && curObj.IsInAKillableState() && !curObj.Selected )
        {
            var itemToSpawn = curObj.Definition.TransformOnLevelWinLootTable.DropPrefab();
            curObj.DestroyAndReplaceWith( MatchObjectDefinition.Definitions[ itemToSpawn], false);
        }
    }

    private LootTable m_winSpawnTable;
    private const int k_winSpawn_minEmptyTilesToLeave = 5;
    /// <summary>
    /// Spawning stops once the empty-cell count falls to this value, which is chosen at random
    /// between the minimum and the current count.
    /// </summary>
    private int m_winSpawnLifeOnEmptyTilesUntilThisManyRemain;
    private void SetToSpawnLifeOnEmptyTilesState()
    {
        m_stateDelay.Reset();

        m_completedState = LevelCompleteStateID.CreateLifeOnEmptyTiles;

        // With 5 or fewer empty cells nothing spawns: int.MaxValue makes the stop check in
        // Update_Complete_CreateLifeOnEmptyTiles true at once. Example: with 12 empty cells the
        // threshold might be 8, and spawning goes on until 8 or fewer remain.
        if ( Singleton<Board>.Instance.EmptyCells.Count <= k_winSpawn_minEmptyTilesToLeave )
        {
            m_winSpawnLifeOnEmptyTilesUntilThisManyRemain = int.MaxValue;// harmless hack for infinite loop avoidance.
            return;
        }

        m_winSpawnLifeOnEmptyTilesUntilThisManyRemain = Globals.RandomInt(k_winSpawn_minEmptyTilesToLeave, Singleton<Board>.Instance.EmptyCells.Count);
        // One loot table is picked at random from the death-to-life prefab list and used for every
        // spawn in this win.
        m_winSpawnTable = LootTable.LootTables[Globals.RandomElement<string>(PrefabDB.kPrefabNames_DeathToLife)];
    }

    private void Update_Complete_CreateLifeOnEmptyTiles()
    {
        // Either condition ends spawning and moves to the unsummon delay.
        if ( m_winSpawnTable == null || Singleton<Board>.Instance.EmptyCells.Count <= m_winSpawnLifeOnEmptyTilesUntilThisManyRemain)
        {
            SetToUnsummonDelayState();
            return;
        }

        if ( m_stateDelay.Going )
            return;

        m_stateDelay.Reset();

        // Spawns one object per tick in a free cell with the spawn-life particle; a null result
        // skips the sound, and the next tick tries again.
        DrawnObject newObj = DrawnObject.CreateInFreeCell(m_winSpawnTable.DropPrefab(), PrefabDB.GetPrefab("ParticleRoot_SpawnLife"), false, false, false, default(Vector3), -0.5f, false);
        if ( newObj == null )
            return;

        newObj.PlayMatchCreatedSound();
    }

    /// <summary>
    /// Collects every monster whose home level ID is not empty; the list is set to null when there
    /// are none, which the unsummon step treats like an empty list.
    /// </summary>
    private void SetUnSummonMonsterList()
    {
        m_monstersToUnSummon = new List<Monster>();

        foreach ( Monster monster in Monster.Monsters )
        {
            if ( monster.m_homeLevelID != string.Empty )
            {
                m_monstersToUnSummon.Add(monster);
            }
        }

        if ( m_monstersToUnSummon.Count == 0 )
            m_monstersToUnSummon = null;
    }

    /// <summary>
    /// Unsummons one monster per tick. When none are left, it sets the banner pause and moves to
    /// LevelWinBanner.
    /// </summary>
    private void Update_Complete_UnSummon()
    {
        if ( m_monstersToUnSummon == null || m_monstersToUnSummon.Count == 0 )
        {
            m_stateDelay.Set( k_win_pauseBeforeLevelCompleteBanner );
            m_completedState = LevelCompleteStateID.LevelWinBanner;
        }

        if ( m_stateDelay.Going )
            return;

        m_stateDelay.Reset();

        Monster mon = m_monstersToUnSummon[0];
        m_monstersToUnSummon.RemoveAt( 0 );

            if (mon != null && mon.gameObject != null)
            {
                OwnedMonsterManager.UnSummon(mon);
            }

    }

    /// <summary>
    /// When the pause ends, shows the level-complete headline with sound and particles and records
    /// the level as just won. It also records the level as completed for the first time when it
    /// never was before, then holds the banner for k_win_displayLevelBannerFor.
    /// </summary>
    private void Update_Complete_LevelWinBanner()
    {
        if ( m_stateDelay.Going )
            return;

        Singleton<InLevel_UIEventHandler>.Instance.Headline_LevelCompleteBanner.SetActive( true );
        Data.PlayLevelCompleteSound();
        Globals.CreateUIParticles( "ParticleRoot_LevelCompleteHeadline" , Singleton<InLevel_UIEventHandler>.Instance.Headline_LevelCompleteBanner );

        if (Data.EverCompleted == false)
        {
            // Remember if we completed this level for the first time, so it can opened for the first time automatically after the levels in progress is completed.
            Game.Instance.m_levelIDJustCompletedForFirstTime = Data.LevelID;
        }

        // Remember the level we just won for gamification popups
        Game.Instance.m_levelJustWon = Data.LevelID;

        m_stateDelay.Set( k_win_displayLevelBannerFor );
        m_completedState = LevelCompleteStateID.PauseBeforeLevelStatsScreen;
    }

    /// <summary>
    /// Starts the star tally. All star images are hidden so each can be revealed in turn, and the
    /// container shows only when the level has star goals; the goal star and the to-win panel are
    /// hidden too.
    /// </summary>
    private void Update_Complete_PauseAfterLevelCompleteText()
    {
        if ( m_stateDelay.Going )
            return;

        m_completedState = LevelCompleteStateID.StarTally;
        m_starTallyState = StarTallyStateID.Star1;

        m_stateDelay = new Timer( k_win_delayBeforeEachStar );

        Singleton<InLevel_UIEventHandler>.Instance.Win_Star1_Empty.SetActive( false );
        Singleton<InLevel_UIEventHandler>.Instance.Win_Star2_Empty.SetActive( false );
        Singleton<InLevel_UIEventHandler>.Instance.Win_Star3_Empty.SetActive( false );
        Singleton<InLevel_UIEventHandler>.Instance.Win_Star1_Full.SetActive( false );
        Singleton<InLevel_UIEventHandler>.Instance.Win_Star2_Full.SetActive( false );
        Singleton<InLevel_UIEventHandler>.Instance.Win_Star3_Full.SetActive( false );
        Singleton<InLevel_UIEventHandler>.Instance.Win_Star_Container.SetActive( Data.ActiveStarGoals.Count > 0 );
        Singleton<InLevel_UIEventHandler>.Instance.ToWinGoalStar.SetActive( false );
		Singleton<InLevel_UIEventHandler>.Instance.ToWinPanel.Hide();
    }

	/// <summary>
	/// Reveals one star per k_win_delayBeforeEachStar. Star n is shown only when MaxStars is at
	/// least n, and it is full when at least n star goals are done. Example: MaxStars 3 with 2
	/// goals done shows two full stars and one empty. After the third step the tally goes straight
	/// to PointsTally with the player score tick-up.
	/// </summary>
	private void Update_Complete_StarTally()
	{
		if ( m_stateDelay.Going )
			return;

		bool earnedIt;

		if ( m_starTallyState == StarTallyStateID.Star1 )
		{
			if ( Data.MaxStars > 0 )
			{
				earnedIt = Data.GetNumStarGoalsComplete() > 0;
				StarSlam( Singleton<InLevel_UIEventHandler>.Instance.Win_Star1_Empty, Singleton<InLevel_UIEventHandler>.Instance.Win_Star1_Full, earnedIt, Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_Star1, 1 );
			}

			m_starTallyState = StarTallyStateID.Star2;
            m_stateDelay.Reset();
		}
		else if ( m_starTallyState == StarTallyStateID.Star2 )
		{
			if ( Data.MaxStars > 1 )
			{
				earnedIt = Data.GetNumStarGoalsComplete() > 1;
				StarSlam( Singleton<InLevel_UIEventHandler>.Instance.Win_Star2_Empty, Singleton<InLevel_UIEventHandler>.Instance.Win_Star2_Full, earnedIt, Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_Star2, 2 );
			}

			m_starTallyState = StarTallyStateID.Star3;
            m_stateDelay.Reset();
		}
		else
		{
			if ( m_starTallyState == StarTallyStateID.Star3 && Data.MaxStars > 2 )
			{
				earnedIt = Data.GetNumStarGoalsComplete() > 2;
				StarSlam( Singleton<InLevel_UIEventHandler>.Instance.Win_Star3_Empty, Singleton<InLevel_UIEventHandler>.Instance.Win_Star3_Full, earnedIt, Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_Star3, 3 );
			}

			m_completedState = LevelCompleteStateID.PointsTally;
			m_pointsTallyState = PointsTallyStateID.PlayerScoreTickUp;
			m_stateDelay = new Timer( k_win_pointsPreSpeedBonusDelay );
            m_uiTickUpTime.Reset();

            Win_ShowScoreUIChunk();
		}
	}

	/// <summary>
	/// An earned star shakes the camera and plays slam particles and two sounds, plus an extra cue
	/// when starNum equals MaxStars. An unearned star only shows the empty image with its own
	/// sound.
	/// </summary>
	private void StarSlam( GameObject emptyStar , GameObject fullStar , bool earnedTheStar, AudioClip soundIfFullStar , int starNum )
	{
		if ( earnedTheStar )
		{
			fullStar.SetActive( true );
			Tween.ShakeCamera( 2.0f );
			Globals.CreateParticlesOverUI( "ParticleRoot_StarSlam" , fullStar.GetComponent< UIWidget >() , fullStar );
			Singleton<AudioManager>.Instance.Play( soundIfFullStar , 1.0f );
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_SupplementImpact , 1.0f );

			if ( starNum == Data.MaxStars )
			{
				Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_GotAllStarsOnWinScreen , 1.0f );
			}
		}
		else
		{
			emptyStar.SetActive( true );
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_EmptyStarAppearsOnWinScreen , 1.0f );
		}
	}

    /// <summary>
    /// Used when reloading into a completed level: it sets the state directly, skipping SetState's
    /// win setup, so the next Complete update locks in stats and leaves.
    /// </summary>
    private void JustLoaded_ButRewardsComplete_ExitToWorld()
    {
        m_state = LevelStateID.Complete;
        m_completedState = LevelCompleteStateID.ReturnToWorldMap;
    }

	/// <summary>
	/// Runs one time-tally step per frame, chosen by m_timeTallyState.
	/// </summary>
	private void Update_Complete_Time()
	{
        if ( m_timeTallyState == TimeTallySateID.PlayerTimeTickUp )
            Update_Complete_Time_TimeTally();
        else if ( m_timeTallyState == TimeTallySateID.TimeQualityStamp )
            Update_Complete_Time_QualityStamp();
        else if ( m_timeTallyState == TimeTallySateID.NewTimeRecord )
            Update_Complete_Time_RecordStamp();
		else if ( m_timeTallyState == TimeTallySateID.DelayBeforeTransToPoints )
			Update_Complete_Time_DelayBeforeTransToPoints();
		else if ( m_timeTallyState == TimeTallySateID.NONE )
        {
            GuiManager.ErrorMessage( "In Level::Update_Complete_Time() when m_timeTallyState is NONE. This should not happen." );
        }
        else
        {
            GuiManager.ErrorMessage( "In Level::Update_Complete_Time() -- unhandled state: " + m_timeTallyState );
        }
	}

    /// <summary>
    /// Called when the bring-home menu finishes; the next Complete update locks in stats and
    /// returns to the world map.
    /// </summary>
    public void BringHomeMenuDone()
    {
        m_completedState = LevelCompleteStateID.ReturnToWorldMap;
    }

    /// <summary>
    /// After the delay, ticks the shown time up by m_uiTickUpTime's percent and plays a tick sound
    /// on every frame. Then it goes to the speed stamp when one was earned, or otherwise to the
    /// record check.
    /// </summary>
    private void Update_Complete_Time_TimeTally()
    {
        if (m_stateDelay.Going)
            return;

        if ( m_uiTickUpTime.Going )
        {
            m_uiTickUpTime.Update( Time.deltaTime );
            m_winPlayerTime.ResetToPercent( m_uiTickUpTime.PercentElapsed );
            Singleton<InLevel_UIEventHandler>.Instance.Win_Label_YourTime.text = m_winPlayerTime.GetDisplayString();
            Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_WinScreenTickUps , 1.0f );
        }
        else if ( m_speedStamp != WinStampTierID.NONE )
        {
            m_timeTallyState = TimeTallySateID.TimeQualityStamp;
            m_stateDelay = new Timer( k_win_qualityStampDelay );
        }
        else
        {
            Update_Complete_Time_CheckForRecordState();
        }
    }

    private void Update_Complete_Time_QualityStamp()
    {
        if (m_stateDelay.Going)
            return;

        AttachQualityStampTo( m_speedStamp, Singleton<InLevel_UIEventHandler>.Instance.Win_PlayerTimeQualityStampLocator );

        Update_Complete_Time_CheckForRecordState();
    }

    /// <summary>
    /// Adds the Good, Great or Epic stamp prefab as a child of the locator; NONE adds nothing and
    /// plays no sound. Stamp sounds come from a bundle played in sequence.
    /// </summary>
    private void AttachQualityStampTo( WinStampTierID stampQuality , UIWidget attachTo )
    {
        GameObject newStamp = null;
        if ( stampQuality == WinStampTierID.Good )
        {
            newStamp = NGUITools.AddChild( attachTo.gameObject , PrefabDB.GetPrefab("NGUI Container - Quality Stamp - Good") );
        }
        else if ( stampQuality == WinStampTierID.Great )
        {
            newStamp = NGUITools.AddChild( attachTo.gameObject , PrefabDB.GetPrefab("NGUI Container - Quality Stamp - Great") );
        }
        else if ( stampQuality == WinStampTierID.Epic )
        {
            newStamp = NGUITools.AddChild( attachTo.gameObject , PrefabDB.GetPrefab("NGUI Container - Quality Stamp - Epic") );
        }

        if ( newStamp == null )
            return;

        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Bundle_WinQualityStamps , BundlePlayTypeID.Sequential );
    }

    /// <summary>
    /// Only a time strictly under the stored BestTime gets the new-record stamp. BestTime is
    /// updated later, in LevelComplete_LockInLevelStats, so this compares against the old record.
    /// </summary>
    private void Update_Complete_Time_CheckForRecordState()
    {
        if ( m_playerTime.Time < Data.BestTime )
        {
            m_timeTallyState = TimeTallySateID.NewTimeRecord;
            m_stateDelay = new Timer( k_win_newRecordStampDelay );
        }
        else
        {
            Update_Complete_Time_TransitionToScores();
        }
    }

    private void Update_Complete_Time_RecordStamp()
    {
        if (m_stateDelay.Going)
            return;

        Singleton<InLevel_UIEventHandler>.Instance.Win_NewTimeRecordStamp.alpha = 1.0f;
        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_WinNewFastTime , 1.0f );

        Update_Complete_Time_TransitionToScores();
    }

    private void Update_Complete_Time_TransitionToScores()
    {
        m_timeTallyState = TimeTallySateID.DelayBeforeTransToPoints;
        m_stateDelay = new Timer( k_win_preScoreUIShowDelay );
    }

    /// <summary>
    /// Enters the points tally, starting with the speed-bonus tick-up when a bonus was earned.
    /// Otherwise the multiplier label shows "-" and the score tick-up starts.
    /// </summary>
    private void Update_Complete_Time_DelayBeforeTransToPoints()
    {
        if ( m_stateDelay.Going )
            return;

        m_completedState = LevelCompleteStateID.PointsTally;
        m_timeTallyState = TimeTallySateID.NONE;

        if ( m_hasSpeedBonus )
        {
            m_pointsTallyState = PointsTallyStateID.SpeedBonusTickUp;
        }
        else
        {
            Singleton<InLevel_UIEventHandler>.Instance.Win_Label_SpeedBonusMultiplier.text = "-";
            m_pointsTallyState = PointsTallyStateID.PlayerScoreTickUp;
        }

        m_stateDelay = new Timer( k_win_pointsPreSpeedBonusDelay );
        m_uiTickUpTime.Reset();

        Win_ShowScoreUIChunk();
    }

    /// <summary>
    /// Fills the score panel with the high score, a "-" multiplier and a zero score, hides the
    /// high-score stamp and plays the panel's show transition.
    /// </summary>
    private void Win_ShowScoreUIChunk()
    {
        Singleton<InLevel_UIEventHandler>.Instance.Win_Label_HighScore.text = Data.HighScore.ToString();
        Singleton<InLevel_UIEventHandler>.Instance.Win_Label_SpeedBonusMultiplier.text = "-";
        Singleton<InLevel_UIEventHandler>.Instance.Win_Label_YourScore.text = "0";
        Singleton<InLevel_UIEventHandler>.Instance.Win_NewHighScoreStamp.alpha = 0.0f;

        Singleton<InLevel_UIEventHandler>.Instance.Win_AllScoreContainer.GetComponent( typeof( Component_NGUI_UITransition ) ).GetComponent< Component_NGUI_UITransition >().Show();
    }

    /// <summary>
    /// Multiplier applied to Points when the speed-bonus stamp lands; 1 means no bonus.
    /// </summary>
    private float m_speedBonusMultiplier = 1f;
    /// <summary>
    /// At or above the good time there is no bonus; at or below the epic time the range maximum
    /// applies. Between them the position is inverted, so faster times score higher. Example: epic
    /// 60 s, good 180 s, time 90 s gives (90-60)/(180-60) = 0.25, inverted to 0.75 of the range.
    /// The stamp is set from the same targets and keeps its old value when the time is slower than
    /// good.
    /// </summary>
    private void CalculateSpeedMultiplierBonusAndStamp()
    {
        m_hasSpeedBonus = true;

        if ( m_playerTime.Time >= Data.TimeTarget_Good )
        {
            m_speedBonusMultiplier = 1f;
            m_hasSpeedBonus = false;
        }
        else if ( m_playerTime.Time <= Data.TimeTarget_Epic )
        {
            m_speedBonusMultiplier = s_speedBonusPointsMutliplierRange.Max;
        }
        else
        {
            float percent = ( m_playerTime.Time - Data.TimeTarget_Epic ) / ( Data.TimeTarget_Good - Data.TimeTarget_Epic );
            percent = 1f - percent;
            m_speedBonusMultiplier = s_speedBonusPointsMutliplierRange.GetValueAtPercentOfRange(percent);
        }

        if ( m_playerTime.Time <= Data.TimeTarget_Epic )
        {
            m_speedStamp = WinStampTierID.Epic;
        }
        else if ( m_playerTime.Time <= Data.TimeTarget_Great )
        {
            m_speedStamp = WinStampTierID.Great;
        }
        else if ( m_playerTime.Time <= Data.TimeTarget_Good )
        {
            m_speedStamp = WinStampTierID.Good;
        }
    }

	/// <summary>
	/// Runs one points-tally step per frame, chosen by m_pointsTallyState.
	/// </summary>
	private void Update_Complete_Points()
	{
		if ( m_pointsTallyState == PointsTallyStateID.SpeedBonusTickUp )
		{
			Update_Complete_Points_SpeedBonusTickUp();
		}
		else if ( m_pointsTallyState == PointsTallyStateID.SpeedBonusQualityStamp )
		{
			Update_Complete_Points_SpeedBonusQualityStamp();
		}
		else if ( m_pointsTallyState == PointsTallyStateID.PlayerScoreTickUp )
		{
			Update_Complete_Points_PlayerScoreTickUp();
		}
		else if ( m_pointsTallyState == PointsTallyStateID.PlayerScoreQualityStamp )
		{
			Update_Complete_Points_PlayerScoreQualityStamp();
		}
		else if ( m_pointsTallyState == PointsTallyStateID.NewHighScoreRecord )
		{
			Update_Complete_Points_NewHighScoreRecord();
		}
		else if ( m_pointsTallyState == PointsTallyStateID.WaitForContinueTap )
		{
			Update_Complete_Points_WaitForContinueTap();
		}
        else if ( m_pointsTallyState == PointsTallyStateID.NONE )
        {
            GuiManager.ErrorMessage( "In Level::Update_Complete_Points() when m_pointsTallyState is NONE. This should not happen." );
        }
        else
        {
            GuiManager.ErrorMessage( "In Level::Update_Complete_Points() -- unhandled state: " + m_pointsTallyState );
        }
	}

	/// <summary>
	/// Ticks the shown multiplier up as a percent; above 100 it adds one '!' for each 50 beyond the
	/// first 50. Example: a multiplier of 1.5 at full progress shows "150%!!", and 1.2 shows
	/// "120%!".
	/// </summary>
	private void Update_Complete_Points_SpeedBonusTickUp()
	{
		if ( m_stateDelay.Going )
			return;

		if ( m_uiTickUpTime.Going )
		{
			m_uiTickUpTime.Update( Time.deltaTime , true );

			float speedBonusShownPercent = m_speedBonusMultiplier * m_uiTickUpTime.PercentElapsed;
			speedBonusShownPercent *= 100;

			string text = ( (int)speedBonusShownPercent ).ToString();
			text +=  "%";

			if ( speedBonusShownPercent > 100 )
            {
                text += Globals.GetRepeatedCharacterString('!', (int)((speedBonusShownPercent / 50) - 1));
            }

			Singleton<InLevel_UIEventHandler>.Instance.Win_Label_SpeedBonusMultiplier.text = text;
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_WinScreenTickUps , 1.0f );
		}
		else
		{
			// When the tick-up ends, waits before attaching the stamp.
			m_stateDelay = new Timer( k_win_qualityStampDelay );
			m_pointsTallyState = PointsTallyStateID.SpeedBonusQualityStamp;
		}
	}

	/// <summary>
	/// Attaches the speed stamp, then applies the multiplier to Points before the score tick-up
	/// starts, so the tick-up counts to the boosted score.
	/// </summary>
	private void Update_Complete_Points_SpeedBonusQualityStamp()
	{
		if ( m_stateDelay.Going )
			return;

		AttachQualityStampTo( m_speedStamp, Singleton<InLevel_UIEventHandler>.Instance.Win_SpeedBonusQualityStampLocator );

		UpdateScoreBasedOnSpeedBonusMutliplier();

		m_stateDelay = new Timer( k_win_qualityStampDelay );
		m_pointsTallyState = PointsTallyStateID.PlayerScoreTickUp;
		m_uiTickUpTime.Reset();
	}

	/// <summary>
	/// Goes through UpdatePointsCount so GoalManager sees the change; the cast truncates, e.g. 1000
	/// points at 1.25 gives 1250, a delta of 250.
	/// </summary>
	private void UpdateScoreBasedOnSpeedBonusMutliplier()
	{
		int newPoints = (int)((float)Points * m_speedBonusMultiplier);
		int deltaPoints = newPoints - Points;

		UpdatePointsCount( deltaPoints , false );
	}

    private const int k_soundSkipFrameCount = 20;
    /// <summary>
    /// Starts equal to the frame count, so the first tick-up frame plays a sound and then one plays
    /// every 20 frames; it is not reset between tallies.
    /// </summary>
    int soundSkipper = 20;
	/// <summary>
	/// Counts the shown score up from zero as m_uiTickUpTime runs, e.g. 1000 points at 40% shows
	/// 400. When the count is done, it fixes the score stamp, ends the level as SUCCESS, and then
	/// shows the stamp if one was earned or goes straight to the high-score check.
	/// </summary>
	private void Update_Complete_Points_PlayerScoreTickUp()
	{
		if ( m_stateDelay.Going )
			return;

		if ( m_uiTickUpTime.Going )
		{
			m_uiTickUpTime.Update( Time.deltaTime , true );
            int displayedScore = (int)( Points * m_uiTickUpTime.PercentElapsed );
			Singleton<InLevel_UIEventHandler>.Instance.Win_Label_YourScore.text = displayedScore.ToString();

            soundSkipper++;
            if (soundSkipper > k_soundSkipFrameCount)
            {
                soundSkipper -= k_soundSkipFrameCount;
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WinScreenTickUps, 1.0f);
            }
		}
		else
		{
            Update_Complete_Points_LockInScoreStamp();

            if (m_scoreStamp != WinStampTierID.NONE)
            {
                m_stateDelay = new Timer(k_win_qualityStampDelay);
                m_pointsTallyState = PointsTallyStateID.PlayerScoreQualityStamp;
            }
            else
            {
                Update_Complete_Score_CheckForHighScoreState();
            }
		}
	}

    /// <summary>
    /// Picks the score stamp by thresholds from Epic down, e.g. Good 1000, Great 2000, Epic 3000
    /// with 2500 points gives Great. Below Good the stamp keeps its earlier value. Also reports the
    /// level end to LevelUtils as SUCCESS.
    /// </summary>
    private void Update_Complete_Points_LockInScoreStamp()
    {
        if ( Points >= Data.ScoreTarget_Epic )
        {
            m_scoreStamp = WinStampTierID.Epic;
        }
        else if ( Points >= Data.ScoreTarget_Great )
        {
            m_scoreStamp = WinStampTierID.Great;
        }
        else if ( Points >= Data.ScoreTarget_Good )
        {
            m_scoreStamp = WinStampTierID.Good;
        }

        LevelUtils.EndLevel(this, EnumLevelEndStatus.SUCCESS);
    }

    /// <summary>
    /// Only strictly beating the stored HighScore shows the record stamp after a pause; HighScore
    /// itself is updated later, in LevelComplete_LockInLevelStats.
    /// </summary>
    private void Update_Complete_Score_CheckForHighScoreState()
    {
        if ( Points > Data.HighScore )
        {
            m_stateDelay = new Timer( k_win_newRecordStampDelay );
            m_pointsTallyState = PointsTallyStateID.NewHighScoreRecord;
        }
        else
        {
            m_pointsTallyState = PointsTallyStateID.WaitForContinueTap;
        }
    }

	private void Update_Complete_Points_PlayerScoreQualityStamp()
	{
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "123");

        Debug.Log("游戏结束游戏结束游戏结束Update_Complete_Points_PlayerScoreQualityStamp");
        
		// Once the pause ends, attaches the score stamp, reports the points to tracking and goes
		// to the high-score check.
		if ( m_stateDelay.Going )
			return;

		AttachQualityStampTo( m_scoreStamp, Singleton<InLevel_UIEventHandler>.Instance.Win_PlayerScoreQualityStampLocator );
        Track.LevelWin_Points(Data, Points);
        Update_Complete_Score_CheckForHighScoreState();
	}

	private void Update_Complete_Points_NewHighScoreRecord()
	{
		if ( m_stateDelay.Going )
			return;

		Singleton<InLevel_UIEventHandler>.Instance.Win_NewHighScoreStamp.alpha = 1.0f;
		Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_WinNewHighScore , 1.0f );

		m_pointsTallyState = PointsTallyStateID.WaitForContinueTap;
	}

	/// <summary>
	/// Waits for the main input action, then hides the time and score panels and the stars and
	/// hands over to the bring-home menu, whose completion calls BringHomeMenuDone.
	/// </summary>
	private void Update_Complete_Points_WaitForContinueTap()
	{
        if ( InputManager.MainActionDown )
		{
			m_pointsTallyState = PointsTallyStateID.NONE;

			Singleton<InLevel_UIEventHandler>.Instance.Win_AllTimeContainer.GetComponent( typeof( Component_NGUI_UITransition ) ).GetComponent< Component_NGUI_UITransition >().Hide();
			Singleton<InLevel_UIEventHandler>.Instance.Win_AllScoreContainer.GetComponent( typeof( Component_NGUI_UITransition ) ).GetComponent< Component_NGUI_UITransition >().Hide();
			Singleton<InLevel_UIEventHandler>.Instance.Win_Star_Container.SetActive( false );

            m_completedState = LevelCompleteStateID.BringHomeMenu;
            InLevel_UIEventHandler.SetUpBringHomeMenuState();
        }
    }

    /// <summary>
    /// Does work only for home areas: it clears the level loot count, loads the saved bring-home
    /// rewards and, if there are any, reports their prefab names to analytics and drops them as one
    /// orb.
    /// </summary>
    private void BringHomeItems_CheckForAndDrop()
    {
        if ( Data.IsAHomeArea == false )
            return;

        Component_NGUI_LevelLootWorldButton.ClearLevelLootCount();

        SaveData_BringHome loadedSaveData = GGSaveLoad.LoadBringHomeData();
        if (loadedSaveData == null || loadedSaveData.m_drawnObjectsData == null)
        {
            return;
        }

        GGAnalyticsHelper.SendRewardClaimEvent(string.Join(",", loadedSaveData.m_drawnObjectsData.Select(e => e.m_prefabName).ToArray()), "appear");

        // Now only handling it if we arrived at home.
        BringHomeItems_Drop(loadedSaveData.m_drawnObjectsData);
    }

    private void BringHomeItems_Drop(List<SaveData_DrawnObject> loadedObjs)
    {
        // build the orb.
        DrawnObject orb = CreateLevelLootOrb(loadedObjs);
        orb.SetLabel("Script/Level_OrbRewardsLable");
        orb.CustomLootBundle.IsLevelReward = true;

        DropLevelLootOrb(orb);
    }

    /// <summary>
    /// Builds the reward orb from the saved object data and scales its resting size by the
    /// k_win_displayLevelBannerFor value (1.5) before restoring its local scale.
    /// </summary>
    public static DrawnObject CreateLevelLootOrb(List<SaveData_DrawnObject> loadedObjs)
    {
        DrawnObject orb = LootOrb.Create(loadedObjs);
        orb.ScaleRestingScale(k_win_displayLevelBannerFor);
        orb.RestoreLocalScale();
        return orb;
    }

    /// <summary>
    /// Attaches the loot-orb particles slightly above and in front of the orb, then swoops it to
    /// the meta-cell nearest the screen centre, or to a free one when there is none.
    /// </summary>
    public static void DropLevelLootOrb(DrawnObject orb)
    {
        // add some glowy sparkles
        GameObject glowyBits = Globals.CreateFromPrefab("ParticleRoot_LevelLootOrb");
        glowyBits.transform.parent = orb.transform;
        glowyBits.transform.localPosition = new Vector3(0.0f, 0.3f, 0.2f);

        MetaCell mc = Singleton<Board>.Instance.GetClosestMetaCellToScreenCenter();
        if ( mc != null )
        {
            Globals.SwoopDropToMetaCell( orb , mc , orb.Position2D );
        }
        else
        {
            Globals.SwoopDropToFreeMetaCell( orb );
        }
    }

	/// <summary>
	/// Advances the shared timer once per frame before the substate reads Going.
	/// </summary>
	private void Update_Defeat()
	{
		m_stateDelay.Update( Time.deltaTime );

		if ( m_defeatedState == LevelDefeatedStateID.None )
		{
			GuiManager.ErrorMessage("Should not be in Level::Update_Defeat() when m_defeatedState is set to NONE.");
		}
		else if ( m_defeatedState == LevelDefeatedStateID.SummonOnslaught )
		{
			Update_Defeat_SummonOnslaught();
		}
		else if ( m_defeatedState == LevelDefeatedStateID.ShowDefeatHeadline )
		{
			Update_Defeat_ShowDefeatHeadline();
		}
		else if ( m_defeatedState == LevelDefeatedStateID.CameraFade )
		{
			Update_Defeat_CameraFade();
		}
		else if ( m_defeatedState == LevelDefeatedStateID.ReturnToWorldMap )
		{
			Update_Defeat_ReturnToWorldMap();
		}
		else
		{
			GuiManager.ErrorMessage("Unhandled Level Defeat State: " + m_defeatedState );
		}
	}

	/// <summary>
	/// Runs on the first defeat update: it sets the banner pause and fades the music over one
	/// second. With an enemy scenario it also forces enemies, shakes the camera and plays a rumble.
	/// </summary>
	private void Update_Defeat_SummonOnslaught()
	{
		m_stateDelay.Set( k_defeat_pauseBeforeDefeatBanner );
		m_defeatedState = LevelDefeatedStateID.ShowDefeatHeadline;

		MusicManager.AudioPlayer.FadeOut( 1.0f , 0.0f );  

        if ( !Data.HasEnemyScenario )
			return;

		// reasonable number of enemies, with some randomness and a floor and a ceiling.
		int numEnemies = Singleton<Board>.Instance.OutterRingCells.Count - Enemy.Enemies.Count;
		numEnemies /= 2;

		if ( numEnemies > 12 )
			numEnemies = 12;
		else if ( numEnemies <= 1 )
			numEnemies = 2;

		for (int i = 0; i < numEnemies; i++)
		{
			Singleton<EnemyDirector>.Instance.ForceAnEnemy();
		}

		Tween.ShakeCamera_Defeated();
		Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Defeated_CameraRumble , 1.0f );
	}

	/// <summary>
	/// After the pause, shows the defeat headline with its transition and sound, sets the wait
	/// before the camera fade, and unsummons every monster at once.
	/// </summary>
	private void Update_Defeat_ShowDefeatHeadline()
	{
		if ( m_stateDelay.Going )
			return;

		Singleton<InLevel_UIEventHandler>.Instance.Headline_Defeat.SetActive( true );
		UIWidget panelComponent = Singleton<InLevel_UIEventHandler>.Instance.Headline_Defeat.GetComponent< UIWidget >();
		panelComponent.GetComponent< Component_NGUI_UITransition >().Show();
		Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Defeated_BannerAppears , 1.0f );

		m_stateDelay.Set( k_defeat_pauseBeforeCameraFade );
		m_defeatedState = LevelDefeatedStateID.CameraFade;

        Update_Instant_UnSummonAll();
	}

    /// <summary>
    /// Returns true when at least one monster with a home level passed Verify and was unsummoned;
    /// Update_Resetting uses this to decide whether to pause.
    /// </summary>
    private bool Update_Instant_UnSummonAll()
    {
        // Do instant unsummon because if you leave them around you accidentally drop
        // mon that are in a not created state -- destroying hte mons and their offscreen spells
        bool didUnsummon = false;
        foreach (Monster mon in Monster.Monsters)
        {
            if (mon != null && mon.Verify() && mon.m_homeLevelID != string.Empty)
            {
                OwnedMonsterManager.UnSummon(mon);
                didUnsummon = true;
            }
        }

        return didUnsummon;
    }

	private void Update_Defeat_CameraFade()
	{
		if ( m_stateDelay.Going )
			return;

		Tween.FadeCameraOut( k_defeat_cameraFade );
		m_stateDelay.Set( k_defeat_cameraFade );
		m_defeatedState = LevelDefeatedStateID.ReturnToWorldMap;
	}

	/// <summary>
	/// Counts the loss, ends the level as LOSE, clears TimesExitedWithoutEnd and saves the stats,
	/// then marks the save for overwrite and loads the world map.
	/// </summary>
	private void Update_Defeat_ReturnToWorldMap()
	{
		if ( m_stateDelay.Going )
			return;

        Data.TimesLost++;

        LevelUtils.EndLevel(this, EnumLevelEndStatus.LOSE);
        Data.TimesExitedWithoutEnd = 0;
        BrataRen.MergeDragons.GGSaveLoad.SaveLevelStats(Data.GetSaveDataObject(), ID);

        // Exit to world map and enable overwrite mode of the level save file
        Game.Instance.DeleteCurrentLevel = true;
        AndroidBackPathItem.LevelJustWonOrLost(Data.LevelID);
        Game.Instance.Request_LoadWorldMap();
	}

    public static bool LevelSaveFileExists(string levelID)
    {
        return GGSaveLoad.HasGameData(levelID);
    }

    public string SaveFileName
    {
        get { return GetSaveFileName( ID ); }
    }

    public bool HasSaveFile
    {
        get { return LevelSaveFileExists(ID); }
    }

    /// <summary>
    /// For example, "Level_Home" gives "Level_Home.txt".
    /// </summary>
    public static string GetSaveFileName( string levelID )
    {
        return levelID + ".txt";
    }

    public string TempSaveFileName
    {
        get { return ID + "_TEMP.txt"; }
    }

    /// <summary>
    /// For example, "Level_Home" gives "Level_Home_BACKUP.txt"; BackupSaveFileName builds the same
    /// name from ID.
    /// </summary>
    public static string GetBackupSaveFileName( string levelID )
    {
        return levelID + "_BACKUP.txt";
    }

    public string BackupSaveFileName
    {
        get { return ID + "_BACKUP.txt"; }
    }

    public string BackupID
    {
        get { return ID + "_BACKUP"; }
    }

    public static void DeleteSaveFileAndBackup( string levelID )
    {
        GGSaveLoad.ClearLevelData(levelID);
    }

    /// <summary>
    /// A negative version from GetSaveFileMapVersion_IfSaveExists counts as current; only a
    /// non-negative version that differs from the level data's MapVersion is stale.
    /// </summary>
    public static bool IsSaveFileMapVersionCurrent( string levelID )
    {
        int mapVersion = GetSaveFileMapVersion_IfSaveExists( levelID );

        if (mapVersion >= 0 // if the version is valid
            && mapVersion != LevelDataManager.LevelData[levelID].MapVersion)
        {
             return false;
        }

    	return true;
    }

    public static int GetMostCurrentMapVersionNumber(string levelID)
    {
        return LevelDataManager.LevelData[levelID].MapVersion;
    }

    // lil'bit hacky but gets the job done
    // position of home stat vars cannot be changed or else other app versions will process the new format with the old positions
    public SaveData_HomeStats GetHomeStatsSaveDataObject()
    {
        // Only home areas have home stats; other levels report an error and get null.
        if ( Data.IsAHomeArea == false )
        {
            GuiManager.ErrorMessage("Trying to save Home Stats, but this isn't a home level.");
            return null;
        }

        // Created on first use, then refreshed from the live board, monsters, score and goals on
        // each call; the same object is returned every time.
        if (Data.HomeStats == null)
        {
            Data.HomeStats = new SaveData_HomeStats();
        }

        Data.HomeStats.m_dragonPower = DrawnObject.TotalDragonPower;
        Singleton< Board >.Instance.SetLandHealthStats( out Data.HomeStats.m_unhealedLand , out Data.HomeStats.m_healedLand , out Data.HomeStats.m_fogTilesLeft );
        Data.HomeStats.m_runningScore = Points;
        Monster.SetBestDragons( out Data.HomeStats.m_bestDragon1 , out Data.HomeStats.m_bestDragon2 , out Data.HomeStats.m_bestDragon3);
        Data.HomeStats.m_starsEarned = Data.GoalsCompleteInAllChains;

        return Data.HomeStats;
    }

    /// <summary>
    /// Snapshots the live level into a new SaveData_Level: header, points, board, drawn objects,
    /// camera, all star goals, play time, the enemy director when present, completion flags,
    /// challenge timer and asset map version. For levels that don't save, it reports an error but
    /// still builds the object.
    /// </summary>
    public SaveData_Level GetSaveDataObject()
    {
        if ( Data.Saves == false )
        {
            //we are not recording player's progress on this level.
            GuiManager.ErrorMessage("Requesting Save Data Object for level that does not save: " + Data.LevelID);
        }

        //general level header data
        SaveData_Level saveObj = new SaveData_Level();
        saveObj.m_mapVersion = Data.MapVersion;
        
        saveObj.m_currentPoints = Points;

            //board/map/gameplay state
            saveObj.m_boardData = Singleton<Board>.Instance.GetSaveDataObject();
            saveObj.m_drawnObjectsData = DrawnObject.GetSaveDataForAllDrawnObjects();
            saveObj.m_cameraData = CameraManager.Instance.GetSaveDataObject();
        
        //level state
            saveObj.m_goals = new List< SaveData_Goal >();

                // Every star goal is saved, not just the active set, so TryInitLevelGoal can
                // restore each one by local ID.
                foreach( Goal goal in Data.AllStarGoals)
                {
                        saveObj.m_goals.Add( goal.GetSaveDataObject() );
                }

        saveObj.m_playTimeData = m_playerTime.GetSaveDataObject();

        saveObj.m_enemyDirector_exists = Data.HasEnemyScenario;
            if ( saveObj.m_enemyDirector_exists )
                saveObj.m_enemyDirector = Singleton<EnemyDirector>.Instance.GetSaveDataObject();

        saveObj.m_rewardsSavedToFile = RewardsSavedToFile;
        saveObj.m_levelComplete = LevelComplete;
        saveObj.m_timeRemaining = Singleton< GGChallengeLevelController >.Instance.TimeLeftInSeconds;
        saveObj.m_numTimePurchases = Singleton< GGChallengeLevelController >.Instance.NumPurchasesMade;

        var assetMap = AssetMap.GetAssetMapFromResources();
        if (assetMap != null)
        {
            // For retention/routing bookkeeping
            saveObj.m_assetMapVersion = assetMap.version.ToString();
        }

        return saveObj;
    }

    // Check for integrity in the keyhole data.
    private void DEBUG_DumpKeyholeState(SaveData_Level data)
    {
        try
        {
            for ( int i=0; i < Singleton<Board>.Instance.m_cells.Length; i++)
            {
                for ( int j=0; j < Singleton<Board>.Instance.m_cells[i].Length; j++)
                {
                    Cell current = Singleton<Board>.Instance.m_cells[i][j];

                    if (current == null)
                        continue;

                    if (current.IsKeyhole && !current.IsUnlocked)
                    {
                        if (current.KeyObjectSilhoutte == null)
                        {
                            Globals.RecordException("A locked keyhole is about to be saved with no object as silhouette.",
                                current + current.KeyObjectDefinition?.PrefabName, null );
                            continue;
                        }

                        bool foundValidSilhouette = false;

                        foreach (var objData in data.m_drawnObjectsData)
                        {
                            // A silhouette with no drawn object never matches, so that keyhole
                            // ends up reported as not saved.
                            if (current.KeyObjectSilhoutte.drawnObject == null)
                                continue;

                            if (objData.m_guid == current.KeyObjectSilhoutte.drawnObject.GUID)
                            {
                                foundValidSilhouette = true;
                                MetaCell objectCell = null;
                                if(objData.m_exists_position)
                                {
                                    var position   = objData.m_position;
                                    var widthInT   = objData.m_widthInTiles;
                                    var heightInT = objData.m_heightInTiles;
                                    // Turns the saved position back into the meta-cell centred on
                                    // it, using the object's tile size.
                                    objectCell = Singleton<Board>.Instance.GetMetaCell_CenteredOn(position.x, position.y, widthInT, heightInT);
                                }

                                if (objectCell == null)
                                {
                                    Globals.RecordException(
                                        "A saved locked keyhole silhouette object is not on a cell.",
                                        objData.m_prefabName + "[" + objData.m_prefabName + "] @" + objData.m_position, null);
                                }
                                else if (objectCell.HasCell == false)
                                {
                                    Globals.RecordException(
                                        "A saved locked keyhole silhouette object metacell has no cell.",
                                        objData.m_prefabName + "@" + objData.m_position, null);
                                }
                                else if (objectCell.Anchor != current)
                                {
                                    Globals.RecordException(
                                        "A saved locked keyhole silhouette object cell does not match the referencing keyhole cell.",
                                        objectCell.Anchor + "\n" + current, null);
                                }

                                break;
                            }
                        }

                        if (!foundValidSilhouette)
                        {
                            Globals.RecordException("A locked keyhole silhouette object is not saved to file.",
                                current + current.KeyObjectDefinition?.PrefabName, null);

                        }
                    }

                }
            }
        }
        catch(System.Exception e)
        {
            Globals.RecordException(e);
        }
    }

    private void LoadSaveFileIntoMemoryIfExists()
    {
        // Static slot read by the migration and InitWithSaveFileData; it is null when the level
        // has no save.
        SaveData_Level.CurrentLoadedData = LoadSaveFileWithID(ID);
    }

    public static SaveData_Level LoadSaveFileWithID(string id)
    {
        SaveData_Level loadData = GGSaveLoad.LoadLevelData(id);

        return loadData;
    }

    public static int GetSaveFileMapVersion_IfSaveExists(string levelID)
    {
        return GGSaveLoad.LoadLevelVersion(levelID);
    }

    /// <summary>
    /// Restores live state from CurrentLoadedData in order: challenge timer, points, camera, goals,
    /// active goal set, play time, enemy director and completion flags. Goals must load before
    /// TryUpdateActiveGoalSetIfChainsExist, so the active set is picked from the loaded progress.
    /// </summary>
    private void InitWithSaveFileData()
    {
        if ( SaveData_Level.CurrentLoadedData == null )
            return; 

        Singleton<GGChallengeLevelController>.Instance.SetSavedData( SaveData_Level.CurrentLoadedData.m_timeRemaining , SaveData_Level.CurrentLoadedData.m_numTimePurchases );

        Points = SaveData_Level.CurrentLoadedData.m_currentPoints;
        
        if ( SaveData_Level.CurrentLoadedData.m_cameraData != null )
        {
            CameraManager.Instance.InitFromSaveData(SaveData_Level.CurrentLoadedData.m_cameraData);
        }

        foreach ( SaveData_Goal goalData in SaveData_Level.CurrentLoadedData.m_goals )
        {
            TryInitLevelGoal( goalData );
        }

        // initialize goals with whatever we just loaded
        Data.TryUpdateActiveGoalSetIfChainsExist();

        // Replaces the play-time timer, so PlayerTime returns the saved timer from here on.
        m_playerTime = new Timer(SaveData_Level.CurrentLoadedData.m_playTimeData);
      
        if ( SaveData_Level.CurrentLoadedData.m_enemyDirector_exists )
            Singleton<EnemyDirector>.Instance.InitFromSaveData( SaveData_Level.CurrentLoadedData.m_enemyDirector );

        // LoadComplete_StartPlaying uses these two flags to decide whether play resumes.
        RewardsSavedToFile = SaveData_Level.CurrentLoadedData.m_rewardsSavedToFile;

        LevelComplete = SaveData_Level.CurrentLoadedData.m_levelComplete;
    }

    private void TryInitLevelGoal( SaveData_Goal goalData )
    {
        // Saved goals whose local ID is not in this level's goal map are ignored.
        if ( Data.AllGoalsIDMap != null && Data.AllGoalsIDMap.ContainsKey( goalData.m_localID ) )
        {
            Data.AllGoalsIDMap[ goalData.m_localID ].InitFromSaveData( goalData );
        }
    }

    internal bool AllowGoalProgress()
    {
        // Goals should not progress when they are evaluated in the complete level flow (special cases like connecting a monster before the start, or clearing death after the end)
        return State == LevelStateID.Playing || (State == LevelStateID.Complete && (CompletedState == LevelCompleteStateID.None || CompletedState == LevelCompleteStateID.PauseBeforeHealDeadLand));
    }
}

#endregion
