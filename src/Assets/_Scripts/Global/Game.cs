/*
 * Boots the game's services, loads all static game data and the saved player state a few steps per
 * frame, then runs every switch between the world map, levels or camps, and friend camps. Awake
 * hands postLorraVexInitAwake to LorraVex.Init; that callback builds the save and sync managers
 * and sets waitForCoreBootCompleted. Update then starts Coroutine_LoadGameData once, which steps
 * InitializeNextScript until it reports done and sets m_gameDataLoaded. Scene changes save first,
 * flush GGSyncManager in FlushAndLoadScene, and let Update load the Unity scene once the flush
 * flag arrives. OnLevelWasLoaded records the new scene, and the Update_Finish methods then
 * complete the load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.DragonBook;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Common;
using BrataRen.VelteNor;
/// <summary>
/// The single live component is published in the static Instance by Awake. Most static properties
/// below read Instance.CurrentLevel, so they can only be used after Awake has run.
/// </summary>
public class Game : MonoBehaviour
{
    public delegate void Delegate_VoidNoParams();
    
    
    /// <summary>
    /// Key in the persistent key-value DB. Step 26 of the load sets it to true the first time it
    /// runs, so Modal_Battery.InitPerformanceWithFloat(0f) runs only while this key is absent or
    /// false.
    /// </summary>
    private const string PREF_FLAG_RESET = "PerformanceResetDone";
    
    /// <summary>
    /// One of the two inputs to IsSimulationPaused. When true, the simulation counts as paused even
    /// if the current level would otherwise simulate.
    /// </summary>
    public static bool PausedByPlayer;
    
    public const float k_chanceForBonusPointsOnMatch = 5E-2f;
    
    public const float k_chanceIncreasePerChainDepth = 0.25f;
    
    public const float k_additionalMultiplierPerChainDepthForCreationPoints = 0.8f;
    
    /// <summary>
    /// Thresholds compared against LevelDataManager.GetNumLevelsWon(): the rating dialog needs at
    /// least 24 wins, the first notification prompt 25 and the second 40.
    /// </summary>
    private const int k_numLevelUnlocksBeforeRatingPrompt = 24;
    
    private const int k_numLevelUnlocksBeforeNotificationsPrompt_1 = 25;
    
    private const int k_numLevelUnlocksBeforeNotificationsPrompt_2 = 40;
    
    /// <summary>
    /// Set when the first notification prompt is shown. Once both flags are true,
    /// TryAskForNotificationPermission returns at once.
    /// </summary>
    public bool NotificationPermissionPromptShown_1;
    
    public bool NotificationPermissionPromptShown_2;
    
    private GGSyncManager _syncManager;
    
    /// <summary>
    /// Assigned in Awake before anything else, because the static properties and the callbacks
    /// below dereference it.
    /// </summary>
    public static Game Instance;
    
    /// <summary>
    /// Starts as GAME_LOADER. While it is GAME_LOADER or APP_LOADER, SaveCurrentSceneAndPlayerData
    /// writes nothing. It changes only through SetScene or OnLevelWasLoaded.
    /// </summary>
    public SceneID m_currentScene = SceneID.GAME_LOADER;
    
    /// <summary>
    /// SetScene does not overwrite this while the current scene is SCENE_SWITCH. It therefore keeps
    /// the real scene from before a transition, and SceneChangeCleanup checks it for Scene_Level.
    /// </summary>
    public SceneID m_previousScene;
    
    /// <summary>
    /// Main state machine. Update picks which Update_Finish method to run from it, and LateUpdate
    /// picks which input routine runs.
    /// </summary>
    public static GameStateID GameState;
    
    /// <summary>
    /// True from PreSceneChange until SceneChangeCleanup, which runs when the Update_Finish method
    /// for the new scene completes.
    /// </summary>
    public static bool IsChangingScenes;
    
    /// <summary>
    /// Set by RunShutdownTasks and not cleared anywhere in this class.
    /// </summary>
    public static bool IsShuttingDown;
    
    /// <summary>
    /// Set only at the end of Coroutine_LoadGameData. Until then Update never reaches the state
    /// dispatch, and IsLoaded stays false.
    /// </summary>
    public bool m_gameDataLoaded;
    
    /// <summary>
    /// Makes sure Update starts Coroutine_LoadGameData a single time, even though Update runs every
    /// frame.
    /// </summary>
    public bool m_gameDataStartedLoading;
    
    /// <summary>
    /// Set by LoadLevel, then read by the flush callback, LoadUnityScene and
    /// Update_FinishLevelLoad. All of these must agree on the same level for the load to finish.
    /// </summary>
    private string m_nextLevelID = string.Empty;
    
    public string GamePreviouslyExitedOnLevelID = string.Empty;
    
    /// <summary>
    /// Set on each successful home-area load. While it is empty, IsCampUnlocked returns false and
    /// Request_LoadHome will not load a camp.
    /// </summary>
    public string m_mostRecentHomeID = string.Empty;
    
    /// <summary>
    /// Public per-level bookkeeping, left as the empty string in this class.
    /// </summary>
    public string m_levelIDJustCompletedForFirstTime = string.Empty;
    
    public string m_levelJustWon = string.Empty;
    
    /// <summary>
    /// Updated by Update_FinishLevelLoad to the level it just tried to load, whether or not that
    /// load succeeded.
    /// </summary>
    public string m_mostRecentLevelID = string.Empty;
    
    public bool ShowingObjectInfoBar = true;
    
    /// <summary>
    /// Stored scroll-lock preference. ScrollLockActive ORs it with the score-puzzle event check, so
    /// writing false here does not unlock the camera inside such an event.
    /// </summary>
    public bool ScrollLock_SavedState = true;
    
    public float m_loadProgress;
    
    public const float k_loadProgressInc = 0.03846154F;
    
    /// <summary>
    /// Request flag read by TrySaveLevel_OrResetCompletedLevel on the next save.
    /// DeleteCurrentLevelNow clears it after wiping the level's data.
    /// </summary>
    public bool DeleteCurrentLevel;
    
    /// <summary>
    /// Normally assigned through SetLevel, which also updates the Crashlytics "level" key.
    /// OnSyncError assigns null directly.
    /// </summary>
    public Level CurrentLevel;
    
    /// <summary>
    /// Set true as the last step of postLorraVexInitAwake. Until then, Update does nothing beyond
    /// the flush handshake.
    /// </summary>
    private bool waitForCoreBootCompleted;
    
    /// <summary>
    /// Notified through OnEnterCamp each time a home area finishes loading.
    /// </summary>
    public CRMRedeemPopupQueue CRMRedeemPopupQueue = new CRMRedeemPopupQueue();
    
    public GGPlayer player = new GGPlayer();
    
    public static bool TutorialOn = true;
    
    public static bool NoPurchaseModeOn;
    
    /// <summary>
    /// While true, every successful level load calls RedeemGift on the CRM service with empty
    /// callbacks.
    /// </summary>
    public bool CheckCRMRedeem = true;
    
    public static bool TapConfirmSettingOn;
    
    public static bool CampAutonomyOn = true;
    
    public static bool CampMergeRequiresOverlapToInitiate;
    
    public static bool CampAllowChainReactions = true;
    
    public static bool PreferDragonMerge5;
    
    /// <summary>
    /// Activated by ShowFatalFailurePopup and by OnSyncError, both of which also disable this
    /// component.
    /// </summary>
    [SerializeField]
    private GameObject fatalFailurePopup;
    
    /// <summary>
    /// Keeps the new-version popup in OnLevelWasLoaded to once for this component's lifetime.
    /// </summary>
    private bool hasShownUpdateMessage;
    
    /// <summary>
    /// Both flags are reset to false on every non-loader scene load in OnLevelWasLoaded.
    /// </summary>
    public static bool TriggeredEventEligibilityPopup;
    
    public static bool TriggeredEventEntryPopup;
    
    public static bool IsOnLowQuality;
    
    public Camera UIVFX_Camera;
    
    /// <summary>
    /// The AudioManager resource load is started early in Coroutine_LoadGameData. Step 31 of
    /// InitializeNextScript stays pending until it isDone.
    /// </summary>
    private ResourceRequest _audioRequest;
    
    /// <summary>
    /// These objects are deactivated when the coroutine starts and activated again after the last
    /// load step. Null entries are skipped both times.
    /// </summary>
    public GameObject[] _enableAfterLoading;
    
    /// <summary>
    /// Step 12 runs again every frame while the save load is pending. This flag makes it start the
    /// load only once, and the two flags below are set by the asynchronous callbacks.
    /// </summary>
    private bool _didStartGameDataLoad;
    
    private bool _didFinishGameDataLoad;
    
    /// <summary>
    /// Once set, step 12 keeps returning MoreDataToLoad. The load sequence therefore stays at step
    /// 12 while the fatal popup is shown.
    /// </summary>
    private bool _didFailGameDataLoad;
    
    public GGCloudSaveManager CloudSaveManager;
    
    public GGNotifications Notifications;
    
    public DailyQuestManager DailyQuestManager;
    
    public UILabel stepLabel;
    
    public UILabel userIdLabel;
    
    public UILabel appVersionLabel;
    
    public UILabel assetBundleLabel;
    
    /// <summary>
    /// Handshake between FlushAndLoadScene and Update. While this is true, Update returns early
    /// until _didReceiveFlushToLoadLevel is set by the flush or bundle callback.
    /// </summary>
    private bool _isWaitingForFlushToLoadScene;
    
    private bool _didReceiveFlushToLoadLevel;
    
    /// <summary>
    /// Target scene and loading text saved by FlushAndLoadScene. Update passes them to
    /// LoadUnityScene once the flush completes.
    /// </summary>
    private SceneID _loadSceneIdAfterFlush;
    
    private string _waitingForFlushLoadingText = string.Empty;
    
    /// <summary>
    /// Guard around the LoadScene call in LoadUnityScene. A call made while it is set logs an error
    /// and returns.
    /// </summary>
    private bool _isLoadingLevel;
    
    /// <summary>
    /// The first scene load after the loader sends the analytics "finish" load event once.
    /// </summary>
    private bool didFirstSceneLoad;
    
    /// <summary>
    /// Delay for retrying the remote settings fetch. It is doubled and clamped to 1–64 before each
    /// retry, so successive waits are 2, 4, 8, 16, 32, 64, 64… seconds.
    /// </summary>
    private static float _updateRemoteWaitSecondsAfterError = 1f;
    
    /// <summary>
    /// True in any home area or away level. Like the properties below, it reports false when
    /// CurrentLevel is null.
    /// </summary>
    public static bool InLevelOrHome
    {
        get
        {
            return InAHomeArea || InAwayLevel;
        }
    }
    
    public static bool InAwayLevel
    {
        get
        {
            return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsALevel;
        }
    }
    
    /// <summary>
    /// Matches the ID "Level_Home" exactly, whereas InAHomeArea uses the level data flag. A
    /// different home area therefore gives InAHomeArea true and this false.
    /// </summary>
    public static bool InHomeCampArea
    {
        get
        {
            return Instance.CurrentLevel != null && Instance.CurrentLevel.ID == "Level_Home";
        }
    }
    
    public static bool InAHomeArea
    {
        get
        {
            return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsAHomeArea;
        }
    }
    
    public static bool InAnEventArea
    {
        get
        {
            return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsEventLevel;
        }
    }
    
    public static bool InAnEventArea_Type1_ResourceCollection
    {
        get
        {
            return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsEventLevel_Type1_ResourceCollection;
        }
    }
    
    public static bool InAnEventArea_Type2_ScorePuzzle
    {
        get
        {
            return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsEventLevel_Type2_ScorePuzzle;
        }
    }
    
    public static bool InAChallengeArea
    {
        get
        {
            return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsChallenge;
        }
    }
    
    /// <summary>
    /// Depends only on GameState, so it is false while the world map is still loading.
    /// </summary>
    public static bool InWorld
    {
        get
        {
            return GameState == GameStateID.WorldMap;
        }
    }
    
    /// <summary>
    /// True only for an away level whose rewards have not yet been written to file. It is false in
    /// camps.
    /// </summary>
    public static bool ShouldSaveInLevel
    {
        get
        {
            return InAwayLevel && !Instance.CurrentLevel.RewardsSavedToFile;
        }
    }
    
    /// <summary>
    /// Null-safe on Instance, so it can be called before Awake and simply returns false.
    /// </summary>
    public static bool IsLoaded
    {
        get
        {
            return (Instance != null && Instance.m_gameDataLoaded);
        }
    }
    
    /// <summary>
    /// Purchases need both child mode and no-purchase mode to be off.
    /// </summary>
    public static bool CanMakePurchase()
    {
        return !MergeDragonsAppConfig.CHILD_MODE_ON && !NoPurchaseModeOn;
    }
    
    /// <summary>
    /// The getter returns true inside a score-puzzle event whatever the preference says. The setter
    /// writes only the stored preference.
    /// </summary>
    public bool ScrollLockActive
    {
        get
        {
            return this.ScrollLock_SavedState || InAnEventArea_Type2_ScorePuzzle;
        }
        set
        {
            this.ScrollLock_SavedState = value;
        }
    }
    
    /// <summary>
    /// Passed to CloudSaveManager.Initialize as its ready callback. If cloud becomes ready before
    /// the game data loads, the pending cloud save is deferred to the end of
    /// Coroutine_LoadGameData, which runs the same check. If cloud becomes ready later, this
    /// callback performs it.
    /// </summary>
    private void OnCloudSaveManagerReady()
    {
        if ((this.m_currentScene == SceneID.Scene_WorldMap))
        {
            HUD_Button_CloudSettings.Instance.RefreshVisualState();
        }
        // Each time this callback runs, a remote settings fetch is started, whether or not the
        // manager reports ready.
        updateRemoteApplicationSettings();
        if (this.CloudSaveManager.isReady)
        {
            LorraVex.GetTimerService().UpdateRemoteTime();
            if ((this.m_gameDataLoaded && (this.CloudSaveManager.isSyncing == false)))
            {
                GGSaveLoad.CloudSavePending(null);
            }
        }
        // This covers a cloud save manager that becomes ready after the data load. Step 35 of the
        // load covers the case before it.
        if ((((this.m_gameDataLoaded && (GGEventManager.GetCurrentEvent() == null)) 
                    && GGEventManager.ShouldTryLoadEvent()) 
                    == true))
        {
            GGEventManager.LoadEvent();
        }
    }
    
    /// <summary>
    /// Order matters: Instance first, so callbacks can reach it; then the sync manager is enabled;
    /// then service initialisation continues in postLorraVexInitAwake.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        GGSyncManager.SetEnabled(true);
        this.initializeGramServices();
    }
    
    /// <summary>
    /// Disabling the component stops Update and LateUpdate, so no further load steps or scene
    /// changes run after the popup appears.
    /// </summary>
    private void ShowFatalFailurePopup()
    {
        this.enabled = false;
        this.fatalFailurePopup.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Subscribed to GGSyncManager's error event in postLorraVexInitAwake. It halts this component,
    /// moves to the Error state, drops the current level and loads the error scene by name before
    /// showing the popup.
    /// </summary>
    private void OnSyncError(string errorCode, string errorMessage)
    {
        this.enabled = false;
        GameState = GameStateID.Error;
        this.CurrentLevel = null;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Scene__Error");
        this.fatalFailurePopup.gameObject.SetActive(true);
    }
    
    public void Event_ContactUsTapped()
    {
        GGHelpshiftUtils.ShowHelpshift();
    }
    
    /// <summary>
    /// Callback given to LorraVex.Init. It returns false only when creating the sync manager throws
    /// while a database file already exists. Every other path continues the boot and finally sets
    /// waitForCoreBootCompleted.
    /// </summary>
    private bool postLorraVexInitAwake()
    {
        try
        {
            GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), this);
            GGSyncManager.Instance.OnSyncErrorEvent += OnSyncError;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            // With a database on disk, boot stops behind the fatal popup. Without one, boot
            // continues with GGSyncManager disabled, which makes step 12 of the load skip loading
            // and migration entirely.
            if (GGSaveLoad.HasDbFile())
            {
                ShowFatalFailurePopup();
                return false;
            }
            GGSyncManager.SetEnabled(false);
        }
        // Runs before the local save manager is built, because that manager is created with
        // GGSaveDirectory.current.
        GGSaveDirectory.FixPersistedSaveDirectoryFullPaths();
        this.Notifications = new GGNotifications();
        // Pending notifications are cleared before OnLaunch. OnApplicationPause clears them again
        // on resume and schedules new ones on pause.
        this.Notifications.ClearAllNotifications();
        this.Notifications.OnLaunch();
        GGSaveLoad.localManager = new GGLocalSaveManager(GGSaveDirectory.current);
        GGSaveLoad.cloudManager = new GGCloudSaveManager();
        // The field and GGSaveLoad.cloudManager refer to the same manager, so code using either
        // sees the same ready and syncing state.
        this.CloudSaveManager = GGSaveLoad.cloudManager;
        this.CloudSaveManager.Initialize(new System.Action(OnCloudSaveManagerReady));
        // This must stay last. Update begins the data load as soon as it sees this flag.
        this.waitForCoreBootCompleted = true;
        return true;
    }
    
    /// <summary>
    /// Retry path for a failed settings fetch. With the delay at 1, the first retry waits 2
    /// seconds. Invoke finds its target by method name, so the string must match
    /// CallUpdateRemoteApplicationSettings exactly.
    /// </summary>
    private static void TryUpdateRemoteApplicationSettings()
    {
        _updateRemoteWaitSecondsAfterError = Mathf.Clamp((_updateRemoteWaitSecondsAfterError * 2), 1f, 64f);
        bool isAuthenticated = LorraVex.GetGameBackendService().IsAuthenticated;
        Instance.Invoke("CallUpdateRemoteApplicationSettings", _updateRemoteWaitSecondsAfterError);
    }

    /// <summary>
    /// Instance method that Invoke can call by name. It forwards to the static fetch.
    /// </summary>
    private void CallUpdateRemoteApplicationSettings()
    {
        updateRemoteApplicationSettings();
    }

    /// <summary>
    /// Requests the application settings for GGApp.AppID. Success goes to
    /// onUpdateRemoteApplicationSettingsSuccess, and any error enters the backoff retry, so the
    /// fetch repeats until it succeeds.
    /// </summary>
    private static void updateRemoteApplicationSettings()
    {
        IGameBackendService gameBackendService = LorraVex.GetGameBackendService();
        CommonGBSModule commonGbsModule = gameBackendService.GetModule<CommonGBSModule>();
        commonGbsModule.GetApplicationSettings(GGApp.AppID, onUpdateRemoteApplicationSettingsSuccess, error => TryUpdateRemoteApplicationSettings());
    }

    /// <summary>
    /// Copies each known key from DataMap into the key-value DB when present. Only iTween.OPTIMIZED
    /// and MDConsts.crmUseServerAttributes are applied here directly. Version fields are stored
    /// even when DataMap is null, and the CRM toggle is pushed even for null settings, using the
    /// flag's current value.
    /// </summary>
    private static void onUpdateRemoteApplicationSettingsSuccess(RemoteAppSettings settings)
    {
        if (settings != null && settings.DataMap != null)
        {
            ParseConfigBool(settings, "enableBabyDragonPackTwo");
            ParseConfigBool(settings, "baby_dragon_pack_three_enabled");
            ParseConfigInt(settings, "autoSaveInterval");
            ParseConfigBool(settings, "asset_bundle_enabled");
            ParseConfigBool(settings, "minute_tracking_enabled");
            ParseConfigBool(settings, "ploss_detection_enabled");
            ParseConfigBool(settings, MDConsts.UPDATE_OPTIMISATION_ENABLED);
            // Applied right after its key is parsed, since iTween reads a static flag rather than
            // the DB.
            iTween.OPTIMIZED = MergeDragonsAppConfig.UPDATE_OPTIMISATION_ENABLED;
            ParseConfigInt(settings, "progressionDupeDurationHome");
            ParseConfigInt(settings, "progressionDupeDurationEvent");
            ParseConfigBool(settings, "use_eos_for_events");
            ParseConfigBool(settings, MDConsts.LOOT_BOX_INFO_ENABLED_FIELD);
            ParseConfigInt(settings, MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD);
            ParseConfigBool(settings, MDConsts.FRIENDS_ENABLED_FIELD);
            ParseConfigString(settings, "friends_invite_url");
            ParseConfigBool(settings, MDConsts.UPLOAD_CAMP_TO_NAKAMA);
            ParseConfigBool(settings, MDConsts.REPORTING_ENABLED);
            ParseConfigInt(settings, "rv_chalice_cooldown");
            ParseConfigInt(settings, "rv_chalice_reward");
            ParseConfigInt(settings, "rv_chalice_daily_limit");
            ParseConfigInt(settings, "rv_dragon_sleep_cooldown");
            ParseConfigInt(settings, "rv_dragon_sleep_limit");
            ParseConfigInt(settings, "hypePopupMaxShowCount");
            bool? serverAttributesEnabled = ParseConfigBool(settings, MDConsts.CRM_SERVER_ATTRIBUTES_ENABLED);
            // A missing or unparseable value yields null, which turns into false here.
            MDConsts.crmUseServerAttributes = (serverAttributesEnabled != null && serverAttributesEnabled.GetValueOrDefault());
        }
        if (settings != null)
        {
            // These two stored values feed LiveAppVersionIsGreaterThanCurrentVersion, which
            // OnLevelWasLoaded checks on every scene load.
            LorraVex.GetDB().SetString("liveAppVersion", settings.CurrentVersion);
            LorraVex.GetDB().SetBool(GGKeyValueStore.sDidShowOlderAppMessage, settings.ForceUpdate);
        }
        LorraVex.GetCRMService().SetUserAttributesEnabled(MDConsts.crmUseServerAttributes);
        Debug.Log("Autosave interval is set to: " + MergeDragonsAppConfig.AUTO_SAVE_INTERVAL);
    }

    /// <summary>
    /// A missing key leaves the DB untouched. A present value is stored as-is, including an empty
    /// string.
    /// </summary>
    private static void ParseConfigString(RemoteAppSettings settings, string key)
    {
        if (!settings.DataMap.ContainsKey(key))
        {
            return;
        }
        string value = settings.DataMap[key];
        LorraVex.GetDB().SetString(key, value);
    }

    /// <summary>
    /// bool.TryParse accepts only "true" or "false", ignoring case. A value such as "1" returns
    /// null and writes nothing. The parsed value is both stored and returned, so callers can act on
    /// it at once.
    /// </summary>
    private static bool? ParseConfigBool(RemoteAppSettings settings, string key)
    {
        if (!settings.DataMap.ContainsKey(key))
        {
            return null;
        }
        bool outBool;
        if (bool.TryParse(settings.DataMap[key], out outBool))
        {
            LorraVex.GetDB().SetBool(key, outBool);
            return outBool;
        }
        return null;
    }

    /// <summary>
    /// A missing key leaves the DB untouched. A present but unparseable value, for example "abc" or
    /// "1.5", stores 0, because int.TryParse sets its out value to 0 on failure.
    /// </summary>
    private static void ParseConfigInt(RemoteAppSettings settings, string key)
    {
        if (!settings.DataMap.ContainsKey(key))
        {
            return;
        }
        int outInt;
        int.TryParse(settings.DataMap[key], out outInt);
        LorraVex.GetDB().SetInt(key, outInt);
    }
    
    /// <summary>
    /// With the Conditional attribute, calls are removed entirely in builds without the ADHOC
    /// symbol, including evaluation of their arguments.
    /// </summary>
    [System.Diagnostics.Conditional("ADHOC")]
    private static void Log(string msg)
    {
        Debug.Log(string.Format("[Game] {0}", msg));
    }

    /// <summary>
    /// Logs the backend exception, then schedules a retry through the same backoff as the fetch's
    /// error lambda.
    /// </summary>
    private static void onUpdateRemoteApplicationSettingsError(GameBackendServiceException exception)
    {
        Debug.LogError("--------------------->>> Game.UpdateCurrentVersion.Error " + exception);
        TryUpdateRemoteApplicationSettings();
    }
    
    /// <summary>
    /// Needs both the stored force-update flag and a newer stored live version. The live version
    /// defaults to the running version, so with nothing stored the comparison returns 0 and the
    /// result is false.
    /// </summary>
    private bool LiveAppVersionIsGreaterThanCurrentVersion()
    {
        return (LorraVex.GetDB().GetBool(GGKeyValueStore.sDidShowOlderAppMessage, false) && 
            (GGUtils.CompareAppVersions(LorraVex.GetDB().GetString("liveAppVersion", 
                    GGApp.AppVersion), GGApp.AppVersion) > 0));
    }
    
    /// <summary>
    /// Button action of the new-version popup shown in OnLevelWasLoaded.
    /// </summary>
    private void OnUpdatePressed()
    {
        GGUtils.OpenMergeDragonsStorePage();
    }
    
    /// <summary>
    /// Boot continues asynchronously in postLorraVexInitAwake, which LorraVex.Init receives as its
    /// configuration callback.
    /// </summary>
    private void initializeGramServices()
    {
        Debug.Log("[BRATAREN] Built with define symbol: NO_GPGS");
        LorraVex.Init(new ConfigurationFunction(this.postLorraVexInitAwake));
    }
    
    /// <summary>
    /// Wraps GGSyncManager.LoadGameState. On success it refreshes the loot button's reward count
    /// from the bring-home data before passing the result on. The callback receives the result in
    /// both cases.
    /// </summary>
    public static void LoadGameState(System.Action<bool> callback)
    {
        GGSyncManager.Instance.LoadGameState(delegate (bool result)
        {
            if (result)
            {
                Debug.LogWarning("[Game] Initialized game state from local database.");
                if ((GGSaveLoad.LoadBringHomeData() != null) && (GGSaveLoad.LoadBringHomeData().m_drawnObjectsData != null))
                {
                    Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = GGSaveLoad.LoadBringHomeData().m_drawnObjectsData.Count;
                }
            }
            callback(result);
        });
    }
    
    /// <summary>
    /// Re-runs the save-dependent load steps for a newly applied cloud save, in the same order as
    /// steps 25–34 of InitializeNextScript. It then returns to the world map with saving off, so
    /// the scene being left is not written over the data just loaded.
    /// </summary>
    public void ReloadFromSave()
    {
        Fabric.Crashlytics.Crashlytics.Log("Reload game with new cloud save - Start");
        // The sleeper and relaxer maps and tip progress are cleared first, so nothing from the
        // previous save survives the reload.
        Monster.LoadingSleeperToHomeGuidMap.Clear();
        Monster.LoadingRelaxerToHomeGuidMap.Clear();
        TomeTip.ResetAllProgress();
        SaveData_PlayerData tempPlayerData = GGSaveLoad.LoadPlayerData();
        if ((tempPlayerData != null))
        {
            // Keeps the in-memory current event's data if the loaded save has no entry with the
            // same m_eventId. For example, loaded events A and B with current C gives A, B, C. If
            // C is already present, the loaded copy is kept.
            SaveData_Event currentEventData = GGEventManager.GetEventSaveDataForCurrentEvent();
            if (((currentEventData != null) 
                        && (Enumerable.ToArray(from e in tempPlayerData.eventsData
                            where (e.m_eventId == currentEventData.m_eventId)
                            select e).Length == 0)))
            {
                tempPlayerData.eventsData.Add(currentEventData);
            }
            tempPlayerData.InitGameWithLoadedPlayerData();
        }
        else
        {
            Currencies.SetNewGameData();
        }
        SaveData_Settings tempSettings = GGSaveLoad.LoadSettings();
        if ((tempSettings != null))
        {
            tempSettings.InitSettingsFromSaveData();
        }
        OwnedMonsterManager.Init(GGSaveLoad.LoadMonsters());
        SaveData_Tutorial tempTutorial = GGSaveLoad.LoadTutorial();
        if ((tempTutorial != null))
        {
            TomeTip.InitFromSaveData(tempTutorial);
        }
        SaveData_ObjectDefState tempObjectDefState = GGSaveLoad.LoadObjectStates();
        if ((tempObjectDefState != null))
        {
            tempObjectDefState.InitObjectDefStateFromSaveData();
        }
        InnerMetrics.Init(GGSaveLoad.LoadMetrics());
        GGSaveLoad.LoadEggBank();
        GGSaveLoad.LoadPurchaseHistory();
        // The smart timed-shop list is reset to empty for the new save.
        Component_NGUI_TimedShopMenu.smartTimedShopIds = new System.Collections.Generic.List<TimedShopMenu_ItemDefinition>();
        // Rebuilt from the loaded quest data when present; otherwise a fresh manager is built from
        // the "_Data_DailyQuests" table.
        if (((tempPlayerData != null) && (tempPlayerData.m_dailyQuestData != null)))
        {
            this.DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"), tempPlayerData.m_dailyQuestData);
        }
        else
        {
            this.DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"));
        }
        LevelDataManager.ReloadFromSave();
        GoalManager.LoadGoals();
        WorldMapManager.Init();
        Fabric.Crashlytics.Crashlytics.Log("Reload game with new cloud save - End");
        // The world map UI is refreshed only if its handler exists in the current scene.
        if (WorldMap_UIEventHandler.Exists)
        {
            WorldMap_UIEventHandler.Instance.UpdateUI();
        }
        this.Request_LoadWorldMap(false);
    }
    
    /// <summary>
    /// Rating failures are routed to Event_UniRateFailDetected for tracking.
    /// </summary>
    private void Start()
    {
        UniRate.Instance.OnUniRateFaild += this.Event_UniRateFailDetected;
    }
    
    /// <summary>
    /// Runs in three phases each frame: finish a pending flush-and-load, start the data load once,
    /// and, after the data has loaded, advance whatever load or level is active.
    /// </summary>
    private void Update()
    {
        // While a flush is pending, the whole Update returns early, so level updates and the back
        // button pause until the callback sets the flag.
        if (this._isWaitingForFlushToLoadScene)
        {
            if (!this._didReceiveFlushToLoadLevel)
            {
                return;
            }
            else
            {
                this._isWaitingForFlushToLoadScene = false;
                // The Unity scene load happens here on the main loop, one Update after the flush
                // or bundle callback, not inside that callback.
                this.LoadUnityScene(this._loadSceneIdAfterFlush, this._waitingForFlushLoadingText);
            }
        }
        if (this.waitForCoreBootCompleted)
        {
            // The coroutine starts on the first Update after boot completes. The flag stops it
            // from starting again on later frames.
            if (!this.m_gameDataStartedLoading)
            {
                this.m_gameDataStartedLoading = true;
                this.StartCoroutine(this.Coroutine_LoadGameData());
            }
            if (!this.m_gameDataLoaded)
            {
                return;
            }
            else
            {
                if ((GameState == GameStateID.LoadingLevel))
                {
                    this.Update_FinishLevelLoad();
                }
                else if ((GameState == GameStateID.LoadingWorldMap))
                {
                    this.Update_FinishLoadingWorldMap();
                }
                else if ((GameState == GameStateID.LoadingFriendCamp))
                {
                    this.Update_FinishLoadingFriendCamp();
                }
                else if ((GameState == GameStateID.InLevel))
                {
                    // GameState InLevel with no CurrentLevel is recovered by returning to the
                    // world map without saving.
                    if ((this.CurrentLevel != null))
                    {
                        this.CurrentLevel.Update();
                    }
                    else
                    {
                        Debug.LogError("Something has gone horribly wrong: GameState == InLevel but CurrentLevel == null!");
                        this.Request_LoadWorldMap(false);
                    }
                }
                // The back button is handled only after the data load, and after this frame's
                // state dispatch.
                this.Update_AndroidBackButtonPress();
            }
        }
    }
    
    /// <summary>
    /// Acts only in level, world-map and friend-camp states, and ignores the press while any popup
    /// is showing. A friend camp returns to "Level_Home", a Playing level goes to the world map
    /// with saving, and the world map asks to quit. In a level that is not Playing, the press does
    /// nothing.
    /// </summary>
    private void Update_AndroidBackButtonPress()
    {
        if((GameState == GameStateID.InLevel || 
            GameState == GameStateID.WorldMap || 
            GameState == GameStateID.InFriendCamp))
        {
            if(AndroidBackButtonOrESCPressed())
            {
                if(ModalDialogCounter.AreAnyPopupsShowing())
                {
                    return;
                }
                // The simulated press is cleared once it is acted on, so it is handled a single
                // time.
                ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false;
                if (GameState == GameStateID.InFriendCamp)
                {
                    this.LoadLevel("Level_Home");
                    return;
                }
                else if (GameState == GameStateID.InLevel && this.CurrentLevel?.State == LevelStateID.Playing)
                {
                    this.Request_LoadWorldMap();
                    return;
                }
                else if (GameState == GameStateID.WorldMap)
                {
                    this.Quit();
                    return;
                }
            }
        }
    }
    
    /// <summary>
    /// The order is fixed: asset map, core bundles, localisation, A/B tests, then the numbered
    /// script steps. Later steps load data that depends on the bundles being ready.
    /// </summary>
    private IEnumerator Coroutine_LoadGameData()
    {
        Fabric.Crashlytics.Crashlytics.Log("Load game data - Start");
        foreach (GameObject go in _enableAfterLoading)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }
        yield return this.WaitForAssetMapToLoad();
        yield return this.WaitForAssetBundlesToLoad();
        LanguageManager.Initialize();
        // The audio resource loads in the background while the script steps run. Step 31 waits for
        // it.
        this._audioRequest = Resources.LoadAsync("AudioManager");
        LoadScript.IncLoadProgress(LoadScriptID.ABTest, 1f);
        // Waits for A/B test data only if a load is in progress; otherwise it continues at once.
        if (LorraVex.GetABTestService().IsABTestLoading())
        {
            while (!LorraVex.GetABTestService().IsABTestLoaded())
            {
                yield return null;
            }
        }
        // Each call either advances scriptNumber or leaves it for a retry. Calls that do not
        // request a frame run back-to-back, so steps 8, 9, 10 and 11 run in one frame, and step 11
        // then yields.
        bool done = false;
        int scriptNumber = 1;
        do
        {
            // Reset before every call, so only the current step decides whether to yield.
            bool waitOneFrame = false;
            done = this.InitializeNextScript(ref scriptNumber, ref waitOneFrame);
            if (waitOneFrame)
            {
                yield return null;
            }
        }
        while(!done);
        foreach (GameObject go2 in _enableAfterLoading)
        {
            if (go2 != null)
            {
                go2.SetActive(true);
            }
        }
        LoadScript.CleanUpAfterLoad();
        MatchObjectDefinition.CleanUpAfterLoad();
        TomeTip.CleanUpAfterLoad();
        // Setting this flag unblocks the state dispatch in Update and makes IsLoaded true.
        this.m_gameDataLoaded = true;
        // Retries an event load that finished with an error during step 35.
        if (GGEventManager.GetCurrentEvent() == null && GGEventManager.IsEventLoadedWithError())
        {
            GGEventManager.LoadEvent();
        }
        // Performs the pending cloud save if the cloud manager became ready before the data
        // finished loading.
        if ((this.CloudSaveManager.isReady && (!this.CloudSaveManager.isSyncing)))
        {
            GGSaveLoad.CloudSavePending(null);
        }
        // After the first completed load these flags are true in the DB, so both blocks are
        // skipped on later launches.
        if (!LorraVex.GetDB().GetBool("no_purchase_mode_state_sent", false))
        {
            LorraVex.GetDB().SetBool("no_purchase_mode_state_sent", true, true);
        }
        if (!LorraVex.GetDB().GetBool("device_info_event_sent", false))
        {
            LorraVex.GetDB().SetBool("device_info_event_sent", true, true);
        }
        Fabric.Crashlytics.Crashlytics.Log("Load game data - End");
        // Uploads camp and dragons only when GGNakamaCloudSave reports changes.
        this.OnGameLoad();
        yield return null;
    }
    private void OnGameLoad()
    {
        if (GGNakamaCloudSave.IsDirty())
        {
            GGNakamaCloudSave.UploadCampAndDragons();
        }
    }
    /// <summary>
    /// Records whether bundle downloads are enabled as a Crashlytics key, starts the asset map
    /// load, and polls the asset bundle service once per frame until it reports ready.
    /// </summary>
    private IEnumerator WaitForAssetMapToLoad()
    {
        Fabric.Crashlytics.Crashlytics.SetKeyValue("ab_download", AssetBundleUtility.IsAssetBundleDownloadEnabled().ToString());
        AssetMap.Load();
        if (!LorraVex.GetAssetBundleService().IsReady())
        {
            while (!LorraVex.GetAssetBundleService().IsReady())
            {
                yield return null;
            }
        }
        LoadScript.IncLoadProgress(LoadScriptID.AssetMap, 1f);
    }
    /// <summary>
    /// Retries the core bundle load without limit. Each round allows 3 failed attempts, with 1
    /// second between attempts. Round 0 disables downloads and reloads the map, round 1 clears the
    /// cache and reloads, and round 2 waits 5 seconds, re-enables downloads and starts over at
    /// round 0.
    /// </summary>
    private IEnumerator WaitForAssetBundlesToLoad()
    {
        bool didLoad = false;
        bool success = false;
        int numTries = 3;
        int numRound = 0;
        do
        {
            // The bundle list is read again on every attempt.
            List<string> bundleNames = PrefabDB.CoreAssetBundleNames;
            didLoad = false;
            AssetBundleProgressEvent progressCallback = delegate (AssetBundleProgressEventData progressEvent)
            {
                LoadScript.IncLoadProgress(LoadScriptID.AssetBundles, progressEvent.progress);
            };
            // The completion callback always sets didLoad, which ends the wait. A non-empty error
            // is reported and leaves success false, so the attempt counts as a failure.
            LorraVex.GetAssetBundleService().LoadAssetBundlesAsync(bundleNames, progressCallback, delegate (Dictionary<string, AssetBundle> loadedBundles, string error)
            {
                didLoad = true;
                if (!string.IsNullOrEmpty(error))
                {
                    Globals.RecordException("CoreBundleFail", "Failed to load core asset bundles, reason=" + error, null);
                    return;
                }
                success = true;
            });
            while (!didLoad)
            {
                yield return null;
            }
            if (!success)
            {
                // With steady failures, the third failed attempt of a round triggers that round's
                // recovery. A full cycle through rounds 0, 1 and 2 therefore takes 9 failed
                // attempts.
                numTries--;
                if (numTries <= 0)
                {
                    if (numRound == 0)
                    {
                        string text = "Failed too many times while trying to load core asset bundles. Disabling downloads and starting over.";
                        Globals.RecordException("AssetBundleCoreFail", text, null);
                        AssetBundleUtility.LogError(text);
                        AssetBundleUtility.ForceDisableDownloads(true);
                        AssetMap.Reload();
                        yield return this.WaitForAssetMapToLoad();
                        numTries = 3;
                        numRound = 1;
                    }
                    else if (numRound == 1)
                    {
                        string text2 = "Failed too many times while trying to load core asset bundles after disabling downloads. Clear cache and try again.";
                        Globals.RecordException("AssetBundleCoreFail", text2, null);
                        AssetBundleUtility.LogError(text2);
                        yield return new WaitForSeconds(1f);
                        AssetBundleUtility.ClearCache();
                        yield return new WaitForSeconds(1f);
                        AssetMap.Reload();
                        yield return this.WaitForAssetMapToLoad();
                        numTries = 3;
                        numRound = 2;
                    }
                    else
                    {
                        string text3 = "Completely failed to load core asset bundles.";
                        Globals.RecordException("AssetBundleCoreFail", text3, null);
                        AssetBundleUtility.LogError(text3);
                        yield return new WaitForSeconds(5f);
                        AssetBundleUtility.ForceDisableDownloads(false);
                        numTries = 3;
                        numRound = 0;
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }
        while (!success);
        // Clears any loading text a previous override left on the loader screen.
        GameLoader.Instance.SetLoadingTextOverride(null);
        LoadScript.IncLoadProgress(LoadScriptID.AssetBundles, 1f);
    }
    /// <summary>
    /// Runs one load step per call and returns true only once scriptCount passes 38. The state
    /// defaults to AllDataLoaded, which advances the count. Steps 2, 7, 12 and 31 can set
    /// MoreDataToLoad, which keeps the count, forces a yield, and reruns the same step next frame.
    /// </summary>
    private bool InitializeNextScript(ref int scriptCount, ref bool waitOneFrame)
    {
        if (!waitOneFrame)
        {
            Crashlytics.Log(string.Format("Init next script - {0}", scriptCount));
        }
        DataLoadStateID state = DataLoadStateID.AllDataLoaded;
        if (scriptCount == 1)
        {
            Globals.Init();
            LoadScript.IncLoadProgress(LoadScriptID.Globals, 1f);
            waitOneFrame = true;
        }
        else if (scriptCount == 2)
        {
            float progress;
            // The tip loader reports its own state and fractional progress, so this step can
            // repeat over several frames.
            TomeTip.LoadTips(out state, out progress);
            LoadScript.IncLoadProgress(LoadScriptID.TomeTips, progress);
            waitOneFrame = true;
        }
        else if (scriptCount == 3)
        {
            // Requests the "Land" tileset so it is loaded before any level needs it; the return
            // value is not kept.
            TilesetManager.Instance.GetTileset("Land");
            LoadScript.IncLoadProgress(LoadScriptID.PrimeTilesets, 1f);
            waitOneFrame = true;
        }
        else if (scriptCount == 4)
        {
            Currencies.Init();
            LoadScript.IncLoadProgress(LoadScriptID.Currencies, 1f);
            waitOneFrame = true;
        }
        else if (scriptCount == 5)
        {
            LootTable.LoadLootTables();
            LootListDefinition.LoadPredefinedBundles();
            LoadScript.IncLoadProgress(LoadScriptID.LootTables, 1f);
            waitOneFrame = true;
        }
        else if (scriptCount == 6)
        {
            MatchRecipe.LoadRecipes();
            LoadScript.IncLoadProgress(LoadScriptID.MatchRecipes, 1f);
            waitOneFrame = true;
        }
        else if (scriptCount == 7)
        {
            float progress2;
            // Like step 2, the definition loader may report MoreDataToLoad and repeat with partial
            // progress.
            MatchObjectDefinition.LoadMatchObjectDefs(out state, out progress2);
            LoadScript.IncLoadProgress(LoadScriptID.MatchObjectDefinitions, progress2);
            waitOneFrame = true;
        }
        else if (scriptCount == 8)
        {
            ProjectileDefinition.LoadProjectileDefinitions();
            LoadScript.IncLoadProgress(LoadScriptID.ProjectileDefinitions, 1f);
        }
        else if (scriptCount == 9)
        {
            MonsterDefinition.LoadMonsterDefs();
            LoadScript.IncLoadProgress(LoadScriptID.MonsterDefinitions, 1f);
        }
        else if (scriptCount == 10)
        {
            EnemyDefinition.LoadEnemyDefs();
            LoadScript.IncLoadProgress(LoadScriptID.EnemyDefinitions, 1f);
        }
        else if (scriptCount == 11)
        {
            EnemyScenarioDefinition.LoadEnemyScenarioDefs();
            LoadScript.IncLoadProgress(LoadScriptID.EnemyScenarioDefinitions, 1f);
            waitOneFrame = true;
        }
        else if (scriptCount == 12)
        {
            // The save load starts once and finishes in callbacks. This branch runs every frame
            // until _didFinishGameDataLoad is set.
            if (!this._didStartGameDataLoad)
            {
                this._didStartGameDataLoad = true;
                if (GGSyncManager.IsEnabled)
                {
                    try
                    {
                        // Already migrated saves load straight from the sync manager. Otherwise
                        // the files are migrated first and then loaded. A failed migration
                        // disables GGSyncManager and lets the load continue, while a failed state
                        // load shows the fatal popup.
                        if (GGSaveLoad.IsMigrated())
                        {
                            Crashlytics.Log("Already migrated");
                            try
                            {
                                LoadGameState(delegate (bool loadResult)
                                {
                                    if (loadResult)
                                    {
                                        _didFinishGameDataLoad = true;
                                        return;
                                    }
                                    _didFailGameDataLoad = true;
                                    ShowFatalFailurePopup();
                                });
                            }
                            catch (Exception ex)
                            {
                                Debug.LogException(ex);
                                _didFailGameDataLoad = true;
                                ShowFatalFailurePopup();
                            }
                        }
                        else
                        {
                            try
                            {
                                Crashlytics.Log("Start migration");
                                GGSaveLoad.MigrateAllSaveFilesToSyncManager(delegate (bool migrateResult)
                                {
                                    if (migrateResult)
                                    {
                                        Crashlytics.Log("Migrated successfully");
                                        LoadGameState(delegate (bool loadResult)
                                        {
                                            if (loadResult)
                                            {
                                                _didFinishGameDataLoad = true;
                                                return;
                                            }
                                            _didFailGameDataLoad = true;
                                            ShowFatalFailurePopup();
                                        });
                                        return;
                                    }
                                    Globals.RecordException("MigrationFail", "Failed to migrate game data! Disabling GGSyncManager.", null);
                                    GGSyncManager.SetEnabled(false);
                                    _didFinishGameDataLoad = true;
                                });
                            }
                            catch (Exception ex2)
                            {
                                Globals.RecordException(ex2);
                                GGSyncManager.SetEnabled(false);
                                _didFinishGameDataLoad = true;
                            }
                        }
                    }
                    catch (Exception ex3)
                    {
                        Debug.LogException(ex3);
                        _didFailGameDataLoad = true;
                        ShowFatalFailurePopup();
                    }
                }
                else
                {
                    Crashlytics.Log("Won't try migrating. System is disabled");
                    Debug.LogError("GGSyncManager is not enabled! Is this intentional?");
                    _didFinishGameDataLoad = true;
                }
            }
            // Pending while the callbacks have not finished. After a failure it stays pending, so
            // steps 13 onward never run.
            if (!this._didFinishGameDataLoad || this._didFailGameDataLoad)
            {
                state = DataLoadStateID.MoreDataToLoad;
            }
        }
        else if (scriptCount == 13)
        {
            // Level data is loaded only after the save state from step 12 is available.
            LevelDataManager.LoadLevelData();
            LoadScript.IncLoadProgress(LoadScriptID.LevelData, 1f);
            waitOneFrame = true;
        }
        else if (scriptCount == 14)
        {
            BuildMenu_ItemDefinition.Init_LoadDefinitions();
            LoadScript.IncLoadProgress(LoadScriptID.BuildMenu_ItemDefinitions, 1f);
        }
        else if (scriptCount == 15)
        {
            ShopMenu_ItemDefinition.Init_LoadDefinitions();
            LoadScript.IncLoadProgress(LoadScriptID.ShopMenu_ItemDefinitions, 1f);
        }
        else if (scriptCount == 16)
        {
            // Goals are initialised and then loaded from the save in the same step.
            GoalManager.Init();
            GoalManager.LoadGoals();
            LoadScript.IncLoadProgress(LoadScriptID.Goals, 1f);
        }
        else if (scriptCount == 17)
        {
            Shouts.LoadShouts();
            LoadScript.IncLoadProgress(LoadScriptID.Shouts, 1f);
        }
        else if (scriptCount == 18)
        {
            EggNestChestMap.Load();
            LoadScript.IncLoadProgress(LoadScriptID.EggNestChestMap, 1f);
        }
        else if (scriptCount == 19)
        {
            DailyChestDefinition.LoadDailyChestDefinitions();
            LoadScript.IncLoadProgress(LoadScriptID.RetentionChests, 1f);
            waitOneFrame = true;
        }
        else if (scriptCount == 20)
        {
            // Runs after recipes, definitions and the save load, as MatchRecipe's own cleanup
            // step.
            MatchRecipe.CleanUp();
            LoadScript.IncLoadProgress(LoadScriptID.MatchRecipeCleanup, 1f);
        }
        else if (scriptCount == 21)
        {
            TimedShopMenu_ItemDefinition.Init_LoadDefinitions();
            LoadScript.IncLoadProgress(LoadScriptID.TimedShopMenu_ItemDefinitions, 1f);
        }
        else if (scriptCount == 22)
        {
            SleepingTimeData.LoadData();
            LoadScript.IncLoadProgress(LoadScriptID.SleepingTimeData, 1f);
        }
        else if (scriptCount == 23)
        {
            CinematicsData.LoadData();
            LoadScript.IncLoadProgress(LoadScriptID.CinematicsData, 1f);
        }
        else if (scriptCount == 24)
        {
            GGEggBankItemDropManager.Init();
            LoadScript.IncLoadProgress(LoadScriptID.EggBankItemDropData, 1f);
        }
        else if (scriptCount == 25)
        {
            // Null player data means no save exists, so new-game currencies are set up instead.
            SaveData_PlayerData tempPlayerData = GGSaveLoad.LoadPlayerData();
            if ((tempPlayerData != null))
            {
                tempPlayerData.InitGameWithLoadedPlayerData();
            }
            else
            {
                Currencies.SetNewGameData();
            }
            // Same daily-quest rule as ReloadFromSave: loaded quest data if present, otherwise a
            // fresh manager.
            if (((tempPlayerData != null) && (tempPlayerData.m_dailyQuestData != null)))
            {
                this.DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"), tempPlayerData.m_dailyQuestData);
            }
            else
            {
                this.DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"));
            }
            LoadScript.IncLoadProgress(LoadScriptID.LoadPlayerData, 1f);
        }
        else if (scriptCount == 26)
        {
            SaveData_Settings tempSettings = GGSaveLoad.LoadSettings();
            if ((tempSettings != null))
            {
                tempSettings.InitSettingsFromSaveData();
            }
            IPersistencyService db = LorraVex.GetDB();
            // One-time performance setup controlled by PREF_FLAG_RESET. The frame rate below is
            // applied on every boot.
            if ((!db.GetBool(PREF_FLAG_RESET, false) ))
            {
                db.SetBool(PREF_FLAG_RESET, true, true);
                Modal_Battery.InitPerformanceWithFloat(0f);
            }
            Modal_Battery.SetApplicationFrameRate();
            LoadScript.IncLoadProgress(LoadScriptID.LoadSettings, 1f);
        }
        else if (scriptCount == 27)
        {
            OwnedMonsterManager.Init(GGSaveLoad.LoadMonsters());
            LoadScript.IncLoadProgress(LoadScriptID.LoadAllOwnedMonsters, 1f);
        }
        else if (scriptCount == 28)
        {
            SaveData_Tutorial tempTutorial = GGSaveLoad.LoadTutorial();
            if ((tempTutorial != null))
            {
                TomeTip.InitFromSaveData(tempTutorial);
            }
            LoadScript.IncLoadProgress(LoadScriptID.LoadTutorial, 1f);
        }
        else if (scriptCount == 29)
        {
            SaveData_ObjectDefState tempObjectDefState = GGSaveLoad.LoadObjectStates();
            if ((tempObjectDefState != null))
            {
                tempObjectDefState.InitObjectDefStateFromSaveData();
            }
            LoadScript.IncLoadProgress(LoadScriptID.LoadObjectDefState, 1f);
        }
        else if (scriptCount == 30)
        {
            InnerMetrics.Init(GGSaveLoad.LoadMetrics());
            LoadScript.IncLoadProgress(LoadScriptID.LoadInnerMetrics, 1f);
        }
        else if (scriptCount == 31)
        {
            // Stays on this step until the AudioManager resource finishes loading, then
            // instantiates it and applies the saved sound and music switches.
            if ((!this._audioRequest.isDone))
            {
                state = DataLoadStateID.MoreDataToLoad;
            }
            else
            {
                UnityEngine.Object.Instantiate(this._audioRequest.asset);
                SaveData_Settings tempSettings2 = GGSaveLoad.LoadSettings();
                if ((tempSettings2 != null))
                {
                    AudioManager.Instance.IsSoundOn = tempSettings2.m_soundOn;
                    MusicManager.Instance.IsMusicOn = tempSettings2.m_musicOn;
                }
                LoadScript.IncLoadProgress(LoadScriptID.LoadAudioManager, 1f);
            }
        }
        else if (scriptCount == 32)
        {
            GGSaveLoad.LoadEggBank();
            LoadScript.IncLoadProgress(LoadScriptID.LoadEggBank, 1f);
        }
        else if (scriptCount == 33)
        {
            GGSaveLoad.LoadPurchaseHistory();
            LoadScript.IncLoadProgress(LoadScriptID.LoadPurchaseHistory, 1f);
        }
        else if (scriptCount == 34)
        {
            // The bring-home reward count is restored before the world map manager is initialised.
            SaveData_BringHome tempBringHomeData = GGSaveLoad.LoadBringHomeData();
            if (((tempBringHomeData != null) && (tempBringHomeData.m_drawnObjectsData != null)))
            {
                Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = tempBringHomeData.m_drawnObjectsData.Count;
            }
            WorldMapManager.Init();
            LoadScript.IncLoadProgress(LoadScriptID.LoadWorldMap, 1f);
        }
        else if (scriptCount == 35)
        {
            // The event system is initialised and loaded only when GGEventManager asks for it.
            if (GGEventManager.ShouldTryLoadEvent())
            {
                GGEventManager.Init();
                GGEventManager.LoadEvent();
            }
            LoadScript.IncLoadProgress(LoadScriptID.Events, 1f);
        }
        else if (scriptCount == 36)
        {
            // Breeds are loaded from both data tables in one call, and the result replaces
            // GameData.breeds.
            GameData.breeds = DragonBreedLoader.Load(new string[] {
                "_Data_Breeds",
                "_Data_Breeds_Event"});
            LoadScript.IncLoadProgress(LoadScriptID.LoadBreeds, 1f);
        }
        else if (scriptCount == 37)
        {
            // Writes the essential save data once everything is initialised. This step adds no
            // load progress.
            GGSaveLoad.SaveEssentials();
            waitOneFrame = true;
        }
        else if (scriptCount == 38)
        {
            Billing.Initialize();
            LoadScript.IncLoadProgress(LoadScriptID.Billing, 1f);
            waitOneFrame = true;
        }
        else
        {
            // Any count past the last step ends the sequence.
            return true;
        }
        if ((state == DataLoadStateID.MoreDataToLoad))
        {
            waitOneFrame = true;
        }
        else if ((state == DataLoadStateID.AllDataLoaded))
        {
            scriptCount = scriptCount + 1;
        }
        return false;
    }
    /// <summary>
    /// With the Conditional attribute this exists only in ADHOC builds. It shows text like "12/39
    /// description" on the step label.
    /// </summary>
    [System.Diagnostics.Conditional("ADHOC")]
    private void ShowDebugLoadText(string descriptor, int scriptCount)
    {
        this.stepLabel.text = string.Format("{0}/{1} {2}", scriptCount, 39, descriptor);
    }
    [System.Diagnostics.Conditional("ADHOC")]
    private void ShowAssetBundleDebugLoadText(string text)
    {
        this.assetBundleLabel.text = text;
    }
    
    /// <summary>
    /// Will not load while sync is enabled but disconnected; it goes to the world map instead.
    /// Otherwise it saves the current scene, pauses goal progression, enters LoadingLevel and
    /// starts the flush-and-load. Goal progression resumes in Update_FinishLevelLoad.
    /// </summary>
    public void LoadLevel(string levelID)
    {
        if (((GGSyncManager.IsEnabled == true) && (GGSyncManager.Instance.IsConnected() == false)))
        {
            GuiManager.ErrorMessage("Refusing to load level: GGSyncManager is disconnected!");
            this.Request_LoadWorldMap();
            return;
        }
        this.PreSceneChange();
        GoalManager.DisableGoalProgression();
        GameState = GameStateID.LoadingLevel;
        Debug.LogWarning("Load Level from XML Started: " + levelID);
        this.m_nextLevelID = levelID;
        // Home areas get the camp-entering text; every other level gets the level-entering text.
        string textKey = ((!LevelDataManager.LevelData[levelID].IsAHomeArea) 
                    ? I2.Loc.ScriptLocalization.Script.Load_EnteringLevel : I2.Loc.ScriptLocalization.Script.Load_EnteringCamp);
        FlushAndLoadScene(SceneID.Scene_Level, textKey);
    }
    
    /// <summary>
    /// Closes out the current level before going to the world map. A home area may raise the friend
    /// score and ends with CAMP; an away level ends with LEAVE only while Playing. For example, 10
    /// dead cells with 3 immune gives 10 left, 3 super-dead, and a heal total summed over the other
    /// 7.
    /// </summary>
    public void Request_LoadWorldMap()
    {
        if ((Instance.CurrentLevel != null))
        {
            if ((Instance.CurrentLevel.Data.IsAHomeArea == true))
            {
                if ((LorraVex.GetFriendService().HasCampProfileBeenSet() == true))
                {
                    GGUserModel.Player player = LorraVex.GetFriendService().GetMyUserModel();
                    int levelScore = CurrentLevel.Points;
                    // The friend-service score is only raised, never lowered. Both callbacks are
                    // empty, so the result is ignored.
                    if ((player.Score < levelScore))
                    {
                        LorraVex.GetFriendService().SetUserStats(
                                player.DragonPower, 
                                player.StarCount, 
                                levelScore, 
                                player.DragonsDiscovered, 
                                player.BestLevelId, 
                                delegate ()
                        {
                        }, delegate ()
                        {
                        });
                    }
                }
                LevelUtils.Stats.totalDeadLandLeft = Board.Instance.DeadCells.Count;
                LevelUtils.Stats.totalSuperDeadLandLeft = Board.Instance.DeadCells.FindAll((Cell p) => p.DeathComponent.IsImmune()).Count;
                LevelUtils.Stats.totalHealAmountNeededForDeadTilesAtEnd = Board.Instance.DeadCells.FindAll((Cell p) => !p.DeathComponent.IsImmune()).Sum(p => p.DeathComponent.DeadLevel.HP);
                LevelUtils.EndLevel(Game.Instance.CurrentLevel, EnumLevelEndStatus.CAMP);
                
            }
            else if ((CurrentLevel.State == LevelStateID.Playing))
            {
                LevelUtils.Stats.totalDeadLandLeft = Board.Instance.DeadCells.Count;
                LevelUtils.Stats.totalSuperDeadLandLeft = Board.Instance.DeadCells.FindAll((Cell p) => p.DeathComponent.IsImmune()).Count;
                LevelUtils.Stats.totalHealAmountNeededForDeadTilesAtEnd = Board.Instance.DeadCells.FindAll((Cell p) => !p.DeathComponent.IsImmune()).Sum(p => p.DeathComponent.DeadLevel.HP);
                LevelUtils.EndLevel(Instance.CurrentLevel, EnumLevelEndStatus.LEAVE);
            }
        }
        // Saves the scene being left before the world map loads.
        this.Request_LoadWorldMap(true);
    }
    
    /// <summary>
    /// Passing false skips saving the current scene. It is used after load failures, after a null
    /// level, and after a cloud reload.
    /// </summary>
    public void Request_LoadWorldMap(bool saveState)
    {
        this.PreSceneChange(saveState);
        GameState = GameStateID.LoadingWorldMap;
        this.FlushAndLoadScene(SceneID.Scene_WorldMap, I2.Loc.ScriptLocalization.Script.Load_FlyingToWorldMap);
    }
    
    /// <summary>
    /// Does not use the flush path. It marks SCENE_SWITCH, loads "Scene_Camp" by name, and hands
    /// the camp data to the scene's GGCamp one frame later. GameState stays LoadingFriendCamp until
    /// OnLevelWasLoaded replaces SCENE_SWITCH.
    /// </summary>
    public void LoadFriendCamp(GGUserModel i_user, GGFriendCamp i_campData)
    {
        this.PreSceneChange(true);
        Game.GameState = GameStateID.LoadingFriendCamp;
        this.SetScene(SceneID.SCENE_SWITCH);
        Game.ShowScreenTransition(I2.Loc.ScriptLocalization.Script.Load_EnteringCamp);
        this.SceneExitCleanup();
        this.StartCoroutine(this.LoadScene("Scene_Camp", delegate ()
        {
            UnityEngine.Object.FindObjectOfType<GGCamp>().LoadCamp(i_user, i_campData);
        }));
    }
    
    /// <summary>
    /// SceneManager.LoadScene completes on the next frame, so the coroutine yields once before
    /// onLoad. That gives FindObjectOfType a chance to find objects in the new scene.
    /// </summary>
    private IEnumerator LoadScene(string sceneName, Action onLoad)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        yield return null;
        onLoad();
    }
    
    /// <summary>
    /// Records the target scene and text, shows the transition, then flushes GGSyncManager. For a
    /// level scene the callback loads its bundles first: other levels block until all are loaded,
    /// while "Level_Home" continues once no cached bundles remain. Other scenes continue at once.
    /// </summary>
    private void FlushAndLoadScene(SceneID sceneId, string loadText)
    {
        this._isWaitingForFlushToLoadScene = true;
        this._didReceiveFlushToLoadLevel = false;
        this._loadSceneIdAfterFlush = sceneId;
        this._waitingForFlushLoadingText = loadText;
        ShowScreenTransition(loadText);
        GGSyncManager.Instance.Flush(delegate (bool response)
        {
            if ((sceneId == SceneID.Scene_Level))
            {
                Globals.RecordLog(string.Format("Flush and load scene={0}, level={1}", sceneId, this.m_nextLevelID));
                // Resets the bar to 0 before bundle progress starts; string.Empty is non-null, so
                // the percent label updates too.
                SetScreenTransitionProgress(0f, string.Empty);
                if ((this.m_nextLevelID != "Level_Home"))
                {
                    LoadLevelBlocking(this.m_nextLevelID, delegate (bool success)
                    {
                        Globals.RecordLog(string.Format("LoadLevelBlocking {0} done: {1}", this.m_nextLevelID, success));
                        if (success)
                        {
                            this._didReceiveFlushToLoadLevel = true;
                        }
                        else
                        {
                            // Starts a new world-map flush, which replaces the pending target and
                            // text fields, so Update loads the world map instead.
                            this.Request_LoadWorldMap();
                        }
                    });
                }
                else
                {
                    LoadLevelNonBlocking(this.m_nextLevelID, delegate ()
                    {
                        Globals.RecordLog(string.Format("LoadLevelNonBlocking {0} done", this.m_nextLevelID));
                        this._didReceiveFlushToLoadLevel = true;
                    });
                }
            }
            else
            {
                this._didReceiveFlushToLoadLevel = true;
            }
        });
    }
    
    /// <summary>
    /// Reports success only when every required bundle loaded without error. The progress bar
    /// updates only while cached bundles remain, and never for "Level_Home".
    /// </summary>
    private static void LoadLevelBlocking(string levelId, System.Action<bool> callback)
    {
        Level.LoadAllRequiredAssetBundlesForLevel(levelId, delegate (AssetBundleProgressEventData preProgressEvent)
        {
        }, delegate (AssetBundleProgressEventData progressEvent)
        {
            if (((progressEvent.numCachedRemaining > 0) && (levelId != "Level_Home")))
            {
                Game.Instance.SetScreenTransitionProgress(progressEvent.progress, progressEvent.bundleName);
            }
        }, delegate (Dictionary<string, AssetBundle> loadedBundles, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                callback(true);
            }
            else
            {
                string text = string.Format("Failed to load all required bundles for level {0}, error={1} -- return to world map", levelId, error);
                Crashlytics.Log(text);
                Debug.LogError(text);
                callback(false);
            }
        });
    }
    /// <summary>
    /// didComplete makes the callback fire exactly once: either when progress reports no cached
    /// bundles left, or on completion, whichever comes first. Errors are only logged, and the level
    /// still loads.
    /// </summary>
    private static void LoadLevelNonBlocking(string levelId, System.Action callback)
    {
        bool didComplete = false;
        Level.LoadAllRequiredAssetBundlesForLevel(levelId, delegate (AssetBundleProgressEventData preProgressEvent)
        {
        }, delegate (AssetBundleProgressEventData progressEvent)
        {
            if ((!didComplete && (progressEvent.numCachedRemaining <= 0)))
            {
                didComplete = true;
                callback();
            }
        }, delegate (Dictionary<string, AssetBundle> loadedBundles, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                Crashlytics.Log(string.Format("Finished loading all asset bundles for level={0}", levelId));
            }
            else
            {
                string text = string.Format("Failed to load all required bundles for level={0}, error={1} -- placeholders will remain", levelId, error);
                Crashlytics.Log(text);
                Debug.LogError(text);
            }
            if (!didComplete)
            {
                didComplete = true;
                callback();
            }
        });
    }
    
    /// <summary>
    /// Same disconnected check as LoadLevel. Without a recorded home, it goes to the world map when
    /// fallbackToWorld is true; otherwise it shows an error and stays.
    /// </summary>
    public void Request_LoadHome(bool fallbackToWorld = false)
    {
        if (((GGSyncManager.IsEnabled == true) && (GGSyncManager.Instance.IsConnected() == false)))
        {
            GuiManager.ErrorMessage("Refusing to load home: GGSyncManager is disconnected!");
            this.Request_LoadWorldMap();
            return;
        }
        if ((this.m_mostRecentHomeID == string.Empty))
        {
            if (fallbackToWorld)
            {
                Debug.Log("Cannot load camp, defaulting to world map");
                this.Request_LoadWorldMap();
            }
            else
            {
                GuiManager.ErrorMessage("Requested to load recent Home level, but m_mostRecentHomeID is an empty string.");
            }
            return;
        }
        this.LoadLevel(this.m_mostRecentHomeID);
    }

    /// <summary>
    /// A camp counts as unlocked once any home area has loaded successfully.
    /// </summary>
    public bool IsCampUnlocked()
    {
        return this.m_mostRecentHomeID != string.Empty;
    }
    
    private void PreSceneChange()
    {
        this.PreSceneChange(true);
    }
    /// <summary>
    /// Marks the scene change as started, so IsChangingScenes is true even when saving is skipped.
    /// </summary>
    private void PreSceneChange(bool saveState)
    {
        Game.IsChangingScenes = true;

        if (saveState)
        {
            this.SaveCurrentSceneAndPlayerData(true);
        }
    }
    /// <summary>
    /// Picks what to save from m_currentScene: a level saves itself, the world map saves its map
    /// data, and any other scene, including SCENE_SWITCH, saves the essentials. Nothing is saved
    /// while saving is disabled or a loader scene is active.
    /// </summary>
    private void SaveCurrentSceneAndPlayerData(bool syncRemote)
    {
        if (SaveLoad.SAVE_DISABLED || this.m_currentScene == SceneID.GAME_LOADER || this.m_currentScene == SceneID.APP_LOADER)
        {
            return;
        }
        if (this.m_currentScene == SceneID.Scene_Level)
        {
            this.TrySaveLevel_OrResetCompletedLevel();
        }
        else if (this.m_currentScene == SceneID.Scene_WorldMap)
        {
            GGSaveLoad.SaveWorldMap(WorldMapManager.GetSaveDataObject());
        }
        else
        {
            GGSaveLoad.SaveEssentials();
        }
    }
    
    /// <summary>
    /// Prefers the world map's UI handler, then the in-level one. If neither exists, nothing is
    /// shown.
    /// </summary>
    public static void ShowScreenTransition(string loadingText = "")
    {
        if (WorldMap_UIEventHandler.Exists)
        {
            WorldMap_UIEventHandler.Instance.ShowLoadTransition(loadingText);
        }
        else if (InLevel_UIEventHandler.Exists)
        {
            InLevel_UIEventHandler.Instance.ShowLoadTransition(loadingText);
        }
    }
    public static void HideScreenTransition()
    {
        if (WorldMap_UIEventHandler.Exists)
        {
            WorldMap_UIEventHandler.Instance.HideLoadTransition();
        }
        else if (InLevel_UIEventHandler.Exists)
        {
            InLevel_UIEventHandler.Instance.HideLoadTransition();
        }
    }
    /// <summary>
    /// The label shows the progress rounded up to a percent, so 0.421 becomes "43%". loadingText
    /// only decides whether the label updates. With no UI handler, the GameLoader bar is used and
    /// loadingText becomes its text override.
    /// </summary>
    private void SetScreenTransitionProgress(float progress, string loadingText)
    {
        if (WorldMap_UIEventHandler.Exists)
        {
            if (WorldMap_UIEventHandler.Instance.LoadTransitionProgressBar != null)
            {
                WorldMap_UIEventHandler.Instance.LoadTransitionProgressBar.value = progress;
            }
            if (loadingText != null && WorldMap_UIEventHandler.Instance.LoadTransitionProgressLabel != null)
            {
                WorldMap_UIEventHandler.Instance.LoadTransitionProgressLabel.text = string.Format("{0}%", Mathf.CeilToInt(progress * 100f));
                return;
            }
        }
        else if (InLevel_UIEventHandler.Exists)
        {
            if (InLevel_UIEventHandler.Instance.LoadTransitionProgressBar != null)
            {
                InLevel_UIEventHandler.Instance.LoadTransitionProgressBar.value = progress;
            }
            if (loadingText != null && InLevel_UIEventHandler.Instance.LoadTransitionProgressLabel != null)
            {
                InLevel_UIEventHandler.Instance.LoadTransitionProgressLabel.text = string.Format("{0}%", Mathf.CeilToInt(progress * 100f));
                return;
            }
        }
        else
        {
            GameLoader loader = UnityEngine.Object.FindObjectOfType<GameLoader>();
            if (loader != null)
            {
                loader.SetLoadProgressTo(progress);
                if (loadingText != null)
                {
                    loader.SetLoadingTextOverride(loadingText);
                }
            }
        }
    }
    /// <summary>
    /// Unlike SetScreenTransitionProgress, this has no GameLoader fallback.
    /// </summary>
    private void SetScreenTransitionProgressText(string text)
    {
        if (WorldMap_UIEventHandler.Exists)
        {
            if (WorldMap_UIEventHandler.Instance.LoadTransitionProgressLabel != null)
            {
                WorldMap_UIEventHandler.Instance.LoadTransitionProgressLabel.text = text;
                return;
            }
        }
        else if (InLevel_UIEventHandler.Exists)
        {
            if (InLevel_UIEventHandler.Instance.LoadTransitionProgressLabel != null)
            {
                InLevel_UIEventHandler.Instance.LoadTransitionProgressLabel.text = text;
            }
        }
    }
    /// <summary>
    /// The Unity scene name is the SceneID member's name, so those names must match the scene names
    /// exactly. SCENE_SWITCH is set first; OnLevelWasLoaded replaces it later, which is what the
    /// Update_Finish methods wait for.
    /// </summary>
    private void LoadUnityScene(SceneID scene, string loadText)
    {
        if (this._isLoadingLevel)
        {
            Debug.LogError(string.Format("Tried to load a level while already loading a level! sceneId={0}", scene));
            return;
        }
        Globals.RecordLog(string.Format("Load scene: {0}", scene));
        this._isLoadingLevel = true;
        string sceneName = scene.ToString();
        ShowScreenTransition(loadText);
        SetScene(SceneID.SCENE_SWITCH);
        // Popups and bouncing arrows are cleaned up before the old scene is unloaded.
        SceneExitCleanup();
        if (scene == SceneID.Scene_WorldMap)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
            this._isLoadingLevel = false;
        }
        else if (scene == SceneID.Scene_Level)
        {
            string levelID = this.m_nextLevelID;
            LevelData levelData = LevelDataManager.LevelData[levelID];
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
            this._isLoadingLevel = false;
        }
    }
    
    /// <summary>
    /// Complete and Defeat are final: whichever is set first stays, and later calls to either
    /// method do nothing.
    /// </summary>
    public void LevelCompleted()
    {
        if ((((this.CurrentLevel.State == LevelStateID.Complete) 
                    || (this.CurrentLevel.State == LevelStateID.Defeat)) 
                    == true))
        {
            return;
        }
        this.CurrentLevel.SetState(LevelStateID.Complete);
    }
    public void Defeated()
    {
        if ((((this.CurrentLevel.State == LevelStateID.Complete) 
                    || (this.CurrentLevel.State == LevelStateID.Defeat)) 
                    == true))
        {
            return;
        }
        this.CurrentLevel.SetState(LevelStateID.Defeat);
    }

    /// <summary>
    /// Runs every frame in LoadingLevel but waits until OnLevelWasLoaded reports Scene_Level. It
    /// then builds the level and configures the camera; zoom is 1–12, or 1–4.72 in a score-puzzle
    /// event.
    /// </summary>
    private void Update_FinishLevelLoad()
    {
        if ((this.m_currentScene != SceneID.Scene_Level))
        {
            return;
        }
        this.SceneChangeCleanup();
        // A null return from Level.Load counts as failure.
        bool success = (Level.Load(this.m_nextLevelID) != null);
        this.m_mostRecentLevelID = this.m_nextLevelID;
        Globals.LogUnityMessage("Load Level Complete.");
        GameState = GameStateID.InLevel;
        InputManager.allowDrag = true;
        CameraManager.Instance.zoomMin = 1f;
        CameraManager.Instance.zoomMax = ((!Game.InAnEventArea_Type2_ScorePuzzle) ? 12f : 4.72f);
        CameraManager.Instance.LockedToHorizontal = false;
        CameraManager.Instance.isLocked = this.ScrollLockActive;
        CameraManager.Instance.residualDragTime = CameraManager.s_residualDragTimesPerScene[SceneID.Scene_Level];
        CameraManager.Instance.CheckForZoom();
        CameraManager.Instance.StayInBounds();
        if ((success == false))
        {
            this.SetLevel(null);
            Track.ErrorLoadingLevel(this.m_nextLevelID);
            GuiManager.ErrorMessage(
                    "Error when loading level: " 
                        + (this.m_nextLevelID 
                        + ". Returning to world map. If it isn\'t a camp level, its save will also be deleted."));
            GoalManager.EnableGoalProgression();
            // On failure the world map loads without saving. Only save files of away levels are
            // deleted; camps and event levels keep theirs.
            this.Request_LoadWorldMap(false);
            if (((!LevelDataManager.LevelData[this.m_nextLevelID].IsAHomeArea 
                        && !LevelDataManager.LevelData[this.m_nextLevelID].IsEventLevel) 
                        == true))
            {
                Level.DeleteSaveFileAndBackup(this.m_nextLevelID);
            }
        }
        else
        {
            GoalManager.HomeLoaded_RefreshHaveObjectGoals();
            Track.LevelLoadSuccessful(this.m_nextLevelID);
            this.CurrentLevel.LoadComplete_StartPlaying();
            InLevel_UIEventHandler.Instance.CurrentLevelReady();
            GoalManager.EnableGoalProgression();
            if ((this.CurrentLevel.Data.IsAHomeArea == true))
            {
                // Remembering the home here is what later makes IsCampUnlocked true and gives
                // Request_LoadHome its target.
                this.m_mostRecentHomeID = this.CurrentLevel.Data.LevelID;
                GoalManager.HomeLoaded_RefreshHaveObjectGoals();
                this.CRMRedeemPopupQueue.OnEnterCamp();
                GGAlarmClockManager.OnEnterHome();
                // True when any drawn-object list is keyed by a definition whose PrefabName is
                // "Kala_Ship". The daily quest manager receives the negation.
                bool isFirstRun = DrawnObject.DrawnObjectLists.Any((KeyValuePair<MatchObjectDefinition, List<DrawnObject>> e) => e.Key.PrefabName.Equals("Kala_Ship"));
                this.DailyQuestManager.OnEnterCamp(!isFirstRun);
                if ((LorraVex.GetFriendService().HasCampProfileBeenSet() == true))
                {
                    GGUserModel.Player player = LorraVex.GetFriendService().GetMyUserModel();
                    int levelScore = CurrentLevel.Points;
                    if ((player.Score < levelScore))
                    {
                        LorraVex.GetFriendService().SetUserStats(
                                player.DragonPower, 
                                player.StarCount, 
                                levelScore, 
                                player.DragonsDiscovered, 
                                player.BestLevelId, 
                                delegate ()
                        {
                        }, delegate ()
                        {
                        });
                    }
                }
            }
            Monster.LevelLoadComplete();
            // Only the "Level_Home" camp, not other home areas, fetches a new event on arrival.
            if (((Game.InHomeCampArea && GGEventManager.ShouldTryFetchNewEvent()) 
                        == true))
            {
                GGEventManager.LoadEvent();
            }
            if (this.CheckCRMRedeem)
            {
                LorraVex.GetCRMService().RedeemGift(delegate ()
                {
                }, delegate ()
                {
                });
            }
        }
    }
    
    /// <summary>
    /// Waits until the camp scene has replaced SCENE_SWITCH, then enters InFriendCamp and runs the
    /// shared cleanup.
    /// </summary>
    private void Update_FinishLoadingFriendCamp()
    {
        if ((this.m_currentScene == SceneID.SCENE_SWITCH))
        {
            return;
        }
        Game.GameState = GameStateID.InFriendCamp;
        this.SceneChangeCleanup();
    }
    
    /// <summary>
    /// The menu cleanups run only when the scene before the switch was a level. The rest always
    /// runs, including removing every timer listener and resetting level stats, and it ends the
    /// scene change.
    /// </summary>
    private void SceneChangeCleanup()
    {
        if ((this.m_previousScene == SceneID.Scene_Level))
        {
            Component_NGUI_BuildMenu.SceneChangeCleanup();
            Component_NGUI_ShopMenu.SceneChangeCleanup();
            Component_NGUI_BringHomeMenu.SceneChangeCleanup();
            Component_NGUI_TimedShopMenu.SceneChangeCleanup();
        }
        Component_NGUI_PremiumCurrencyMenu.SceneChangeCleanup();
        DrawnObject.SceneChangeCleanup();
        Monster.Monster_SceneChangeCleanup();
        Enemy.Enemy_SceneChangeCleanup();
        Globals.GarbageCollect();
        ParticleManager.SceneChangeCleanup();
        MasterObjectMover.Instance.SceneChangeCleanup();
        CriticalMassRemoval.SceneChangeCleanup();
        LorraVex.GetTimerService().RemoveAllListeners();
        LevelUtils.Stats.Reset();
        Game.IsChangingScenes = false;
    }
    private void SceneExitCleanup()
    {
        BrataRen.MergeDragons.UI.PopupManager.SceneExitCleanup();
        BouncingArrow.SceneExitCleanup();
    }
    /// <summary>
    /// Waits like the friend-camp finish, then clears the level and sets a fixed, horizontally
    /// locked camera at zoom 3. It restores the saved map state before telling WorldMapManager the
    /// map is ready.
    /// </summary>
    private void Update_FinishLoadingWorldMap()
    {
        if ((this.m_currentScene == SceneID.SCENE_SWITCH))
        {
            return;
        }
        this.SetLevel(null);
        this.SceneChangeCleanup();
        Globals.LogUnityMessage("*World Map Load Complete.*");
        GameState = GameStateID.WorldMap;
        InputManager.allowDrag = true;
        CameraManager.Instance.zoomMin = 3f;
        CameraManager.Instance.zoomMax = 3f;
        CameraManager.Instance.LockedToHorizontal = true;
        CameraManager.Instance.isLocked = false;
        CameraManager.Instance.residualDragTime = CameraManager.s_residualDragTimesPerScene[SceneID.Scene_WorldMap];
        CameraManager.Instance.CheckForZoom();
        CameraManager.Instance.StayInBounds();
        SaveData_Map_World tempData = GGSaveLoad.LoadWorldMap();
        if ((tempData != null))
        {
            WorldMapManager.InitFromSaveData(tempData);
        }
        WorldMapManager.Instance.OnWorldFinishedLoading();
        if (GGEventManager.ShouldTryFetchNewEvent())
        {
            GGEventManager.LoadEvent();
        }
    }
    
    /// <summary>
    /// Keeps the Crashlytics "level" key in step with CurrentLevel, using "null" when there is no
    /// level.
    /// </summary>
    public void SetLevel(Level level)
    {
        this.CurrentLevel = level;
        string levelID = ((this.CurrentLevel == null) ? "null" : this.CurrentLevel.ID);
        Crashlytics.SetKeyValue("level", levelID);
    }
    
    /// <summary>
    /// The loader scene sets m_currentScene to APP_LOADER first, so SetScene records APP_LOADER as
    /// previous and GAME_LOADER as current. It returns early, skipping the update popup and flag
    /// resets. Other scene names are parsed into SceneID.
    /// </summary>
    private void OnLevelWasLoaded(int scene)
    {
        string name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (name == "Scene__GameLoader")
        {
            this.m_currentScene = SceneID.APP_LOADER;
            SetScene(SceneID.GAME_LOADER);
            return;
        }
        else
        {
            SetScene(Globals.GetEnumValue<SceneID>(name));
        }
        if ((this.didFirstSceneLoad == false))
        {
            GGAnalyticsHelper.SendLoadEvent("finish", 13);
            this.didFirstSceneLoad = true;
        }
        Globals.LogUnityMessage(("Scene finished loading: " 
                        + (this.m_currentScene + (" with ID: " + scene))));
        if ((this.LiveAppVersionIsGreaterThanCurrentVersion() 
                    && (this.hasShownUpdateMessage == false)))
        {
            string noticeText = I2.Loc.ScriptLocalization.Script.Dialog_Update_NewVersion_Text;
            string buttonText = I2.Loc.ScriptLocalization.Script.Dialog_Update_NewVersion_Button;
            // The "{0}" placeholder in the notice text is replaced with the store name string
            // before the popup is shown.
            noticeText = noticeText.Replace("{0}", I2.Loc.ScriptLocalization.Script.Dialog_Update_NewVersion_GoogleStore);
            this.hasShownUpdateMessage = true;
            PopupManager.Show(
                ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    I2.Loc.ScriptLocalization.Script.Dialog_Update_NewVersion_Title, 
                    noticeText, 
                    buttonText, 
                    true, 
                    new System.Action(this.OnUpdatePressed)), 
                PopupAdditionMode.STACK);
        }
        TriggeredEventEligibilityPopup = false;
        TriggeredEventEntryPopup = false;
    }

    /// <summary>
    /// For example, going from WorldMap to SCENE_SWITCH sets previous to WorldMap. Moving on to
    /// Scene_Level keeps previous as WorldMap, because the current scene was SCENE_SWITCH.
    /// </summary>
    public void SetScene(SceneID scene)
    {
        if ((this.m_currentScene != SceneID.SCENE_SWITCH))
        {
            this.m_previousScene = this.m_currentScene;
        }
        this.m_currentScene = scene;
        Crashlytics.SetKeyValue("scene_current", this.m_currentScene.ToString());
        Crashlytics.SetKeyValue("scene_prev", this.m_previousScene.ToString());
    }

    /// <summary>
    /// Skipped before initialisation and in every loading state. Level and world map get their own
    /// input pass, and the camera and final input pass run in all remaining states.
    /// </summary>
    private void LateUpdate()
    {
        if (((GameState == GameStateID.NotInitialized) 
                    || ((GameState == GameStateID.LoadingLevel) 
                    || ((GameState == GameStateID.LoadingWorldMap) 
                    || (GameState == GameStateID.LoadingFriendCamp)))))
        {
            return;
        }
        else if (GameState == GameStateID.InLevel)
        {
            InputManager.LateUpdate_PlayingState();
        }
        else if (GameState == GameStateID.WorldMap)
        {
            InputManager.LateUpdate_WorldMap();
        }
        CameraManager.Instance.LateUpdate_Custom();
        this.FinalUpdates();
    }
    
    private void FinalUpdates()
    {
        InputManager.FinalUpdate();
    }
    /// <summary>
    /// Paused when the player paused, or when a current level reports it should not simulate. With
    /// no level, only the player flag counts.
    /// </summary>
    public static bool IsSimulationPaused()
    {
        return (((Game.Instance.CurrentLevel != null) 
                        && (Game.Instance.CurrentLevel.ShouldSimulateLevel() == false)) 
                        || (Game.PausedByPlayer == true));
    }
    
    /// <summary>
    /// Does nothing if notifications are already on or both prompts were shown, and shows at most
    /// one prompt per call. With 45 wins and neither prompt shown yet, the first prompt appears now
    /// and the second on a later call.
    /// </summary>
    public void TryAskForNotificationPermission()
    {
        if (this.Notifications.isLocalNotificationsOn)
        {
            return;
        }
        if ((this.NotificationPermissionPromptShown_1 == true) && (this.NotificationPermissionPromptShown_2 == true))
        {
            return;
        }
        if ((LevelDataManager.GetNumLevelsWon() >= k_numLevelUnlocksBeforeNotificationsPrompt_1) && (!this.NotificationPermissionPromptShown_1))
        {
            this.NotificationPermissionPromptShown_1 = true;
            string header = I2.Loc.ScriptLocalization.Script.Notifications_AskPermission_Header;
            string body = I2.Loc.ScriptLocalization.Script.Notifications_AskPermission_Body_1;
            string yesResponse = I2.Loc.ScriptLocalization.Script.Notifications_AskPermission_ButtonYes;
            string noResponse = I2.Loc.ScriptLocalization.Script.Notifications_AskPermission_ButtonNo;
            
            PopupManager.Show(
                    ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                        header, 
                        body, 
                        yesResponse, 
                        noResponse, 
                        TryAskForNotificationPermission_PreRequestDialog_CONFIRMED, 
                        TryAskForNotificationPermission_PreRequestDialog_DENIED, 
                        null, false, true), 
                    PopupAdditionMode.STACK);
        }
        else if ((LevelDataManager.GetNumLevelsWon() >= k_numLevelUnlocksBeforeNotificationsPrompt_2) && (!this.NotificationPermissionPromptShown_2))
        {
            this.NotificationPermissionPromptShown_2 = true;
            string header2 = I2.Loc.ScriptLocalization.Script.Notifications_AskPermission_Header;
            string body2 = I2.Loc.ScriptLocalization.Script.Notifications_AskPermission_Body_2;
            string yesResponse2 = I2.Loc.ScriptLocalization.Script.Notifications_AskPermission_ButtonYes;
            string noResponse2 = I2.Loc.ScriptLocalization.Script.Notifications_AskPermission_ButtonNo;
            
            PopupManager.Show(
                    ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                        header2, 
                        body2, 
                        yesResponse2, 
                        noResponse2, 
                        TryAskForNotificationPermission_PreRequestDialog_CONFIRMED, 
                        TryAskForNotificationPermission_PreRequestDialog_DENIED, 
                        null, false, true), 
                    PopupAdditionMode.STACK);
        }
    }
    
    /// <summary>
    /// The confirmation replaces the prompt. Notifications are toggled only after the player closes
    /// it.
    /// </summary>
    private void TryAskForNotificationPermission_PreRequestDialog_CONFIRMED()
    {
        string header = I2.Loc.ScriptLocalization.Script.Notifications_Ask_Confirmed_Header;
        string body = I2.Loc.ScriptLocalization.Script.Notifications_Ask_Confirmed_Body;
        string buttonResponse = I2.Loc.ScriptLocalization.Script.Button_OkayExclaim;

        PopupManager.Show(
                ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    header, 
                    body, 
                    buttonResponse, true, 
                    new System.Action(this.TryAskForNotificationPermission_PreRequestDialog_CONFIRMED_AndClosed)), 
                PopupAdditionMode.REPLACE);
    }
    
    private void TryAskForNotificationPermission_PreRequestDialog_CONFIRMED_AndClosed()
    {
        this.Notifications.ToggleLocalNotifications();
    }
    
    /// <summary>
    /// The denial notice replaces the prompt and leaves notifications unchanged.
    /// </summary>
    private void TryAskForNotificationPermission_PreRequestDialog_DENIED()
    {
        string header = I2.Loc.ScriptLocalization.Script.Notifications_Ask_Denied_Header;
        string body = I2.Loc.ScriptLocalization.Script.Notifications_Ask_Denied_Body;
        PopupManager.Show(
            ModalGeneric1ButtonDefinition.Presets.Simple1Button(header, body), PopupAdditionMode.REPLACE);
    }
    /// <summary>
    /// Shows the pre-rating dialog only when UniRate wants a prompt and at least 24 levels have
    /// been won. It returns whether the dialog was shown.
    /// </summary>
    public bool TryShowRatingDialog()
    {
        if ((UniRate.Instance.ShouldPromptForRating() && 
             (LevelDataManager.GetNumLevelsWon() >= k_numLevelUnlocksBeforeRatingPrompt)))
        {
            this.ShowPreRateDialog();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Opens the store's rating page directly when in-app review is supported; otherwise it falls
    /// back to the pre-rating dialog.
    /// </summary>
    private void ShowSimpleAppRateFlowiOS()
    {
        if (GGAppRateUtils.SupportsInsideAppReview())
        {
            UniRate.Instance.OpenRatePage();
        }
        else
        {
            this.ShowPreRateDialog();
        }
    }
    
    /// <summary>
    /// The two answers lead to the rating prompt or to a feedback notice. Closing the dialog counts
    /// as declining, like the negative answer.
    /// </summary>
    public void ShowPreRateDialog()
    {
        PopupManager.Show(
                ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                    I2.Loc.ScriptLocalization.Script.Dialog_PreRate_Title, 
                    I2.Loc.ScriptLocalization.Script.Dialog_PreRate_Body, 
                    I2.Loc.ScriptLocalization.Script.Dialog_PreRate_Lots + " :)", 
                    I2.Loc.ScriptLocalization.Script.Dialog_PreRate_Meh + " :|", 
                    this.Event_PreRatingDialog_Response_YES, 
                    this.Event_PreRatingDialog_Response_NO, 
                    this.Event_PreRatingDialog_Response_Close, true, true), 
                PopupAdditionMode.STACK);
    }
    
    public void Event_PreRatingDialog_Response_YES()
    {
        GGAnalyticsHelper.SendUIEvent("PreRatingDialog", "Yes");
        Track.PreRatingPopup_LoveIt();
        UniRate.Instance.PromptIfNetworkAvailable();
    }
    
    /// <summary>
    /// SendMessage calls UniRateUserDeclinedPrompt by name on the UniRate object, so that method
    /// name must match exactly.
    /// </summary>
    public void Event_PreRatingDialog_Response_NO()
    {
        GGAnalyticsHelper.SendUIEvent("PreRatingDialog", "No");
        UniRate.Instance.SendMessage("UniRateUserDeclinedPrompt");
        Track.PreRatingPopup_Meh();
        PopupManager.Show(
            ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Dialog_SendFeedback_Title,
                I2.Loc.ScriptLocalization.Script.Dialog_SendFeedback_Body), PopupAdditionMode.STACK);
    }
    
    public void Event_PreRatingDialog_Response_Close()
    {
        GGAnalyticsHelper.SendUIEvent("PreRatingDialog", "Close");
        UniRate.Instance.SendMessage("UniRateUserDeclinedPrompt");
    }
    
    public void Event_EmailNegativeFeedbackRequested()
    {
        Globals.SendFeedbackEmail_Negative();
    }
    
    /// <summary>
    /// Maps known UniRate errors to fixed tracking labels and anything else to "Other: " plus the
    /// error name. The error message is shown in every case.
    /// </summary>
    public void Event_UniRateFailDetected(UniRate.Error error)
    {
        if ((error == UniRate.Error.AppNotFoundOnAppStore))
        {
            Track.UnirateError("AppNotFoundOnAppStore");
        }
        else if ((error == UniRate.Error.BundleIdDoesNotMatchAppStore))
        {
            Track.UnirateError("BundleIdDoesNotMatchAppStore");
        }
        else if ((error == UniRate.Error.NetworkError))
        {
            Track.UnirateError("Network");
        }
        else if ((error == UniRate.Error.NotTheLatestVersion))
        {
            Track.UnirateError("NotTheLatestVersion");
        }
        else if ((error == UniRate.Error.AppStoreIDNotFound))
        {
            Track.UnirateError("AppStoreIDNotFound");
        }
        else
        {
            Track.UnirateError(("Other: " + error.ToString()));
        }
        GuiManager.ErrorMessage(("UniRate Error: " + error.ToString()));
    }
    
    /// <summary>
    /// Also true when the console test flag is set, so a back press can be simulated without a key
    /// event.
    /// </summary>
    public static bool AndroidBackButtonOrESCPressed()
    {
        return (ConsoleCommands.TEST_SimulateAndroidBackButtonPress || UnityEngine.Input.GetKeyUp(KeyCode.Escape));
    }
    
    /// <summary>
    /// Pausing saves the scene without remote sync, schedules notifications and informs the cloud
    /// manager. Resuming clears notifications and resets the Android back stack. The editor can
    /// skip both through a debug flag.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (Application.isEditor && DEBUG.SkipApplicationPauseEventInEditor)
        {
            return;
        }
        if (pauseStatus)
        {
            this.SaveCurrentSceneAndPlayerData(false);
            if (this.Notifications != null)
            {
                this.Notifications.ScheduleNotifications();
            }
            if (this.CloudSaveManager != null)
            {
                this.CloudSaveManager.OnApplicationPause();
            }
        }
        else
        {
            if (this.Notifications != null)
            {
                this.Notifications.ClearAllNotifications();
            }
            Component_MonsterHome.Application_UnSuspended();
            UnityCustomEventSender.Application_UnSuspended();
            AndroidBackPathItem.ResetAndInitStack();
        }
    }
    
    private void OnApplicationQuit()
    {
        this.RunShutdownTasks();
    }
    
    /// <summary>
    /// Only Android shows an exit confirmation. Other platforms just run the shutdown save tasks,
    /// without quitting the application.
    /// </summary>
    public void Quit()
    {
        if ((Application.platform == RuntimePlatform.Android))
        {
            string header = I2.Loc.ScriptLocalization.Script.Android_BackExitConfirm_Header;
            string body = I2.Loc.ScriptLocalization.Script.Android_BackExitConfirm_Body;
            string yesResponse = I2.Loc.ScriptLocalization.Script.Button_Exit;
            string noResponse = I2.Loc.ScriptLocalization.Script.Button_Cancel;
            PopupManager.Show(
                    ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                        header, 
                        body, 
                        yesResponse, 
                        noResponse, 
                        this.AndroidQuitConfirmed, 
                        null, 
                        null, true, true), 
                    PopupAdditionMode.STACK);
        }
        else
        {
            this.RunShutdownTasks();
        }
    }
    
    /// <summary>
    /// Saves, then moves the Android activity to the background through the Java player class
    /// instead of ending the process.
    /// </summary>
    private void AndroidQuitConfirmed()
    {
        this.RunShutdownTasks();
        new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call<bool>("moveTaskToBack", new object[] {
                    true});
    }
    
    /// <summary>
    /// Marks the game as shutting down and saves the current scene the same way a pause does.
    /// </summary>
    private void RunShutdownTasks()
    {
        Game.IsShuttingDown = true;
        Globals.LogUnityMessage("Shutting Down...");
        this.SaveCurrentSceneAndPlayerData(false);
        if (this.CloudSaveManager != null)
        {
            this.CloudSaveManager.OnApplicationPause();
        }
    }
    
    /// <summary>
    /// Levels whose data is set not to save are never written; they are only deleted when flagged.
    /// Otherwise owned-monster data is updated, then the level is either deleted or saved with its
    /// exit counter raised first, so the stored count includes this exit.
    /// </summary>
    private void TrySaveLevel_OrResetCompletedLevel()
    {
        if ((this.CurrentLevel == null))
        {
            return;
        }
        if ((this.CurrentLevel.Data.Saves == false))
        {
            if ((this.DeleteCurrentLevel == true))
            {
                this.DeleteCurrentLevelNow();
            }
            return;
        }
        OwnedMonsterManager.UpdateAllOwnedMonsterDataFromCurrentLevel();
        if ((this.DeleteCurrentLevel == true))
        {
            this.DeleteCurrentLevelNow();
            GGSaveLoad.SaveEssentials();
        }
        else
        {
            Level currentLevel = Game.Instance.CurrentLevel;
            currentLevel.Data.TimesExitedWithoutEnd++;
            if ((currentLevel.Data.IsAHomeArea == true))
            {
                GGSaveLoad.SaveCamp(currentLevel);
            }
            else
            {
                GGSaveLoad.SaveLevel(currentLevel);
            }
        }
        // Star totals are re-tallied only while the sync manager is connected.
        if ((GGSyncManager.Instance.IsConnected() == true))
        {
            LevelDataManager.ReTallyNumStarsEarned();
        }
    }

    /// <summary>
    /// Refuses, with an error message, when the delete flag is off or the level is a home area; a
    /// home area also has its flag cleared. Otherwise it resets the exit counter, clears the
    /// level's saved data, resets goals and clears the flag.
    /// </summary>
    private void DeleteCurrentLevelNow()
    {
        if ((this.DeleteCurrentLevel == false))
        {
            GuiManager.ErrorMessage(
                    ("Trying to delete the current level\'s save data (" 
                        + (this.CurrentLevel.Data.LevelID 
                        + ") but the variable DeleteCurrentLevel is false")));
            return;
        }
        else if ((this.CurrentLevel.Data.IsAHomeArea == true))
        {
            GuiManager.ErrorMessage("Trying to call DeleteCurrentLevelNow() on a Camp area. This is currently prevented right here so we don\'t ever delete a camp. If this is what you really intend, please update this code.");
            this.DeleteCurrentLevel = false;
            return;
        }
        this.CurrentLevel.Data.TimesExitedWithoutEnd = 0;
        GGSaveLoad.ClearLevelData(this.CurrentLevel.ID);
        GoalManager.ResetCurrentGoals();
        this.DeleteCurrentLevel = false;
    }
}
