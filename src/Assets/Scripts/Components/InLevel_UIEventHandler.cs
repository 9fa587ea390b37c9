/*
 * Runs the in-level HUD as a singleton MonoBehaviour. It holds inspector references to labels,
 * bars, buttons and modals, and turns them on or off as the level, its goals and any live event
 * change. CurrentLevelReady sets up the HUD for the loaded level and starts coroutines that poll
 * once a second for event popups, event status and the second premium land offer. The goal buttons
 * share one info panel, tracked by m_activeGoalInfoPanel; the toggle, skip, next-quest and
 * feedback routines all read that index, and -1 means no panel is open. The public methods are
 * entry points for button presses and for other game systems that open shops, popups, banners and
 * purchase completions through PopupManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.Util.Extensions;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Static members below, such as SetUpBringHomeMenuState, reach the live component through
/// Singleton&lt;InLevel_UIEventHandler&gt;.Instance.
/// </summary>
public class InLevel_UIEventHandler : Singleton<InLevel_UIEventHandler>
{

   //======================================================================================================================================
   //
   //                                                            PUBLIC/INSPECTOR
   //
   //======================================================================================================================================

   #region PUBLIC/INSPECTOR

   public UILabel ScoreLabel;
   public UILabel ScoreLabel_PointsAmount;
   public UIWidget ScorePointsFlyTarget;
   public GameObject Obj_PointsArea;

   public UILabel LoadTransitionProgressLabel;
   public UISlider LoadTransitionProgressBar;
   public GameObject LoadTransitionScreen;
   public UILabel LoadTransitionLabel;

   public UILabel Label_Debug_CameraText;
   public UILabel Label_Debug_CameraState;

   public GameObject BLOCK_ALL_INPUT_OBJ;

   public Component_CurrencyBar Bar_Coins;
   public Component_CurrencyBar Bar_Stone;
   public Component_CurrencyBar Bar_Premium;
   public Component_CurrencyBar Bar_Energy;
   /// <summary>
   /// Hidden while the player is in a playable event level (UpdateEventUIState) and when the
   /// level-win UI takes over (HideNonLevelWinUI).
   /// </summary>
   public GameObject Obj_ChalicesEnergy;
   public GameObject Obj_ChaliceIcon;

   /// <summary>
   /// GameObjects that hold the currency bars, kept apart from the Component_CurrencyBar references
   /// above; HideNonLevelWinUI hides the coin and stone bars through these.
   /// </summary>
   public GameObject Obj_Bar_Coins;
   public GameObject Obj_Bar_Stone;
   public GameObject Obj_Bar_Premium;

   /// <summary>
   /// Shown only in a home area with at least one star earned; TryUpdateHomeStarTally decides this
   /// each time it runs.
   /// </summary>
   public GameObject StarTally_Obj;
   public Component_NGUI_UITransition StarTally_RaysTransitioner;
   public UILabel StarTally_Label;

   public Component_NGUI_UITransition Obj_EggButtonSpendBannerTransitioner;
   public Component_NGUI_UITransition Obj_BuildButtonSpendBannerTransitioner;

   /// <summary>
   /// SetUpBringHomeMenuState hides this banner before it chooses the challenge victory popup or
   /// the bring-home flow.
   /// </summary>
   public GameObject Headline_LevelCompleteBanner;
   public GameObject Headline_Defeat;
   public Component_NGUI_UITransition Headline_DragonsAsleep_Transitioner;
   public Component_NGUI_UITransition Headline_DragonsAsleep_WorldMapArrowReminder;
   /// <summary>
   /// ShowBanner writes its text here before it plays HeadlineGeneric_Transitioner.
   /// </summary>
   public UILabel HeadlineGeneric_Label;
   public Component_NGUI_UITransition HeadlineGeneric_Transitioner;

   public GameObject Egg_Bank;
   public Modal_EggBank Modal_EggBank;
   public Modal_DecisionEgg Modal_DecisionEgg;

   /// <summary>
   /// CurrentLevelReady shows exactly one of these two exit buttons, depending on whether the
   /// current level is a home area.
   /// </summary>
   public GameObject Obj_HomeArea_ExitToWorldButton;
   public GameObject Obj_NormalLevel_ExitButton;

   /// <summary>
   /// Indexed by goal UI slot. Its length sets how many slots SupportsGoal accepts, so
   /// GoalButtons_Full and GoalProgressPopups must be at least as long, since they are indexed with
   /// the same slot.
   /// </summary>
   public GameObject[] GoalButtons_Empty;
   public GameObject[] GoalButtons_Full;
   public GameObject[] GoalStarNewLabels;
   /// <summary>
   /// InitGoalProgressPopups activates every non-null entry in Awake with alpha 0, so the popups
   /// start out invisible.
   /// </summary>
   public Component_NGUI_GoalProgressPopup[] GoalProgressPopups;
   public UILabel EventMissionProgressLabel;
   /// <summary>
   /// Value stored in m_activeGoalInfoPanel when no goal info panel is open.
   /// </summary>
   private const int k_NO_ACTIVE_GOAL_PANEL = -1;
   /// <summary>
   /// One panel shared by all goal buttons. ToggleGoalInfoPanel and HideGoalInfoPanel keep its
   /// active state in step with m_activeGoalInfoPanel.
   /// </summary>
   public GameObject Universal_Goals_InfoPanel;
   public GameObject Universal_Goals_CompleteStamp;
   public GameObject GoalIcon_Container;
   public Component_NGUI_DrawnObjectIcon GoalIcon_DrawnObject;
   public UILabel Universal_Goals_GoalTitle;
   public UILabel Universal_Goals_ObjectiveCount;
   public UILabel Universal_Goals_GoalText;
   public UILabel Universal_Goals_GoalTextWide;
   public UILabel Universal_Goals_HelpText;
   public GameObject Universal_Goals_RewardContainerObj;
   public UILabel Universal_Goals_RewardItemName;
   public Component_NGUI_DrawnObjectIcon UniversalGoals_RewardIcon_DrawnObject;
   public GameObject Universal_Goals_NextGoalButton;
   public GameObject FogGoals_InfoPanel;
   public GameObject FogGoals_PremiumLand_InfoPanel;
   public UILabel FogGoals_ObjectiveCount;
   public UILabel FogGoals_GoalText;
   public UILabel FogGoals_HelpText; // Currently not used as we never add this wording for languages that do not support it, we would have to
   // create additional FogGoal UI for those languages. This is the approach we used for regular goals in the past.
   private Component_FogArea m_currentFogAreaForGoalPanel;
   public Component_NGUI_UITransition CloudDungeon_LockInfoPanel_Transitioner;

   /// <summary>
   /// Hidden together with its show/hide button until the player has won a level, and again when
   /// the level-win UI appears.
   /// </summary>
   public GameObject ObjectInforBar_Container;
   /// <summary>
   /// Kept out of the inspector because Awake fetches it from this same GameObject.
   /// </summary>
   [HideInInspector]
   public Component_ObjectInfoBar ObjectInfoBar;
   public GameObject ObjectInfoBar_ShowHideButton;

   public Component_NGUI_ModalLevelOptions Modal_LevelOptions;
   public GameObject Obj_DragonBookButton;
   public GameObject DragonBook_Pip;
   public UILabel Label_DragonBook_PipCount;

   public UIWidget BuildMenu_Container;
   public UIWidget BuildMenu_BG;
   public UIGrid BuildMenu_Grid;

   public GameObject PremiumMenu_Menu;
   public Component_NGUI_ModalBoughtGems BoughtGemsModal;

   public UIWidget ShopMenu_Container;
   public UIWidget ShopMenu_BG;
   public UIGrid ShopMenu_Grid;

   public UIWidget EggMenu_Container;
   public UIWidget EggMenu_BG;
   public UIGrid EggMenu_Grid;

   public UIWidget BringHomeMenu_Container;
   public UIGrid BringHomeMenu_Grid;
   public UILabel BringHomeMenu_SelectedObjectCount;

   public UIWidget TimedShopMenu_Container;
   public UIWidget TimedShopMenu_BG;
   public UIGrid TimedShopMenu_Grid;

   public UIWidget Win_AllTimeContainer;
   public UIWidget Win_AllScoreContainer;
   public UILabel Win_Label_FastestTime;
   public UILabel Win_Label_YourTime;
   public UILabel Win_Label_HighScore;
   public UILabel Win_Label_SpeedBonusMultiplier;
   public UILabel Win_Label_YourScore;
   public UIWidget Win_NewTimeRecordStamp;
   public UIWidget Win_NewHighScoreStamp;
   public UIWidget Win_PlayerTimeQualityStampLocator;
   public UIWidget Win_SpeedBonusQualityStampLocator;
   public UIWidget Win_PlayerScoreQualityStampLocator;

   public GameObject Win_Star_Container;
   public GameObject Win_Star1_Empty;
   public GameObject Win_Star2_Empty;
   public GameObject Win_Star3_Empty;

   public GameObject Win_Star1_Full;
   public GameObject Win_Star2_Full;
   public GameObject Win_Star3_Full;

   public GameObject DropTargetInfo;
   public Localization_TextObjectToggler DropTargetText;

   public NGUI_TomeTipDialog TomeTipWindowComponent;
   public GameObject TomeTipContainer;

   public Component_ToWinPanel ToWinPanel;
   public GameObject ToWinGoalStar;
   public GameObject ToWinGoalStar_GlowRays;

   public Component_NGUI_Button_ScrollLock ScrollLockButton;

   public Component_NGUI_ModalDailyPassConfirm Modal_DailyPassConfirm;
   public Component_NGUI_ModalCollectDailyGems Modal_CollectDailyGems;
   public GameObject DailyPassHudButton;

   public Menu_ItemsDiscovered DiscoveryMenu;
   public GameObject DiscoveryHudButtonObj;
   public HUD_Button_Discovery DiscoveryHudButton;
   public Modal_TimedBonus TimedBonusModal;
   public Component_NGUI_EventBar EventProgressBar;
   public HUD_EventButton EventButton;
   private IEnumerator reconnectionPollEnumerator;

   public GameObject GachaButton;
   public GameObject Land2TimedOfferButton;
   /// <summary>
   /// CurrentLevelReady caches its sprite, shader and color before event styling is applied, so
   /// UpdateEventUIState can restore them when the level stops being a playable event.
   /// </summary>
   public SpriteRenderer backgroundRenderer;
      public HUD_EventCountdown CountdownClock;
   public Modal_DailyQuest DailyQuestModal;
   public Component_NGUI_LevelTimer LevelTimer;
   public GameObject TimeUpBanner;
   public UILabel SkipQuestCostLabel;
   public GameObject SkipQuestPanel;
   /// <summary>
   /// Set from level data in CurrentLevelReady. It switches the exit button to the challenge exit
   /// popup and routes bring-home to the challenge victory popup.
   /// </summary>
   private bool _isChallengeLevel;
   public Modal_ProgressionDupeOffer Modal_ProgressionDupeOffer;
   /// <summary>
   /// The playable-event state that UpdateEventUIState last applied. It lets that method skip work
   /// when nothing changed and lets EventStatusChecker show the event-over popup only while event
   /// UI is up.
   /// </summary>
   private bool _isEvent;
   private Sprite _originalBackgroundSprite;
   private Shader _originalBackgroundShader;
   private Color _originalBackgroundColor;

   /// <summary>
   /// Static tint colors; the three-argument Unity Color constructor gives them an alpha of 1.
   /// </summary>
   public static Color Color_MenuItemBG_Blue = new Color(0.2930f, 0.5000f, 1.0000f);
   public static Color Color_MenuItemBG_Green = new Color(0.0740f, 1.0000f, 0.1950f);

   public Component_NGUI_UberShop UberShop;

   /// <summary>
   /// Its visibility is set in several places: on for home levels and challenge levels in
   /// CurrentLevelReady, by shop unlock in CheckHealedCellsTriggers, and off in HideNonLevelWinUI.
   /// </summary>
   public Component_NGUI_ShopButton UberShopButton;
   public Component_NGUI_ManualTimedOffer Component_NGUI_ManualTimedOffer;
   public GGCinematicController GGCinematicController;
   public Component_FirstDragonAnimation firstDragonAnim; // Attach gameobject here Component_FirstDragonAnimation.prefab

   /// <summary>
   /// Activated in Awake when assigned; an unassigned reference is skipped.
   /// </summary>
   public GameObject objectiveDisc;

   /// <summary>
   /// SetEzraHudActive tolerates a null reference, but ShowGoalBubble calls and the tap handlers
   /// use it directly, so it must be assigned wherever those paths run.
   /// </summary>
   public GGEzraHud ezraHud; // attach gameobject GGEzraHud.prefab

   /// <summary>
   /// Activated at most once per save, by CheckToShowLegendaryShowcase, which stores a flag in the
   /// database.
   /// </summary>
   public GameObject LegendaryItemsShowcase;

    #endregion

   //======================================================================================================================================
   //
   //                                                            UBER SHOP
   //
   //======================================================================================================================================


   public bool IsAnyShopShowing => ShopMenu_Container.gameObject.activeSelf ||
    BuildMenu_Container.gameObject.activeSelf ||
    EggMenu_Container.gameObject.activeSelf ||
    TimedShopMenu_Container.gameObject.activeSelf ||
      Component_NGUI_PremiumCurrencyMenu.s_menu != null && Component_NGUI_PremiumCurrencyMenu.s_menu.activeSelf;

   /// <summary>
   /// Clears the dragon book help arrow before it opens the book. The dialog is stacked over any
   /// open popup, persists, and cannot be closed by tapping outside it.
   /// </summary>
   public void ShowDragonBook()
    {
        BouncingArrow.Disable(HelpArrowTypeID.DragonBook);
      PopupManager.Show(ModalDialogDefinition.Create("ModalDragonBook_v2").SetPersist(true).SetExternalTapClose(false), PopupAdditionMode.STACK);
    }

    /// <summary>
    /// Runs a chain of gates and returns false at the first one that fails. The result is true only
    /// when the backend is available, the camp welcome tip has been shown, the friend mode
    /// requirement is met, a friend service exists, it is authenticated, the social module is on,
    /// and no camp profile has been set yet.
    /// </summary>
    private bool ShouldAutoShowCampProfileUI()
    {
        if (!GameBackendServiceUtils.IsAvailable())
        {
            return false;
        }

        // If the player has not completed the Tutorial_7, do not send them to the Edit Camp screen when they exit story dialogue.
        // They can still edit their camp by tapping their camp name.
        if (!TomeTip.TipsShownBefore.Contains("SD_CampWelcome"))
        {
            return false;
        }

        if (!GGFriendUtils.IsFriendModeRequirementMet())
        {
            return false;
        }

        // The friend service may be null, so it is checked before any call is made on it.
        ISocialModuleFriendService friendService = LorraVex.GetFriendService();
        if (friendService == null)
        {
            return false;
        }

        if (!friendService.IsAuthenticated())
        {
            return false;
        }

        if (!friendService.IsSocialModuleEnabled())
        {
            return false;
        }

        // Once a camp profile exists, the edit camp popup is no longer opened automatically.
        if (friendService.HasCampProfileBeenSet())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sets up the HUD once the current level has loaded. It must run after the level data is
    /// available, because nearly every step reads Game.Instance.CurrentLevel.Data. It starts
    /// several coroutines, and some of them run for as long as this component does.
    /// </summary>
    public void CurrentLevelReady()
    {
      bool isHomeLevel = Game.Instance.CurrentLevel.Data.IsAHomeArea;

      Obj_HomeArea_ExitToWorldButton.SetActive( isHomeLevel );
      Obj_NormalLevel_ExitButton.SetActive( !isHomeLevel );

     Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();

      // Starts out visible only in home levels; the challenge branch below and the event unlock
      // checks can turn it on later.
      UberShopButton.gameObject.SetActive(isHomeLevel);

      if (isHomeLevel)
      {
         // The timed offer object is activated before Init is called on it. In other levels it is
         // simply hidden.
         Component_NGUI_ManualTimedOffer.gameObject.SetActive(true);
         Component_NGUI_ManualTimedOffer.Init();
      }
      else
      {
         Component_NGUI_ManualTimedOffer.gameObject.SetActive(false);
      }

      if (isHomeLevel && ShouldAutoShowCampProfileUI())
      {
          PopupManager.Show(ModalDialogDefinition.Create("ModalEditCamp").SetExternalTapClose(false), PopupAdditionMode.STACK);
      }

      // The victory chest HUD stays hidden until SetUpBringHomeMenuState opens the bring-home
      // menu.
      Component_NGUI_VictoryChestsEntryButton.ShowChestHUD(false);

      if (isHomeLevel)
      {
          // Event popup polling and the moderation report check run only in home levels.
          // CheckEventPopups never exits on its own.
          StartCoroutine(CheckEventPopups());
          CheckInstogramReports();
      }

      // These three values must be cached before the forced UpdateEventUIState call below, which
      // may swap in the event backdrop; the non-event branch of that method restores them.
      _originalBackgroundSprite = backgroundRenderer.sprite;
      _originalBackgroundShader = backgroundRenderer.material.shader;
      _originalBackgroundColor = backgroundRenderer.color;
      // force is true so the full event/non-event styling is applied even if _isEvent already
      // matches, which sets up the HUD the first time.
      UpdateEventUIState(true);
      // Runs every second for the life of this component, unless the offline popup in a
      // resource-collection level ends it.
      StartCoroutine(EventStatusChecker());

      // In the home camp with a camp profile set, the banner shows the player's camp name;
      // otherwise it shows the level's own banner text.
      if (Game.InHomeCampArea && LorraVex.GetFriendService().IsSocialModuleEnabled() && LorraVex.GetFriendService().HasCampProfileBeenSet()) {
         ShowBanner(LorraVex.GetFriendService().GetMyUserModel().CampName);
      } else {
         ShowBanner(Game.Instance.CurrentLevel.Data.LevelBanner);
      }

      /* DRAGON BOOK */
      Obj_DragonBookButton.SetActive( DragonBookPip.ShouldDragonBookButtonBeVisible );
      // The pip count is refreshed only when the dragon book button is visible.
      if ( Obj_DragonBookButton.activeSelf )
      {
         DragonBookPip.ForceUpdatePIPCount();
      }
      /* END DRAGON BOOK */

      //==========================================================
      ObjectInfoBar.ClearInfo();

      // Update the display of the info bar based on what we knew about it from the previous level play, we don't necessarily want to show the info bar if it
      // was hidden in a previous level (the player expresses far less exposure to it)
      ObjectInfoBar.UpdateVisibilityOfInfoBarBasedOnCurrentState( /*playFeedback =*/ false );

      //==========================================================
      //  Camera Debug

      Label_Debug_CameraText.gameObject.SetActive( DEBUG.CameraDebugCoordsEnabled );
      Label_Debug_CameraState.gameObject.SetActive( DEBUG.CameraDebugStateEnabled );

      TryUpdateHomeStarTally();

      // Don't show this until they've unlocked the scroll lock tooltip
      if ( LevelDataManager.GetNumLevelsWon() == 0 )
      {
         // Before the first level win, the info bar, its toggle and the scroll lock button stay
         // hidden. This runs after the info bar visibility update above, so it overrides that
         // update.
         ObjectInforBar_Container.SetActive( false );
         ObjectInfoBar_ShowHideButton.SetActive( false );
         ScrollLockButton.gameObject.SetActive(false);
      }

      _isChallengeLevel = Game.Instance.CurrentLevel.Data.IsChallenge;

      if (_isChallengeLevel)
      {
         // The challenge timer starts from the level's time limit. Closing the intro popup calls
         // OnChallengeIntroClose, which leads to the countdown popup.
         Singleton<GGChallengeLevelController>.Instance.Init(Game.Instance.CurrentLevel.Data.GetChallengeV2Data().TimeLimit);
         PopupManager.Show(ModalDialogDefinition.Create("ModalChallengeIntro").SetCallbacks(null, OnChallengeIntroClose),PopupAdditionMode.STACK);

         // The shop button is forced on in challenge levels even outside home areas, where the
         // earlier line hid it.
         UberShopButton.gameObject.SetActive(true);

         // Sends the "start" step of the challenge funnel with the seconds left on the timer.
         GGAnalyticsHelper.SendChallengeFunnelEvent(Game.Instance.CurrentLevel.ID, "start",
             Singleton<GGChallengeLevelController>.Instance.TimeLeftInSeconds, MergeDragonsAppConfig.CHALLENGE_LEVELS_OPTIONAL);

      }
      else
      {
         // Outside challenges the level timer is hidden and the challenge controller is disabled.
         LevelTimer.gameObject.SetActive(false);
         Singleton<GGChallengeLevelController>.Instance.SetAsDisabled();

          // When no start tip is shown and the level is not an event level, the goal bubble
          // appears now and didShowEzraHudQuestDialog is set, so OnTomeTipFinish does not show it
          // a second time. When a tip does start, OnTomeTipFinish shows the bubble after it.
          bool tipStarted = Game.Instance.CurrentLevel.ShowLevelStartTipAndStartMusic();

          if (tipStarted == false && Game.Instance.CurrentLevel.Data.IsEventLevel == false)
          {
              var data = Game.Instance.CurrentLevel.Data;
              ezraHud.ShowGoalBubble(data.LevelCompletion_PrefabName, data.LevelCompletion_PrefabAmount);
              didShowEzraHudQuestDialog = true;
          }
      }

      // If the level is the event level check more conditions
      if (Game.Instance.CurrentLevel.Data.IsEventLevel_Type2_ScorePuzzle)
      {
         // Score-puzzle event levels only log an error here; no other setup is done for them.
         Debug.LogError("Competition events are deprecated!");
      }

      SetEzraHudActive(false);

      // The second premium land offer button starts hidden; TryToStartLandOfferChecker turns it on
      // when the config state allows.
      Land2TimedOfferButton.SetActive(false);
      StartCoroutine(TryToStartLandOfferChecker());

      Egg_Bank.GetComponent<Component_NGUI_EggBankButton>().OnLevelReady();

      // Cache setup
      int initialSize = isHomeLevel ? 32 : 16;
      // A new pool of in-world progress meters is made on every call, with 32 initial entries in
      // home levels and 16 elsewhere.
      progressBarPool = new ObjectPool(Board.InWorldUIRoot.transform,
          PrefabDB.GetPrefab("NGUI_InWorld_ProgressMeter_HealLand"), initialSize);

      if (Game.InHomeCampArea)
      {
          // In the home camp, the hype modal is shown with the player's user segments from the
          // segmentation service.
          ModalHype.Show(LorraVex.GetCRMUserSegmentationService().GetUserSegments());
      }
    }

    /// <summary>
    /// Runs when the challenge intro closes. It starts the level tip and music, then either shows
    /// the countdown at once or parks it in _waitingForTutorialComplete.
    /// </summary>
    private void OnChallengeIntroClose()
   {
      var definition = ModalDialogDefinition.Create("ModalChallengeCountdown").SetExternalTapClose(false).SetObscureScreen(false); 
      bool tipStarted = Game.Instance.CurrentLevel.ShowLevelStartTipAndStartMusic();

      // if story dialogue hasn't started yet, show the countdown popup, otherwise queue it up for after the tome tip dialog closes
      if (tipStarted == false)
      {
         PopupManager.Show(definition, PopupAdditionMode.STACK);
      }
      else
      {
         // The parked countdown is shown and cleared by OnTomeTipFinish when the story tip ends.
         _waitingForTutorialComplete = definition;
      }
   }
   /// <summary>
   /// Null when nothing is pending. It holds at most one deferred popup, and a second assignment
   /// would replace the first.
   /// </summary>
   private ModalDialogDefinition _waitingForTutorialComplete;

   /// <summary>
   /// Polls every second. It does nothing while any popup is showing, and it enqueues at most one
   /// event popup per tick in a fixed priority: upsell, double reward, teaser, then promo. Each
   /// continue skips the lower-priority checks, so a pending double-reward popup is considered only
   /// on a later tick with no popup open.
   /// </summary>
   private IEnumerator CheckEventPopups()
    {
        while (true) {
            yield return new WaitForSeconds(1.0f);
            if (ModalDialogCounter.AreAnyPopupsShowing()) {
                continue;
            }

            // UpSell Popup
            var eventSaveDataForUpSellPopup = GGEventManager.ShouldShowUpSellPopup();
            if (eventSaveDataForUpSellPopup != null) {
                PopupManager.Show(new EventRewardPopupDefinition(EventRewardPopupDefinition.Type.UPSELL, eventSaveDataForUpSellPopup).SetExternalTapClose(false),
                    PopupAdditionMode.ENQUEUE);
                continue;
            }

            // Event Double Timer Popup
            var eventSaveData = GGEventManager.ShouldShowEventDoublePopup();
            if (eventSaveData != null) {
                PopupManager.Show(new EventRewardPopupDefinition(EventRewardPopupDefinition.Type.DOUBLE_REWARD, eventSaveData).SetExternalTapClose(false),
                    PopupAdditionMode.ENQUEUE);
                continue;
            }

            // Event Sneak peek
            if (GGEventManager.ShouldShowEventTeaser())
            {
                PopupManager.Show(ModalDialogDefinition.Create("ModalEventEntry").SetExternalTapClose(false), PopupAdditionMode.ENQUEUE);
                continue;
            }

            // New Event Level Init Popup
            if (!Game.TriggeredEventEntryPopup && GGEventManager.ShouldShowEventPromo()) {
                Game.TriggeredEventEntryPopup = true;
                PopupManager.Show("ModalDialog_LiveEvent".ModalDialogDefinition().SetExternalTapClose(false), PopupAdditionMode.ENQUEUE);
            }
        }
    }

    /// <summary>
    /// Shows at most one moderation popup, and none once the user state reports it has been
    /// informed. A warning takes precedence over a ban: it drops any queued FriendHub popup and
    /// replaces the current popup. A ban or permanent ban notice is stacked instead.
    /// </summary>
    private async void CheckInstogramReports()
    {
      IInstogramService instogramService = LorraVex.GetInstogramService();
      UserStateData userState = instogramService.GetUserState();

      // NO STATUS
      if (userState.IsClear())
      {
         return;
      }

      if (userState.IsWarned() && !userState.IsInformed())
      {
         PopupManager.RemoveFromQueue("FriendHub");
         PopupManager.Show(new ModalReportReceivedDefinition(userState), PopupAdditionMode.REPLACE);
      }
      else if ((userState.IsBanned() || userState.IsBannedPermanently()) && !userState.IsInformed())
      {
         PopupManager.Show(new ModalBanReceivedDefinition(userState), PopupAdditionMode.STACK);
      }
  }

   /// <summary>
   /// Has effect only in challenge levels. The buy-time popup routes purchase and cancel to the
   /// challenge controller, and the "add_time" funnel step is sent.
   /// </summary>
   public void ShowBuyTimePopup()
   {
      if (_isChallengeLevel)
      {
         var definition = ModalDialogDefinition.Create("ModalBuyTime").SetCallbacks(Singleton<GGChallengeLevelController>.Instance.OnExtraTimePurchased, Singleton<GGChallengeLevelController>.Instance.OnExtraTimeCancelled)
             .SetExternalTapClose(false);
         PopupManager.Show(definition, PopupAdditionMode.STACK);

         GGAnalyticsHelper.SendChallengeFunnelEvent(Game.Instance.CurrentLevel.ID, "add_time",
             Singleton<GGChallengeLevelController>.Instance.TimeLeftInSeconds, MergeDragonsAppConfig.CHALLENGE_LEVELS_OPTIONAL);
      }
   }

   /// <summary>
   /// Offers three choices (buy items, get more time, exit anyway), removes any queued challenge
   /// countdown, and records the "stuck" funnel step.
   /// </summary>
   public void ShowChallengeExit()
   {
      PopupManager.Show(new ChallengeExitDefinition(OnBuyItemsClicked_ChallengeExit, OnGetMoreTimeClicked_ChallengeExit, ExitAnyway), PopupAdditionMode.STACK);
      PopupManager.RemoveFromQueue("ModalChallengeCountdown");
      GGAnalyticsHelper.SendChallengeFunnelEvent(Game.Instance.CurrentLevel.ID, "stuck",
          Singleton<GGChallengeLevelController>.Instance.TimeLeftInSeconds, MergeDragonsAppConfig.CHALLENGE_LEVELS_OPTIONAL);
   }
   
   private void OnGetMoreTimeClicked_ChallengeExit()
   {
      ShowBuyTimePopup();
   }

   private void OnBuyItemsClicked_ChallengeExit()
   {
      ShowUberShop();
   }

   /// <summary>
   /// Passing true makes LevelOptionsButtonClicked open the level options instead of sending the
   /// player back into ShowChallengeExit.
   /// </summary>
   private void ExitAnyway()
   {
      LevelOptionsButtonClicked(true);
   }

    /// <summary>
    /// False when there is no current event. The comparison is strict, so with a threshold of 10
    /// the shop unlocks at 11 healed cells, not at 10.
    /// </summary>
    public static bool IsShopUnlocked()
    {
        if (GGEventManager.GetCurrentEvent() == null) {
            return false;
        }

        return Singleton<Board>.Instance.GetHealedCellCount() >
               GGEventManager.GetCurrentEvent().GetShopUnlockThreshold();
    }

    /// <summary>
    /// Needs both a current event and a current timed offer. The threshold is counted from the
    /// initial healed cell count: with 40 initial and a threshold of 5, the result turns true at 45
    /// healed cells.
    /// </summary>
    public static bool ShouldEventNotificationShow()
    {
        if (GGEventManager.GetCurrentEvent() == null) {
            return false;
        }

        if (GGTimedEventOfferManager.GetCurrentOffer() == null) {
            return false;
        }

        return Singleton<Board>.Instance.GetHealedCellCount() >=
               Singleton<Board>.Instance.GetInitialHealedCellCount() + GGEventManager.GetCurrentEvent().GetOfferNotificationThreshold();
    }

    /// <summary>
    /// Uses m_activeGoalInfoPanel as the goal index, so a goal panel must be open when this runs. A
    /// goal that cannot be skipped is ignored. Otherwise the premium cost is charged before Skip is
    /// called, or the not-enough-premium dialog is shown when the player cannot afford it.
    /// </summary>
    public void SkipQuest()
    {
        Goal currentGoal =
            Game.Instance.CurrentLevel.Data.ActiveStarGoals[this.m_activeGoalInfoPanel];
        if (!currentGoal.CanPayToSkip)
        {
            return;
        }

        if (Currencies.CanAfford(CurrencyID.Premium, currentGoal.SkipCostGems))
        {
            Currencies.Charge(CurrencyID.Premium, currentGoal.SkipCostGems,
                EnumEconSpendType.SKIP_GOAL, default(MatchObjectDefinition), -1, currentGoal.LocalID, currentGoal.GoalType.ToString());
            currentGoal.Skip();
        }
        else
        {
            Currencies.ShowNotEnoughPremiumCurrency(false);
        }
    }

    /// <summary>
    /// When the goal shown in the open panel is complete, this plays a celebration sound, advances
    /// any goal chains, refreshes active goals, and resets every goal button state. The panel is
    /// hidden in either case.
    /// </summary>
    public void OnNextQuestClick()
    {
        LevelData levelData = Game.Instance.CurrentLevel.Data;
        Goal currentGoal = levelData.ActiveStarGoals[this.m_activeGoalInfoPanel];
        if (currentGoal.Complete)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ShortCelebration_1);
            levelData.TryUpdateActiveGoalSetIfChainsExist();
            GoalManager.RefreshActiveGoals();

            // The loop reads ActiveStarGoals again after the refresh, because advancing a chain
            // can change the goals in the set.
            for (int index = 0; index < levelData.ActiveStarGoals.Count; ++index)
            {
                GoalManager.SetGoalButtonState(index, levelData.ActiveStarGoals[index]);
            }
        }
        HideGoalInfoPanel();
    }
   //======================================================================================================================================
   //
   //                                                            GACHA SHOP
   //
   //======================================================================================================================================

    public static bool IsGachaUnlocked()
    {
        // Gacha needs a current event and a gacha definition before either threshold is checked.
        if (GGEventManager.GetCurrentEvent() == null) {
            return false;
        }

        if (GGGachaManager.GetGachaDefinition() == null) {
            return false;
        }

        // A positive healed-cell threshold takes precedence, and the progress threshold is then
        // ignored: with a threshold of 20, gacha unlocks at 21 healed cells.
        if (GGEventManager.GetCurrentEvent().GetGachaUnlockThreshold() > 0) {
            return Singleton<Board>.Instance.GetHealedCellCount() >
                   GGEventManager.GetCurrentEvent().GetGachaUnlockThreshold();
        }

        // Otherwise event progress must exceed a positive progress threshold. When both thresholds
        // are zero, gacha stays locked.
        return GGEventManager.GetCurrentEvent().GetGachaProgressUnlockThreshold() > 0
               && GGEventManager.GetEventSaveDataForCurrentEvent().m_eventProgress > GGEventManager.GetCurrentEvent().GetGachaProgressUnlockThreshold();
    }

    /// <summary>
    /// Called from EventStatusChecker while the player is in a playable event level. isInitialSetup
    /// suppresses the automatic gacha opening on the first check, so a gacha that was already
    /// unlocked is not opened on level entry.
    /// </summary>
    private void CheckHealedCellsTriggers(bool isInitialSetup = false)
    {
        // Shop Unlock Check
        UberShopButton.gameObject.SetActive(IsShopUnlocked());

        // Gacha Unlock Check
        bool wasGachaButtonActive = GachaButton.activeSelf;
        GachaButton.SetActive(IsGachaUnlocked());
        // wasGachaButtonActive is read before SetActive, so this detects the moment of unlock.
        // Opening gacha returns early, which leaves the offer notification check for a later call.
        if (!wasGachaButtonActive && IsGachaUnlocked() && !isInitialSetup) {
            OpenGacha();
            return;
        }

        // Event Offer Notification Check
        if (!GGTimedEventOfferManager.CurrentOfferShown && ShouldEventNotificationShow()) {
            // The timed offer popup is shown only while CurrentOfferShown is false and the
            // healed-cell notification threshold is met.
            PopupManager.Show("ModalTimedOffer", PopupAdditionMode.STACK);
        }

    }

    /// <summary>
    /// Works only in home areas. Each second, the button follows whether PREMIUM_LAND_2_STATE
    /// equals 3. Once land 2 has been bought, the button is hidden and the coroutine ends for good.
    /// </summary>
    private IEnumerator TryToStartLandOfferChecker()
    {
        if (!Game.InAHomeArea) {
            yield break;
        }

        while(true) {
            yield return new WaitForSeconds(1.0f);

            if (ShopSaveManager.DidPurchasePremiumLand2) {
                Land2TimedOfferButton.SetActive(false);
                yield break;
            }

            var active = MergeDragonsAppConfig.PREMIUM_LAND_2_STATE == 3;
            // SetActive is called only when the wanted state differs from the current one.
            if (active != Land2TimedOfferButton.activeSelf) {
                Land2TimedOfferButton.SetActive(active);
            }
        }
    }
    //======================================================================================================================================
    //
    //                                                            GOAL SYSTEM
    //
    //======================================================================================================================================

    #region GOAL_SYSTEM

    #region INIT

   private int m_activeGoalInfoPanel = -1;
   /// <summary>
   /// True until EventStatusChecker's first healed-cell check, which is passed as isInitialSetup.
   /// </summary>
   private bool _initialCheck = true;

   /// <summary>
   /// Fetches the info bar component that CurrentLevelReady and ObjectInfoActionButtonClicked rely
   /// on, and hides the popups before anything shows them.
   /// </summary>
   private void Awake()
   {
      ObjectInfoBar = GetComponent<Component_ObjectInfoBar>();
      InitGoalProgressPopups();


      if (objectiveDisc != null) objectiveDisc.gameObject.SetActive(true);
      SetEzraHudActive(false);
   }

   /// <summary>
   /// A missing ezraHud is skipped rather than dereferenced.
   /// </summary>
   private void SetEzraHudActive(bool isActive)
   {
      if (ezraHud != null) { ezraHud.gameObject.SetActive(isActive); }
   }

   #endregion

   /// <summary>
   /// While an event exists, each tick runs the healed-cell triggers in a playable event level,
   /// shows the event-over popup when the event finished while event UI was up, and handles the
   /// offline case. The one-second wait also runs when there is no event, so polling continues.
   /// </summary>
   private IEnumerator EventStatusChecker()
   {
        while (true) {
            var currentEvent = GGEventManager.GetCurrentEvent();
            if (currentEvent != null) {
                // Check if our healed cells gave us more features
                if (GGEventManager.IsPlayerInEventLevelAndEventIsPlayable(Game.Instance.CurrentLevel.ID)) {
                    CheckHealedCellsTriggers(_initialCheck);
                    _initialCheck = false;
                }

                // Check if event is over
                if (_isEvent && currentEvent.GetEventState() == GGEventDefinition.EventState.Finished) {
                    GGAnalyticsHelper.SendEventFunnelEvent(currentEvent.GetEventName(), "over");
                    var eventOverPopup = 
                        ModalGeneric1ButtonDefinition.Presets.Simple1Button(string.Format(ScriptLocalization.Script.Event_Title, currentEvent.EventName),
                            ScriptLocalization.Script.Event_Event_Over_Popup_Desc,
                            ScriptLocalization.Script.Button_Okay, true);
                    // The event-over popup's OK button loads the world map unless the current
                    // level's event type is NONE.
                    var eventType = Game.Instance.CurrentLevel?.Data?.EventType;
                    if (eventType != EventTypeID.NONE || eventType == null) {
                        eventOverPopup.CloseCallback = Game.Instance.Request_LoadWorldMap;
                    }
                    PopupManager.Show(eventOverPopup, PopupAdditionMode.STACK);
                }

                // If player is online, let them know it's not reducing movements if they're in Resource Collection event level
                if (Game.Instance.CurrentLevel?.Data?.IsEventLevel_Type1_ResourceCollection == true && LorraVex.GetTimerService().isDirty) {
                    // In a resource-collection event level, when the timer service reports
                    // isDirty, the popup sends the player to the world map and the coroutine ends.
                    // After that, no more event status checks run in this level.
                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(string.Format(ScriptLocalization.Script.Event_Title, currentEvent.EventName),
                        ScriptLocalization.Script.Event_Offline_Popup_Desc,
                        ScriptLocalization.Script.Button_Okay, true, Game.Instance.Request_LoadWorldMap),
                        PopupAdditionMode.STACK);
                    GGAnalyticsHelper.SendEventFunnelEvent(currentEvent.GetEventName(), "offline");
                    yield break;
                }
                else {
                    // The UI state is refreshed only when the offline branch above was not taken.
                    UpdateEventUIState();
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
   }

   /// <summary>
   /// Returns early unless the playable-event state changed or force is set. It then shows or hides
   /// the event widgets, applies or restores the background, and records the new state in _isEvent.
   /// </summary>
   private void UpdateEventUIState(bool force = false)
    {
        var isEventNow = GGEventManager.IsPlayerInEventLevelAndEventIsPlayable(Game.Instance.CurrentLevel.ID);
        if ( _isEvent == isEventNow && !force ) {
            return;
        }

        // Gacha was updated to get rect properly. Also, the GachaButton is anchored by default for some reason, this hack can probably be removed one day.
        UISprite gachaButtonAnchoredBg = GachaButton.GetComponent<UISprite>();
        // In home areas, when the gacha sprite is anchored, its bottom and top anchor offsets are
        // set to 85 and 185, which gives a band 100 units tall.
        if (gachaButtonAnchoredBg != null && gachaButtonAnchoredBg.isAnchored && Game.InAHomeArea) {
            gachaButtonAnchoredBg.bottomAnchor.absolute = 85;
            gachaButtonAnchoredBg.topAnchor.absolute = 185;
        }

        // Update state var
        _isEvent = isEventNow;

        // Event Progress Bar
        EventProgressBar.gameObject.SetActive(isEventNow);

        // The level reset button is disabled while a playable event is running.
        Modal_LevelOptions.SetResetButtonEnabled(!isEventNow);
        // The gacha button follows the event state here; CheckHealedCellsTriggers may later set it
        // again by unlock.
        GachaButton.SetActive(isEventNow);
        CountdownClock.gameObject.SetActive(isEventNow);

        // Energy/Chalice
        Obj_ChalicesEnergy.gameObject.SetActive(!isEventNow);

        // Star Goal
        ToWinGoalStar.SetActive(Game.Instance.CurrentLevel.Data.HasWinCondition && !isEventNow);

        // Score - we may want to add this back at some later stage
        ScoreLabel.gameObject.SetActive(!isEventNow);

        if (isEventNow) {
            var currentEvent = GGEventManager.GetCurrentEvent();
            var eventBackgroundSpriteName = currentEvent.GetEventBackdropSpriteName();
            if (!string.IsNullOrEmpty(eventBackgroundSpriteName)) {
                // The backdrop sprite loads asynchronously. The callback checks both the sprite
                // and the renderer, because it may run after this HUD is gone.
                PrefabDB.GetPrefabAsync<Sprite>(eventBackgroundSpriteName, (Sprite spriteAsset) => {
                    if (spriteAsset != null && backgroundRenderer != null) {
                        backgroundRenderer.sprite = spriteAsset;
                    }
                });
            }

            // The shade is an HTML color string. The HSV shader is swapped in only when the string
            // parses.
            var shade = currentEvent.GetEventBackdropShade();
            if (shade != null) {
                if (ColorUtility.TryParseHtmlString(shade, out var color)) {
                    backgroundRenderer.material.shader = Shader.Find("Custom/Color to HSV");
                }

                backgroundRenderer.color = color;
            }

            // Add event to the list of event level started so we don't send event starting analytics due to resets for example
            if (!GGEventManager.HasEventBeenStarted(currentEvent)) {
                GGEventManager.AddLevelToStartedList(currentEvent);
            }

            // This funnel step is sent every time the event branch runs, including the forced call
            // from CurrentLevelReady.
            GGAnalyticsHelper.SendEventFunnelEvent(GGEventManager.GetCurrentEvent().GetEventName(), "success");

            EventProgressBar.SetEventCurrencyIcon(currentEvent);
            GGEventManager.RefreshEventUI();
        }

        else if (backgroundRenderer != null)
        {
            // Restores the values cached in CurrentLevelReady.
            backgroundRenderer.sprite = _originalBackgroundSprite;
            backgroundRenderer.material.shader = _originalBackgroundShader;
            backgroundRenderer.color = _originalBackgroundColor;
        }
   }

   /// <summary>
   /// Does nothing without a current event. When the timer service is dirty, it shows the offline
   /// popup and stops. Otherwise it logs the click and opens a popup that matches the event state;
   /// any other state gets only the click analytics.
   /// </summary>
   public void EventButtonClicked()
    {
        var gameEvent = GGEventManager.GetCurrentEvent();
        if (gameEvent == null) {
            return;
        }

        if (LorraVex.GetTimerService().isDirty) {
            PopupManager.Show(
                ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    string.Format(ScriptLocalization.Script.Event_Title,
                        gameEvent.EventName),
                    ScriptLocalization.Script.Event_Offline_Popup_Desc,
                    ScriptLocalization.Script.Button_Okay),
                PopupAdditionMode.STACK);
            return;
        }

        GGAnalyticsHelper.SendEventFunnelEvent(gameEvent.GetEventName(), "click");
        switch (gameEvent.GetEventState()) {
            case GGEventDefinition.EventState.Countdown:
                GGAnalyticsHelper.SendEventFunnelEvent(gameEvent.GetEventName(), "pre_event");
                PopupManager.Show("ModalEventEntry".ModalDialogDefinition().SetExternalTapClose(false), PopupAdditionMode.STACK);
                break;
            case GGEventDefinition.EventState.Live:
                // Setting this flag also stops CheckEventPopups from showing the promo
                // automatically.
                Game.TriggeredEventEntryPopup = true;
                PopupManager.Show("ModalDialog_LiveEvent".ModalDialogDefinition().SetExternalTapClose(false), PopupAdditionMode.STACK);
                break;
            case GGEventDefinition.EventState.Finished:
                GGAnalyticsHelper.SendEventFunnelEvent(gameEvent.GetEventName(), "over");
                PopupManager.Show(
                    ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                        string.Format(ScriptLocalization.Script.Event_Title,
                            gameEvent.EventName),
                        ScriptLocalization.Script.Event_Event_Over_Popup_Desc,
                        ScriptLocalization.Script.Button_Okay),
                    PopupAdditionMode.STACK);
                break;
        }
    }

    /// <summary>
    /// Marks remote time dirty on both pause and resume. That flag drives the offline popups in
    /// EventButtonClicked, ToggleEventInfoPanel and EventStatusChecker. On resume it also asks for
    /// a remote time update and starts a coroutine that refetches event data.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        LorraVex.GetTimerService().MarkRemoteTimeDirty();
        if (!pauseStatus) {
            LorraVex.GetTimerService().UpdateRemoteTime();
            StartCoroutine(GGEventManager.WaitAndFetchEventData());
        }
    }

    public void OpenGacha()
   {
      PopupManager.Show("ModalGachaShop", PopupAdditionMode.STACK);
   }

   /// <summary>
   /// Null entries in GoalProgressPopups are skipped.
   /// </summary>
   private void InitGoalProgressPopups()
   {
      foreach( var popup in GoalProgressPopups )
      {
         if ( popup == null )
         {
            continue;
         }
         popup.gameObject.SetActive(true);  // Temporarily active to get the alpha
         popup.GetComponent<UIWidget>().alpha = 0;
      }
   }

   #region EVENTS

   public void Event_WorldMapButtonClicked()
   {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "124");

        GGAnalyticsHelper.SendUIEvent( "InLevel", "WorldMapButton" );
        // The current level is recorded for the Android back path before the world map load is
        // requested.
        AndroidBackPathItem.AddLevel(Game.Instance.CurrentLevel.Data.LevelID);
        Game.Instance.Request_LoadWorldMap();
   }

   /// <summary>
   /// In a challenge level, unless the player already turned down the challenge purchase, the
   /// challenge exit popup opens instead of the level options. ExitAnyway passes true to get past
   /// this.
   /// </summary>
   public void LevelOptionsButtonClicked(bool challengePurchaseRejected = false)
   {
       gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "100");

        
      if(_isChallengeLevel && !challengePurchaseRejected)
      {
         ShowChallengeExit();
         return;
      }


      GGAnalyticsHelper.SendUIEvent( "InLevel", "LevelOptionsButton" );

      BouncingArrow.Disable( HelpArrowTypeID.ExitLevel );

      Modal_LevelOptions.Show();
   }

   public void DevConsoleButtonClicked()
   {
      GGAnalyticsHelper.SendUIEvent( "InLevel", "DevConsoleButton" );

      // Only sets the static flag that asks the developer console to show.
      DeveloperConsole.ShowConsoleButtonPressed = true;
   }

   public void ObjectInfoActionButtonClicked()
   {
      GGAnalyticsHelper.SendUIEvent( "InLevel", "ObjectInfo" );

      ObjectInfoBar.TryTriggerObjectAction();
   }

   /// <summary>
   /// Always opens the live event dialog rather than hiding one. It returns early with no event or
   /// no level data. The offline popup is shown only outside resource-collection levels, and it
   /// replaces the dialog.
   /// </summary>
   public void ToggleEventInfoPanel()
   {
        GGAnalyticsHelper.SendUIEvent( "event", "event_info" );

        GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
        LevelData currentLevelData = Game.Instance.CurrentLevel?.Data;
        if (currentEvent == null || currentLevelData == null) {
            return;
        }

        if (LorraVex.GetTimerService().isDirty && !currentLevelData.IsEventLevel_Type1_ResourceCollection) {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                string.Format(ScriptLocalization.Script.Event_Title,
                    currentEvent.EventName),
                ScriptLocalization.Script.Event_Offline_Popup_Desc,
                ScriptLocalization.Script.Button_Okay, true),
                PopupAdditionMode.STACK);
            return;
        }
        
        PopupManager.Show("ModalDialog_LiveEvent".ModalDialogDefinition().SetExternalTapClose(false), PopupAdditionMode.STACK);
   }

    /// <summary>
    /// The three goal buttons map to panel indices 0, 1 and 2.
    /// </summary>
    public void Goal1_InfoPanelToggle()
    {
       gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "125");
       ToggleGoalInfoPanel(0);
    }

    public void Goal2_InfoPanelToggle()
    {
       gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "126");
       ToggleGoalInfoPanel(1);
    }

    public void Goal3_InfoPanelToggle()
    {
       gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "127");
       ToggleGoalInfoPanel(2);
    }

   /// <summary>
   /// Tapping the open goal closes the panel. Tapping another goal switches the content without
   /// closing: with panel 0 open, tapping goal 1 sets the index to 1, refreshes the text, and keeps
   /// the panel visible. Opening also hides the to-win panel, so the two never show together.
   /// </summary>
   public void ToggleGoalInfoPanel( int index )
   {
      if(m_activeGoalInfoPanel == index)
      {
         m_activeGoalInfoPanel = k_NO_ACTIVE_GOAL_PANEL;
         Universal_Goals_InfoPanel.SetActive( false );
      }
      else
      {
         m_activeGoalInfoPanel = index;
         GoalManager.SetGoalInfoPanelTextAndState( index );
         Universal_Goals_InfoPanel.SetActive( true );
         Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random );
         ToWinPanel.Hide();
      }
   }

   /// <summary>
   /// Opens the fog goal panel if it is closed. If it is already open for the stored fog area, it
   /// returns without changes. Otherwise it rewrites the goal text and count from the area's goal.
   /// </summary>
   public void TryShowFogGoalInfoPanel( Component_FogArea fogArea )
   {
      if ( FogGoals_InfoPanel.activeSelf == false )
      {
         FogGoals_InfoPanel.SetActive( true );
      }
      else if ( m_currentFogAreaForGoalPanel == fogArea )
      {
         return;
      }

      FogGoals_GoalText.text = fogArea.m_fogGoal.Text;
      FogGoals_ObjectiveCount.text = fogArea.m_fogGoal.CountLabelText;
      
   }

   /// <summary>
   /// Works only in a home area with a premium fog area present. The fog is cleared first, then a
   /// claim event is sent whose payload serializes to a one-entry object mapping "rewards" to the
   /// pack's UnityID.
   /// </summary>
   public void CompletePremiumLandPurchase()
   {
      if (Game.InAHomeArea)
      {
         Component_FogArea premiumFogArea = Board.Instance.m_fogMap.GetPremiumFogArea();
         if ( premiumFogArea != null )
         {
            premiumFogArea.Unfog();
            PremiumCurrencyPackDefinition def = PremiumCurrencyPackDefinition.GetPremiumLandDefinition();
            Dictionary<string, string> rewards = new Dictionary<string, string>();
            rewards.Add("rewards", def.UnityID);
            GGAnalyticsHelper.SendClaimIAPEvent(def.UnityID, GGJson.Serialize(rewards));
         }
      }
   }

   /// <summary>
   /// Same flow as CompletePremiumLandPurchase, for the second premium fog area and its pack
   /// definition.
   /// </summary>
   public void CompletePremiumLandPurchase2()
   {
      if (Game.InAHomeArea)
      {
         Component_FogArea premiumFogArea2 = Board.Instance.m_fogMap.GetPremiumFogArea2();
         if ( premiumFogArea2 != null )
         {
            premiumFogArea2.Unfog();
            PremiumCurrencyPackDefinition def = PremiumCurrencyPackDefinition.GetPremiumLand2Definition();
            Dictionary<string, string> rewards = new Dictionary<string, string>();
            rewards.Add("rewards", def.UnityID);
            GGAnalyticsHelper.SendClaimIAPEvent(def.SaveID, GGJson.Serialize(rewards));
         }
      }
   }

   /// <summary>
   /// Same flow as CompletePremiumLandPurchase, for the third premium fog area and its pack
   /// definition.
   /// </summary>
   public void CompletePremiumLandPurchase3()
   {
      if (Game.InAHomeArea)
      {
         Component_FogArea premiumFogArea3 = Board.Instance.m_fogMap.GetPremiumFogArea3();

         if ( premiumFogArea3 != null )
         {
            premiumFogArea3.Unfog();
            PremiumCurrencyPackDefinition def = PremiumCurrencyPackDefinition.GetPremiumLand3Definition();
            Dictionary<string, string> rewards = new Dictionary<string, string>();
            rewards.Add("rewards", def.UnityID);
            GGAnalyticsHelper.SendClaimIAPEvent(def.UnityID, GGJson.Serialize(rewards));
         }
      }
   }

   /// <summary>
   /// Ignored while the premium land panel is already visible, so a second tap does not re-open it
   /// or replay the sound.
   /// </summary>
   public void TryShowPremiumLandFogGoalInfoPanel( bool isGoalComplete, string premiumLandId )
   {
      if ( FogGoals_PremiumLand_InfoPanel.activeSelf == false )
      {
         FogGoals_PremiumLand_InfoPanel.GetComponent<Component_NGUI_PremiumLand>().ShowForPremiumLandId(premiumLandId, isGoalComplete);
         Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random );
      }
   }

    /// <summary>
    /// Same guard as TryShowPremiumLandFogGoalInfoPanel, with the land id fixed to
    /// "premium_land_2".
    /// </summary>
    public void ShowPremiumLand2TimedOffer(bool isGoalComplete)
    {
       if ( FogGoals_PremiumLand_InfoPanel.activeSelf == false )
       {
          FogGoals_PremiumLand_InfoPanel.GetComponent<Component_NGUI_PremiumLand>().ShowForPremiumLandId("premium_land_2", isGoalComplete);
          Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random );
       }
    }

   public void FogGoalInfoPanelClicked()
   {
      FogGoals_InfoPanel.SetActive( false );
   }

   /// <summary>
   /// Does nothing when no goal panel is open.
   /// </summary>
   public void GoalInfoPanelClicked()
   {
      if( m_activeGoalInfoPanel == k_NO_ACTIVE_GOAL_PANEL )
      {
         return;
      }

      HideGoalInfoPanel();
   }

   /// <summary>
   /// Toggles only when a different index is requested, so it never closes a panel that is already
   /// showing.
   /// </summary>
   public void ShowGoalInfoPanel(int index)
   {
      if(this.m_activeGoalInfoPanel != index)
      {
         this.ToggleGoalInfoPanel(index);
      }
   }

   /// <summary>
   /// The index is reset only when the panel was actually visible.
   /// </summary>
   public void HideGoalInfoPanel()
   {
      if(Universal_Goals_InfoPanel.activeSelf)
      {
            Universal_Goals_InfoPanel.SetActive(false);
          m_activeGoalInfoPanel = k_NO_ACTIVE_GOAL_PANEL;
      }
   }

   public void OnEzraButtonTapped()
   {
      ezraHud.PlayRandomSound(GGEzraHud.Expression.Happy);
      ToWinGoal_InfoPanelToggle();
   }

    /// <summary>
    /// Dismisses the Ezra goal bubble first, then flips the to-win panel based on whether it is
    /// currently active.
    /// </summary>
    public void ToWinGoal_InfoPanelToggle()
    {
       gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "101");

        if (ezraHud.goalBubble.gameObject.activeSelf)
        {
            ezraHud.goalBubble.gameObject.SetActive(false);
        }

       if (ToWinPanel.gameObject.activeSelf)
       {
          ToWinPanel.Hide();
       }
       else
       {
          ToWinPanel.Show();
       }
    }

   /// <summary>
   /// An open goal panel is closed by toggling its own index, which keeps the goal and to-win
   /// panels exclusive, and then the to-win panel is shown.
   /// </summary>
   public void ShowToWinInfoPanel()
   {
      if (m_activeGoalInfoPanel != k_NO_ACTIVE_GOAL_PANEL)
      {
         ToggleGoalInfoPanel(m_activeGoalInfoPanel);
      }
      ToWinPanel.Show();
   }

   public void HideToWinInfoPanel()
   {
      ToWinPanel.Hide();
   }

   /// <summary>
   /// Accepts indices below the length of GoalButtons_Empty: with 3 buttons, indices 0 to 2 pass
   /// and 3 fails.
   /// </summary>
   public bool SupportsGoal( int goalUIIndex )
   {
      if ( GoalButtons_Empty.Length >= goalUIIndex + 1 )
      {
         return true;
      }

      return false;
   }

   /// <summary>
   /// Unsupported slots are ignored, and feedback is played only when the caller asks for it.
   /// </summary>
   public void GoalProgressedButNotComplete( int uiIndex, bool playProgressFeedback, Goal goal )
   {
      if ( SupportsGoal( uiIndex ) == false )
      {
         return;
      }

      if ( playProgressFeedback )
      {
         StartCoroutine( Pause_ActivateGoalProgressed_Feedback( uiIndex, goal ) );
      }
   }

   /// <summary>
   /// After 1.5 seconds this refreshes the open panel if it shows this goal, then shows the
   /// progress popup, plays the sound, and spawns particles on the empty button. A null goal skips
   /// all of it.
   /// </summary>
   private IEnumerator Pause_ActivateGoalProgressed_Feedback( int uiIndex, Goal goal )
   {
      yield return new WaitForSeconds( 1.5f );

      if ( goal != null )
      {
         if ( m_activeGoalInfoPanel == uiIndex )
         {
            GoalManager.SetGoalInfoPanelTextAndState( uiIndex );
         }

         GoalProgressPopups[ uiIndex ].Show( goal.CountLabelText, goal.Complete);
         Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_QuestProgressed );

         Globals.CreateUIParticles( "ParticleRoot_GoalProgressUI", GoalButtons_Empty[ uiIndex ] );
      }
   }

   /// <summary>
   /// Starts two timers from the same delay: completion feedback after delay, and the star retally
   /// after twice that. With delay 1, feedback comes at 1 s and the retally at 2 s.
   /// </summary>
   public void CompleteGoal( int uiIndex, Goal goal, float delay )
   {
      if ( SupportsGoal( uiIndex ) == false )
      {
         return;
      }

      StartCoroutine( Pause_ActivateGoalCompleteFeedback( uiIndex, goal, delay ) );
      StartCoroutine( Event_RetallyTotalStarCount( delay * 2 ) );
   }

   /// <summary>
   /// The button swap and completion effects are skipped once the level state is Complete, but the
   /// reward drop and home star tally still run. With delay 1, a reward prefab and a home area,
   /// feedback comes at 1 s, the drop at 2.5 s and the tally update at 4 s.
   /// </summary>
   private IEnumerator Pause_ActivateGoalCompleteFeedback( int uiIndex, Goal goal, float delay )
   {
      yield return new WaitForSeconds( delay );

      if ( goal != null )
      {
         if ( Game.Instance.CurrentLevel.State != LevelStateID.Complete )
         {
            GoalButtons_Full[ uiIndex ].SetActive( true );
            GoalButtons_Empty[ uiIndex ].SetActive( false );
            if ( m_activeGoalInfoPanel == uiIndex )
            {
               GoalManager.SetGoalInfoPanelTextAndState( uiIndex );
            }

            GoalProgressPopups[uiIndex].Show(goal.CountLabelText, goal.Complete);
            Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_QuestComplete );

            Globals.CreateUIParticles( "ParticleRoot_GoalCompleteUI", GoalButtons_Full[ uiIndex ] );
         }

         if(!String.IsNullOrEmpty(Game.Instance.CurrentLevel.Data.GoalRewardPrefab))
         {
            yield return new WaitForSeconds( 1.5f );

            goal.DropReward();            
         }

         if ( Game.InAHomeArea )
         {
            yield return new WaitForSeconds( 1.5f );

            TryUpdateHomeStarTally( /*playFeedback =*/ true );
         }
      }
   }

    #endregion EVENTS

    #endregion GOAL_SYSTEM

    //======================================================================================================================================
    //
    //                                                                  BRING HOME MENU
    //
    //======================================================================================================================================

    #region BRING_HOME_MENU

    public static void SetUpBringHomeMenuState()
   {
      // Static, so it reaches the live HUD through the singleton. There are three outcomes:
      // challenge levels replace the current popup with the challenge victory popup; levels with
      // unlocked pick-and-choose rewards open the bring-home menu and chest HUD; all others finish
      // the bring-home step at once.
      Singleton<InLevel_UIEventHandler>.Instance.Headline_LevelCompleteBanner.SetActive(false);
      
      if (Singleton<InLevel_UIEventHandler>.Instance._isChallengeLevel)
      {
         PopupManager.Show(ModalDialogDefinition.Create("ModalChallengeVictory").SetExternalTapClose(false), PopupAdditionMode.REPLACE);
      }
      else if ( ShouldShowBringHomeMenu() == true )
      {
         Component_NGUI_BringHomeMenu.TriggerBringHomeMenu();
         Component_NGUI_VictoryChestsEntryButton.ShowChestHUD(true);
      }
      else
      {
         Game.Instance.CurrentLevel.BringHomeMenuDone();
      }
   }

   /// <summary>
   /// True only when the level offers pick-and-choose rewards and LevelDataManager reports rewards
   /// as unlocked.
   /// </summary>
   private static bool ShouldShowBringHomeMenu()
   {
      // current level has no pick&choose rewards
      if (Game.Instance.CurrentLevel.Data.HasPickAndChooseRewards == false )
      {
         return false;
      }
      
      return LevelDataManager.UnlockedRewardsYet();
   }

   /// <summary>
   /// With no save data, the world loot button's reward count is set to -1. Otherwise the count is
   /// the number of drawn objects, the level is marked as saved, and the data is written. Purchase
   /// tracking and hiding the menu both happen before the level is told the bring-home step is
   /// done.
   /// </summary>
   public void DoneWithBringHomeMenuClicked()
   {
      GGAnalyticsHelper.SendUIEvent( "BringHomeMenu", "DoneWithBringHomeMenu" );

      SaveData_BringHome saveDataObject = Component_NGUI_BringHomeMenu.GetSaveDataObject();
      if ( saveDataObject == null )
      {
         Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = -1;
      }
      else
      {
         Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = saveDataObject.m_drawnObjectsData.Count;
         Game.Instance.CurrentLevel.RewardsSavedToFile = true;
         GGSaveLoad.SaveBringHomeData( saveDataObject );
      }
      
      Component_NGUI_BringHomeMenu.TrackSelectedPurchases();
      Component_NGUI_BringHomeMenu.HideMenu();

      Game.Instance.CurrentLevel.BringHomeMenuDone();
   }

   #endregion BRING_HOME_MENU

   /// <summary>
   /// Hides every HUD element that should not appear over the level-win screen. The discuss button
   /// and event button are touched only when they exist, and every goal button, empty and full, is
   /// hidden.
   /// </summary>
   public void HideNonLevelWinUI()
   {
      UberShopButton.gameObject.SetActive(false);
      Obj_HomeArea_ExitToWorldButton.SetActive( false );
      Obj_NormalLevel_ExitButton.SetActive( false );
      Obj_DragonBookButton.SetActive( false );
      if ( Singleton<Discuss_Button>.Exists && Singleton<Discuss_Button>.Instance.ButtonContainerObj != null )
      {
         Singleton<Discuss_Button>.Instance.ButtonContainerObj.SetActive(false);
      }
      ScoreLabel.gameObject.SetActive( false );
      foreach(GameObject goalStarNewLabel in GoalStarNewLabels)
      {
         goalStarNewLabel.SetActive( false );
      }
      ObjectInfoBar_ShowHideButton.SetActive( false );
      ObjectInforBar_Container.SetActive( false );
      TomeTipContainer.SetActive( false );

      if(EventButton != null)
      {
         EventButton.Button.SetActive(false);
      }

      Obj_Bar_Coins.SetActive( false );
      Obj_Bar_Stone.SetActive( false );
      Obj_ChalicesEnergy.SetActive( false );
      Obj_PointsArea.SetActive( false );
      ScrollLockButton.gameObject.SetActive( false );
      Singleton<HUDButtonSpotManager>.Instance.HideAll();
      foreach( GameObject go in GoalButtons_Empty )
      {
         go.SetActive( false );
      }

      foreach( GameObject go in GoalButtons_Full )
      {
         go.SetActive( false );
      }
   }

   public void ShowTimedBonusObjectOffer(GGAlarmClock alarmClock, float timeRemaining)
   {
      TimedBonusModal.Show(alarmClock, timeRemaining);
   }

    public void ShowDailyPassConfirmation(PremiumCurrencyPackDefinition def)
    {
        Modal_DailyPassConfirm.ShowForSubscription(def);
    }

   #region PUBLIC

   public void ShowBanner(string text)
   {
      HeadlineGeneric_Label.text = text;
      HeadlineGeneric_Transitioner.Show( false );
   }

   /// <summary>
   /// Fills the {0} and {1} placeholders with string.Replace: with 12 stars earned of 90 possible,
   /// {0} becomes 12 and {1} becomes 90. The goal star object is passed to the generic popup.
   /// </summary>
   public void StarTallyTapped()
   {
      string message = ScriptLocalization.Script.Dialog_LevelStarsEarned_Body;
      message = message.Replace( "{0}", LevelDataManager.TotalStarsEarned.ToString() );
      message = message.Replace( "{1}", LevelDataManager.TotalStarsPossible.ToString() );

      PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_LevelStarsEarned_Title,
          message, ScriptLocalization.Script.Button_Okay, true, "Tutorial_GoalStar".MatchObjectDefinition(true)), PopupAdditionMode.STACK);
   }

   /// <summary>
   /// Public entry point to the private tally update, for code outside this class.
   /// </summary>
   public void ForceUpdateHomeStarTally(bool playFeedback = false)
   {
      TryUpdateHomeStarTally( playFeedback );
   }

   #endregion

   #region PRIVATE

   /// <summary>
   /// Hidden outside home areas or when no stars are earned yet. Otherwise it shows the earned
   /// total, and with playFeedback it also plays rays, a sound and a punch scale on the label.
   /// </summary>
   private void TryUpdateHomeStarTally( bool playFeedback = false )
   {
      if ( Game.InAHomeArea == false || LevelDataManager.TotalStarsEarned == 0 )
      {
         StarTally_Obj.SetActive( false );
         return;
      }
      
      StarTally_Obj.SetActive( true );
      StarTally_Label.text = LevelDataManager.TotalStarsEarned.ToString();

      if ( playFeedback )
      {
         StarTally_RaysTransitioner.Show();
         Singleton<AudioManager>.Instance.PlayAtGui(Singleton<AudioManager>.Instance.SFX_HomeStarCountIncreased, StarTally_Obj);
         Tween.PunchScale( StarTally_Label.gameObject, "PunchStarTally" );
      }
   }

   /// <summary>
   /// Stars are recounted only if the player is still in a home area when the delay ends.
   /// </summary>
   private IEnumerator Event_RetallyTotalStarCount( float delay )
   {
      yield return new WaitForSeconds( delay );

      if ( Game.InAHomeArea )
      {
         LevelDataManager.ReTallyNumStarsEarned();
      }
   }
    #endregion PRIVATE

    #region GEM_GENERATOR

    public void ShowProgressionDupeOffer(DrawnObject glassCase, string itemInsideCase)
    {
        Modal_ProgressionDupeOffer.Show(glassCase, itemInsideCase);
    }

    #endregion GEM_GENERATOR

    //======================================================================================================================================
    //
    //                                                        UBER SHOP
    //
    //======================================================================================================================================
    #region UBER_SHOP
    public void ShowUberShop()
    {
      // When challenge levels are enabled and the shop tutorial is waiting on the shop button, the
      // shop grid is cleared and the tutorial moves to ShopIsOpen before the shop opens.
      if (MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED && Singleton<GGChallengeLevelController>.Instance.ShopTutorialState == GGChallengeLevelController.TutorialState.ShowShopButton)
      {
         Component_NGUI_ShopMenu.ClearGrid();
         Singleton<GGChallengeLevelController>.Instance.ShopTutorialState = GGChallengeLevelController.TutorialState.ShopIsOpen;
      }
      // Show and the legendary showcase check run only when the shop is not already open.
      if (!UberShop.gameObject.activeSelf)
      {
         UberShop.Show();
         CheckToShowLegendaryShowcase();
      }
    }

    /// <summary>
    /// Needs at least 65 earned stars and the home camp. The database flag is written before the
    /// analytics call, so the showcase opens only once per save.
    /// </summary>
    private void CheckToShowLegendaryShowcase()
    {
        if (LevelDataManager.TotalStarsEarned < 65) {
            return;
        }

        if (!Game.InHomeCampArea) {
            return;
        }

        var hasShownLegendaryShowcase = LorraVex.GetDB().GetBool("has_legendary_showcase_shown");
        if (!hasShownLegendaryShowcase) {
            // Update flag and show
            LegendaryItemsShowcase.SetActive(true);
            LorraVex.GetDB().SetBool("has_legendary_showcase_shown", true, true);
            GGAnalyticsHelper.SendZenShowcaseEvent();
        }
    }

    public void RefreshUberShop()
    {
      // The pip shows the total item count across the timed, build, regular and egg shops.
      int cntShopItems = Component_NGUI_TimedShopMenu.TimedShopCount + Component_NGUI_BuildMenu.BuildShopCount + Component_NGUI_ShopMenu.ShopCount + Component_NGUI_ShopMenu.EggShopCount;
      bool isTimedShopEnabled = Game.Instance.DailyQuestManager.IsEnabled();
      // New timed shop items count toward the notice only while the daily quest manager is
      // enabled; with it off, 2 new timed items add 0.
      int cntShopNewItems = isTimedShopEnabled ? Component_NGUI_TimedShopMenu.TimedShopNewItemCount : 0;
      int cntReadyToUnlockItems = cntShopNewItems+ Component_NGUI_BuildMenu.BuildShopUnlockCount + Component_NGUI_ShopMenu.ShopReadyToUnlockCount + Component_NGUI_ShopMenu.EggShopReadyToUnlockCount;
      Singleton<InLevel_UIEventHandler>.Instance.UberShop.RefreshAllPips();
      // The new-item notice turns on when any shop has at least one item new or ready to unlock.
      bool hasNotice = cntReadyToUnlockItems > 0;
      UberShopButton.SetPipStatus(cntShopItems);
      UberShopButton.SetNewItemStatus(hasNotice);
    }

    /// <summary>
    /// Set in CurrentLevelReady when the goal bubble was shown without waiting for a tip.
    /// </summary>
    private bool didShowEzraHudQuestDialog = false;
    /// <summary>
    /// Called when a tome tip finishes. A parked challenge countdown is shown and cleared first.
    /// The goal bubble is then shown unless CurrentLevelReady already showed it.
    /// </summary>
    public void OnTomeTipFinish()
    {
        if (_waitingForTutorialComplete != null)
        {
            PopupManager.Show(_waitingForTutorialComplete, PopupAdditionMode.STACK);
            _waitingForTutorialComplete = null;
        }

        if (didShowEzraHudQuestDialog) { return; }
        var data = Game.Instance.CurrentLevel.Data;
        ezraHud.ShowGoalBubble(data.LevelCompletion_PrefabName, data.LevelCompletion_PrefabAmount);
    }

    #endregion UBER_SHOP

    #region FIRST_DRAGON_CINEMATIC

    public void PlayFirstDragonAnimation()
    {
        if (Game.InAHomeArea) {
            // Home areas only. After the animation, the naming popup opens for the first entry of
            // Monster.Monsters, so that list must not be empty, since LINQ First throws on an
            // empty sequence.
            firstDragonAnim.Show(() => PopupManager.Show(new SetDragonNamePopupDefinition(true, Monster.Monsters.First(), null),
                PopupAdditionMode.STACK));
        }
    }

    public void PlayEzraFireworks()
    {
        StartCoroutine(Co_PlayEzraFireworks());
    }

    /// <summary>
    /// One firework plays at once, then two more follow, each after a random wait of 0.2 to 0.4
    /// seconds. The later ones are offset, and they are skipped if the player is no longer in a
    /// level or home.
    /// </summary>
    private IEnumerator Co_PlayEzraFireworks()
    {
        PlaySingleFirework();

        for (var i = 0; i < 2; i++) {
            yield return new WaitForSeconds(Globals.Random(0.2f, 0.4f));

            if (Game.InLevelOrHome) {
                PlaySingleFirework(true);
            }
        }
    }

    private void PlaySingleFirework(bool offset = false)
    {
        GameObject go = Globals.CreateFromPrefab("FireworksFX");

        if (offset)
        {
            // The offset is relative to the prefab's spawn position: x moves by up to 2 either
            // way, y by -1 to 3, and z is unchanged.
            float randomX = Globals.Random(-2f, 2f);
            float randomY = Globals.Random(-1f, 3f);

            go.transform.position = new Vector3(go.transform.position.x + randomX, go.transform.position.y + randomY, go.transform.position.z);
        }

        // Every firework plays its own sound, picked at random from the bundle.
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_EzraAppear_Fireworks, BundlePlayTypeID.Random);
    }
    #endregion

    public Component_VictoryPopup victoryPopup;

    /// <summary>
    /// Shows victory screen with pyro and sound
    /// </summary>
    /// <param name="victoryTextLocKey"></param>
    public void ShowVictoryAnimation(string victoryTextLocKey)
    {
        victoryPopup.Show(victoryTextLocKey, null);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_MediumCelebration_7);

        // Plays fireworks with an argument of 2 alongside the victory popup and sound.
        Singleton<Globals>.Instance.PlayFireworks(2);
    }
    
    public Component_NGUI_CRMOfferButton crmOfferButton;
    public GameObject CRMOffer_Menu;
    public Modal_Hype ModalHype;
    /// <summary>
    /// Created anew in CurrentLevelReady and parented under the board's in-world UI root.
    /// </summary>
    public ObjectPool progressBarPool;
    private IEnumerator _updateEventOfferTimerCoroutine;

    /// <summary>
    /// While the button is already visible, the call is ignored, so the offer shown first stays on
    /// screen.
    /// </summary>
    public void ShowCRMOfferButton(MDCRMOffer offer)
    {
        if (!crmOfferButton.gameObject.activeSelf)
        {
            crmOfferButton.Show(offer);
        }
    }

    public void HideCRMOfferButton() => crmOfferButton.Hide();

    #region Bank

    public void ShowEggBank()
    {
        // Does nothing while the egg bank feature is inactive.
        if (!GGEggBankManager.IsFeatureActive()) {
            return;
        }
        
        Modal_EggBank.Show();
    }

    public void HideEggBank()
    {
        Modal_EggBank.Hide();
    }

    /// <summary>
    /// The decision egg modal and the egg bank swap places: opening one hides the other, and
    /// HideDecisionEggSelection reverses this.
    /// </summary>
    public void ShowDecisionEggSelection()
    {
        Modal_DecisionEgg.Show();
        Modal_EggBank.Hide();
    }

    public void HideDecisionEggSelection()
    {
        Modal_DecisionEgg.Hide();
        Modal_EggBank.Show();
    }

    #endregion

    /// <summary>
    /// Each reference is null-checked on its own, so a screen without a label or bar still works.
    /// The progress bar is reset to 0 and its label cleared on every call.
    /// </summary>
    public void ShowLoadTransition(string loadingText)
    {
        if (LoadTransitionScreen != null)
        {
            LoadTransitionScreen.SetActive(true);
        }
        if (LoadTransitionLabel != null) LoadTransitionLabel.text = loadingText;
        if (LoadTransitionProgressBar != null) LoadTransitionProgressBar.value = 0;
        if (LoadTransitionProgressLabel != null) LoadTransitionProgressLabel.text = String.Empty;
    }

    /// <summary>
    /// Only the screen is hidden; the label text and progress value stay until the next
    /// ShowLoadTransition resets them.
    /// </summary>
    public void HideLoadTransition()
    {
        if (LoadTransitionScreen != null)
        {
            LoadTransitionScreen.SetActive(false);
        }
    }
}
