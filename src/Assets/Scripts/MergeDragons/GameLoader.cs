/*
 * Runs the startup loading screen: it shows the progress bar, rotates loading text while game data
 * loads, and then decides where to send the player. Update polls Game.Instance every frame. Until
 * data is loaded, it changes the loading text on a timer, but only once LorraVex is ready. After
 * that it calls LoadLevelOrWorld, which m_loadTriggered limits to a single run. The previously
 * exited level is resumed only if it still exists, its save map version is current and, for event
 * levels, it belongs to the live current event. Otherwise the world map is requested.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.Framework.Services.Analytics;
using BrataRen.MergeDragons;

public class GameLoader : MonoBehaviour
{
    public UILabel m_label_loadProgress;
    public UILabel m_debugLoadText;

    /// <summary>
    /// Localization keys, one picked at random for each timer tick and resolved through
    /// ScriptLocalization.Get.
    /// </summary>
    public static string[] s_loadingTexts =
    {
        "LoadText/Load_0"
        , "LoadText/Load_1"
        , "LoadText/Load_2"
        , "LoadText/Load_3"
        , "LoadText/Load_4"
        , "LoadText/Load_5"
        , "LoadText/Load_6"
        , "LoadText/Load_7"
        , "LoadText/Load_8"
        , "LoadText/Load_9"
        , "LoadText/Load_10"
        , "LoadText/Load_11"
        , "LoadText/Load_12"
        , "LoadText/Load_13"
        , "LoadText/Load_14"
        , "LoadText/Load_15"
        , "LoadText/Load_16"
        , "LoadText/Load_17"
        , "LoadText/Load_18"
        , "LoadText/Load_19"
        , "LoadText/Load_20"
        , "LoadText/Load_21"
        , "LoadText/Load_22"
        , "LoadText/Load_23"
    };

    public UISlider m_loadProgressBar;
    public GameObject m_progressBarContainer;
    public UILabel m_loadingText;

    public GGStartupLoggingUI GGStartupLoggingUI;

    public static GameLoader Instance = null;

    /// <summary>
    /// Loading text changes at most once per 3.2 seconds of unscaled time, because Update resets
    /// the timer after each change.
    /// </summary>
    private Timer m_loadingTextTimer = new Timer( 3.2f );

    /// <summary>
    /// For example, a 1920x1080 camera has aspect 1.777…, which reaches the cutoff, so
    /// UseAspect16x9 is true; 1024x768 gives 1.333…, so UseAspect4x3 is true.
    /// </summary>
    private const float m_aspectCutoffFor16x9 = 1.6777778f;
    public static bool UseAspect16x9
    {
        // Reads Camera.main on every access, so a main camera must exist when this is queried.
        get { return Camera.main.aspect >= m_aspectCutoffFor16x9; }
    }

    public static bool UseAspect4x3
    {
        get { return UseAspect16x9 == false; }
    }

    private bool m_loadTriggered;
    private string m_loadingTextOverride;
    /// <summary>
    /// Starts as "..." and gains one dot per tick while the shared localization bundle is not
    /// loaded, e.g. "...." after the first tick.
    /// </summary>
    private string _waitingForServicesString = "...";

    void Awake()
    {
        // Set here and cleared in OnDestroy, so other code sees null once the loader is destroyed.
        Instance = this;
        ShowSplashAndProgressBar();
        SetLoadProgressTo(0.0f);
    }

    // Use this for initialization
    void Start()
    {
        SaveLoad.GameRecompiled_SAVE_DISABLED = false;
    }

    ////////////////////////////////////////
    // Show / Hide - Splash and Progress Bar
    ////////////////////////////////////////
    public void ShowSplashAndProgressBar()
    {
        m_progressBarContainer.SetActive(true);
        // The debug label is hidden; debug builds also clear its text.
        m_debugLoadText.gameObject.SetActive(false);
        if (Debug.isDebugBuild)
            m_debugLoadText.text = "";
    }

    ////////////////////////////////////////
    // Progress Bar
    ////////////////////////////////////////
    private bool didSendIndicatorEvent = false;
    public void SetLoadProgressTo(float m_loadProgress)
    {
        m_loadProgressBar.value = m_loadProgress;

        //WE USE THIS AS AN INDICATOR TO SHOW THAT THE GAME IS RUNNING
        if (!didSendIndicatorEvent && m_loadProgress > 0f)
        {
            didSendIndicatorEvent = true;
        }
    }

    public void SetLoadingTextOverride(string text)
    {
        // Stored so SetLoadingText stops overwriting it; passing null or empty lets the rotating
        // text resume on the next tick.
        m_loadingTextOverride = text;
        m_loadingText.text = text;
    }

    private void SetLoadingText(string text)
    {
        if (string.IsNullOrEmpty(m_loadingTextOverride))
        {
            m_loadingText.text = text;
        }
    }

    void Update()
    {
        // Runs every frame once data is loaded; the m_loadTriggered guard keeps the level choice
        // to one run.
        if (Game.Instance.m_gameDataLoaded)
        {
            LoadLevelOrWorld();
        }
        else
        {
            // Until LorraVex is ready the timer does not advance, so the text stays unchanged.
            if (LorraVex.isReady)
            {
                m_loadingTextTimer.Update(Time.unscaledDeltaTime);

                if (m_loadingTextTimer.Done)
                {
                    var assetService = LorraVex.GetAssetBundleService();
                    // Localized text needs "i2_shared_bundle"; without the service or bundle, the
                    // dots string grows instead.
                    if(assetService != null && assetService.IsAssetBundleLoaded("i2_shared_bundle"))
                    {
                        string loadingText = s_loadingTexts[Globals.RandomInt(0, s_loadingTexts.Length - 1)];
                        SetLoadingText(ScriptLocalization.Get(loadingText));
                    }else
                    {
                        _waitingForServicesString += ".";
                        SetLoadingText(_waitingForServicesString);
                    }
                    m_loadingTextTimer.Reset();
                }
            }
        }

    }

    private void LoadLevelOrWorld()
    {
        if (m_loadTriggered)
            return;

        // Set before any branch so that every path, including the early returns, runs only once.
        m_loadTriggered = true;

        // Resuming needs a non-empty id that LevelDataManager still knows; otherwise control falls
        // through to the world map.
        if (Game.Instance.GamePreviouslyExitedOnLevelID != string.Empty &&
            LevelDataManager.LevelData.ContainsKey(Game.Instance.GamePreviouslyExitedOnLevelID))
        {
            LevelData levelData = LevelDataManager.LevelData[Game.Instance.GamePreviouslyExitedOnLevelID];
            // An event level resumes only when a current event exists, its level id matches and
            // its state is Live; any other case loads the world map.
            if (levelData.IsEventLevel)
            {
                GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
                if (currentEvent != null)
                {
                    if (currentEvent.GetLevelId() == Game.Instance.GamePreviouslyExitedOnLevelID)
                    {
                        if (currentEvent.GetEventState() == GGEventDefinition.EventState.Live)
                        {
                            //level id is correct and event is live so load the level they were playing
                        }
                        else
                        {
                            //event is not live, go to world map
                            Game.Instance.Request_LoadWorldMap();
                            return;
                        }
                    }
                    else
                    {
                        //return to world map if level id doesn't equate to current event
                        Game.Instance.Request_LoadWorldMap();
                        return;
                    }
                }
                else
                {
                    //no event data, go to world map
                    Game.Instance.Request_LoadWorldMap();
                    return;
                }
            }

            // Reached by non-event levels or a live event's level; the level loads only if its
            // save map version is current.
            if (Level.IsSaveFileMapVersionCurrent(Game.Instance.GamePreviouslyExitedOnLevelID))
            {

                Game.Instance.LoadLevel(Game.Instance.GamePreviouslyExitedOnLevelID);
                return;
            }
            else
            {
                // Outdated saves of ordinary levels are deleted with their backup; home areas keep
                // their files and show an error instead.
                if (!levelData.IsAHomeArea)
                {
                    //delete save / backup since version does not match current version
                    Level.DeleteSaveFileAndBackup(Game.Instance.GamePreviouslyExitedOnLevelID);
                }
                else
                {
                    GuiManager.ErrorMessage(
                        "Either the home area was not present, or it was an outdated version. " +
                        "Either way, we will not delete the save file or backup if either exist.");
                }
                // Cleared so that later code sees no level to resume; execution then falls through
                // to load the world map.
                Game.Instance.GamePreviouslyExitedOnLevelID = string.Empty;
            }
        }

        Game.Instance.Request_LoadWorldMap();
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
