/*
 * Runs the world map HUD. Start hooks the rating prompt, refreshes the star count, rate button,
 * debug labels and rewarded video button, then waits half a second and opens at most one event
 * popup. Button handlers mostly open modals through PopupManager, and some first send a coded
 * message to the Android side. The rewarded video path goes from the button to a confirm modal,
 * then to a native call, and back through VideoCallBackReward, which credits Energy and re-checks
 * the button. The Facebook login and logout handlers turn cloud saving on or off, and the friend
 * service is linked only after cloud activation reports success.
 */
using System;
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using BrataRen.VelteNor;
using I2.Loc;

public class WorldMap_UIEventHandler : Singleton<WorldMap_UIEventHandler> {
	

    public UIWidget hudContainer;
    public UIWidget levelInfoContainer;

    public Component_NGUI_ModalRateApp Modal_RateApp;

    public Component_NGUI_ModalDailyPassConfirm Modal_DailyPassConfirm;

    public Component_NGUI_ModalCollectDailyGems Modal_CollectDailyGems;

    public Component_VictoryPopup victoryPopup;

    public Component_NGUI_LevelInfoPanel LevelInfoPanelScript;
    public GameObject RateButtonObj;

    public WorldMapLocation Location_Home;
    public GameObject CampLevelMarker;
    public GameObject CampLevelArrow;
    public GameObject CampUIButtonArrow;

	public GameObject LoadTransitionScreen;
	public UILabel LoadTransitionProgressLabel;
	public UISlider LoadTransitionProgressBar;

	public UILabel LoadTransitionLabel;

    public UILabel Label_StarCount;

    public GameObject ChaliceObj;
    public GameObject rewardedVideoButton;
    public GameObject levelLootChest;

    public UILabel Label_Debug_CameraText;
    public UILabel Label_Debug_CameraState;

    public WorldMapLocation EzrasLevel;
    public GameObject EzrasLevelArrow;

    public GameObject PremiumMenu_Menu;

    public NGUI_TomeTipDialog TomeTipWindowComponent;
    public GameObject DailyPassHudButton;

	public GameObject OldStarCountContainer;

	public Modal_CRMCodeRedeemPopup CRMCodeRedeemPopup;
	public GGCinematicController GGCinematicController;
	public GGEzraHud ezraHud;

	public Component_NGUI_CRMOfferButton crmOfferButton;
	public GameObject CRMOffer_Menu;

	/// <summary>
	/// This is kept in a field so Start subscribes this same delegate instance. The target is
	/// static and finds the singleton only when it is invoked.
	/// </summary>
	UniRate.OnPromptedForRatingDelegate m_ratingDelegate = WorldMap_UIEventHandler.ShowRateAppModal;

	/// <summary>
	/// Start returns IEnumerator, so Unity runs it as a coroutine, which lets the WaitForSeconds
	/// below delay the event popups without blocking.
	/// </summary>
	public IEnumerator Start () {
        // Subscription is skipped when RatingDelegateSet is true, so entering this scene again
        // does not add the handler a second time.
        if (!UniRate.Instance.RatingDelegateSet)
        {
            UniRate.Instance.OnPromptedForRating += m_ratingDelegate; 
        }

        UpdateStarCount();
        UpdateRateButtonState();
        UpdateDebugState();
        UpdateRewardedVideoButton();

        yield return new WaitForSeconds(0.5f); // Don't show the tease dialog until the worldmap & levelstart dialog have fully transitioned

        // The teaser wins over the promo. The promo is checked only when no teaser is due, so at
        // most one of the two dialogs opens.
        if (GGEventManager.ShouldShowEventTeaser())
		{
			PopupManager.Show(ModalDialogDefinition.Create("ModalEventEntry").SetExternalTapClose(false));
		}
		else if (GGEventManager.ShouldShowEventPromo())
        {
            // The flag is set before the live event dialog opens, the same way as in the Live case
            // of EventButtonClicked.
            Game.TriggeredEventEntryPopup = true;
			PopupManager.Show(ModalDialogDefinition.Create("ModalDialog_LiveEvent").SetExternalTapClose(false));
        }
	}
    void Update()
    {
        // In case amount of chalice has changed realtime
        if (rewardedVideoButton.activeSelf)
        {
            int chaliceAmount = Currencies.CurrencyAmounts[CurrencyID.Energy];
            if (!IsChaliceUnderThreshold(chaliceAmount))
            {
                rewardedVideoButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// UpdateUI refreshes everything Start refreshes except the debug labels.
    /// </summary>
    public void UpdateUI()
    {
        UpdateStarCount();
        UpdateRateButtonState();
        UpdateRewardedVideoButton();
    }

    void UpdateDebugState()
    {
        Singleton<WorldMap_UIEventHandler>.Instance.Label_Debug_CameraText.gameObject.SetActive(DEBUG.CameraDebugCoordsEnabled);
        Singleton<WorldMap_UIEventHandler>.Instance.Label_Debug_CameraState.gameObject.SetActive(DEBUG.CameraDebugStateEnabled);
    }

	public void ShowEditCampPopup()
	{
		// With no user model, authentication is started with a null callback and an error popup is
		// shown in place of the edit dialog. The player has to tap again once authenticated.
		var friendService = LorraVex.GetFriendService();
		if (friendService.GetMyUserModel() == null)
		{
			friendService.Authenticate(null);
			Debug.LogError("Tried to show friend profile UI, but user model is null");
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(string.Empty, ScriptLocalization.Script.Friend_Generic_Error, ScriptLocalization.Script.Button_Okay));
			return;
		}
		PopupManager.Show(ModalDialogDefinition.Create("ModalEditCamp").SetExternalTapClose(false));
	}

	public void ShowCRMCodeRedeemPopup()
	{
		CRMCodeRedeemPopup.Show();
	}

    /// <summary>
    /// Full means amount &gt;= cap. For example, 100 of 100 counts as full.
    /// </summary>
    bool IsChaliceFull(){
        int chaliceAmount = Currencies.CurrencyAmounts[CurrencyID.Energy];
        int chaliceMax = Currencies.CurrencyCaps [CurrencyID.Energy];
        return chaliceAmount >= chaliceMax; 
    }

    void UpdateRewardedVideoButton()
    {
        // When rewarded video is disabled, the button is left untouched, so it keeps whatever
        // active state it already had.
        if (!MergeDragonsAppConfig.REWARDED_VIDEO_ENABLED)
        {
            return;
        }
        int chaliceAmount = Currencies.CurrencyAmounts[CurrencyID.Energy];
        bool isChaliceUnderThreshold = IsChaliceUnderThreshold(chaliceAmount);
        // The button shows only while daily watches remain and Energy is below its cap. With a
        // threshold of 3 and a watch count of 1, 3 - 1 = 2 > 0, so it shows if not full. At a
        // count of 3, 3 - 3 = 0 and it is hidden.
        var shouldDisplay = MergeDragonsAppConfig.RV_CHALICE_DAILY_THRESHOLD - Game.Instance.player.rvChaliceWatchCount > 0 && isChaliceUnderThreshold;
        rewardedVideoButton.gameObject.SetActive(shouldDisplay);
    }

    bool IsChaliceUnderThreshold(int amount)
    {
        // The comparison is strict, so an amount equal to the cap hides the button, matching
        // IsChaliceFull's >=.
        return amount < Currencies.CurrencyCaps[CurrencyID.Energy]; // display button if chalice is non-full
    }

     public void ToggleCampLevelButtonArrow(bool on)
    {
        CampUIButtonArrow.SetActive(on);
    }

    void UpdateStarCount()
    {
       
        Label_StarCount.text = LevelDataManager.TotalStarsEarned.ToString();
			OldStarCountContainer.SetActive (true);
       
    }

    public void Event_StarCountPressed()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg","111");
        
        GGAnalyticsHelper.SendUIEvent("HUD", "StarCount");

		// {0} takes stars earned and {1} takes stars possible. For example, 12 and 30 fill the
		// body's two placeholders in that order.
		string starsStr = ScriptLocalization.Script.Dialog_LevelStarsEarned_Body.Replace("{0}", LevelDataManager.TotalStarsEarned.ToString());
		starsStr = starsStr.Replace("{1}", LevelDataManager.TotalStarsPossible.ToString());

		PopupManager.Show (ModalGeneric1ButtonDefinition.Presets.Simple1Button (
			ScriptLocalization.Script.Dialog_LevelStarsEarned_Title,
			starsStr,
			ScriptLocalization.Script.Button_Okay,
			true,
			MatchObjectDefinition.Definitions["Tutorial_GoalStar"]));
    }

    public void UpdateRateButtonState()
    {
        // Declining any version hides the button for good. It shows only when this version is
        // unrated and the player chose remind-later. Every other case hides it.
        if (UniRate.Instance.declinedAnyVersion)
        {
            RateButtonObj.SetActive(false);
        }
        else if (!UniRate.Instance.ratedThisVersion && UniRate.Instance.waitingByRemindLater)
        { 
            RateButtonObj.SetActive(true); 
        }
        else
        {
            RateButtonObj.SetActive(false);
        }
    }

    public void HideRateButton()
    {
        RateButtonObj.SetActive(false);
    }

    public void UnlockAllLevelsButtonClicked()
    {
        // Each press flips the flag, then asks the manager to refresh location visibility.
        DEBUG.UnlockAllLevels = !DEBUG.UnlockAllLevels;

        Singleton<WorldMapManager>.Instance.DEBUG_SHOW_ALL_LOCATIONS();
    }

	public void TestPurchaseButtonClicked()
	{
		ConsoleCommands.TestPurchase();
	}

	public static void ShowRateAppModal()
	{
		// Release builds stop here after logging. Debug builds log the error and still open the
		// modal.
		if (UniRate.Instance.ratedThisVersion)
		{
			GuiManager.ErrorMessage("This version has already been rated, but something requested showing the Rate Modal.");
			if (!Debug.isDebugBuild)
			{
				return;
			}
		}
		Singleton<WorldMap_UIEventHandler>.Instance.Modal_RateApp.Show();
	}

    public void RateButtonClicked()
	{
		// This is the same guard as in ShowRateAppModal. In a debug build the error is logged here
		// and then again inside ShowRateAppModal before the modal opens.
		if (UniRate.Instance.ratedThisVersion) 
		{
			GuiManager.ErrorMessage("This version has already been rated, but somehow the Rate Button was clicked in the World HUD.");
			if(!Debug.isDebugBuild)
			{
				return;
			}
		}
		ShowRateAppModal();
	}

    public void CampButtonClicked()
    {

        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg","109");

        // The camp can only be entered while its map marker is active. Otherwise a failure popup
        // explains why. The guide arrow is hidden in both cases.
        if (CampLevelMarker.activeSelf)
        {
            Singleton<WorldMapManager>.Instance.LevelClicked(Location_Home);
        }
        else
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_CampButtonFail_Title, ScriptLocalization.Script.Dialog_CampButtonFail_Body));
        }
        CampUIButtonArrow.SetActive(false);
    }

    public void SettingsButtonClicked()
    {

        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg","110");

        PopupManager.Show(ModalDialogDefinition.Create("ModalSettings").SetExternalTapClose(false));
    }

    public void CloudButtonClicked()
    {
        PopupManager.Show("ModalCloudSettings");
    }

	void Awake() {

	}

	void OnDestroy() {

	}

	/// <summary>
	/// This runs after a Facebook login. It shows a success popup, offers a one-time 25 gem bonus,
	/// links the user id, then activates cloud saving and branches on the result.
	/// </summary>
	void OnFacebookLogin() {
		var successSubj = ScriptLocalization.Script.Cloud_Modal_ConnectFB_Success_Header;
		var successBody = ScriptLocalization.Script.Cloud_Modal_ConnectFB_Success_Body;
		var popup = ModalGeneric1ButtonDefinition.Presets.Simple1Button(successSubj, successBody);
		PopupManager.Show(popup);

		GGAnalyticsHelper.SendCloudSaveEvent("fb_success", "cloud_settings");

        if (Game.Instance.CloudSaveManager?.collectedFirstTimeGemBonus == false)
        {
            // The bonus popup is ENQUEUEd so it follows the success popup. The gems are credited
            // only inside its button callback, when the player confirms.
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.CloudSave_FirstTimeGems_Received_Header.Replace("{GEMAMOUNT}", "+" + 25), ScriptLocalization.Script.CloudSave_FirstTimeGems_Received_Body.Replace("{GEMAMOUNT}", "+" + 25), ScriptLocalization.Script.Button_Okay, true, () => {
                Currencies.Credit(CurrencyID.Premium, 25);
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PremiumPurchased, 1.0f);
            }), PopupAdditionMode.ENQUEUE);
            // The flag is set right away, before the player taps the popup, so the bonus is not
            // offered again even if the popup is never confirmed.
            Game.Instance.CloudSaveManager.collectedFirstTimeGemBonus = true;
            GGAnalyticsHelper.SendCloudSaveEvent("claim_gift", "cloud_settings");
        }
		var accessToken = AccessToken.CurrentAccessToken;
		// When there is no current access token, a null user id is passed.
		IdLinkEvent.LinkFacebook(accessToken != null ? accessToken.UserId : null);
		// Success links the friend service and then saves everything to the cloud. Mismatch_Found
		// queues a popup that cannot be dismissed by tapping outside, so the player must pick a
		// save. Any other result logs the result name and shows the generic failure.
		Game.Instance.CloudSaveManager.Activate(
			LorraVex.GetFacebookAdapter().GetCurrentAccessToken(),
			(result, mismatch) => 
			{
				if (result == GGCloudSaveManager.Result.Success) {
					GGAnalyticsHelper.SendCloudSaveEvent("cloud_success", "cloud_settings");
					Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
					LorraVex.GetFriendService().LinkFacebook(
						success => {
							if (success) {
								GGSaveLoad.CloudSaveAll();
							} else {
								// If the friend service link failed, we should remove the cloud save blob to avoid zombie friends
								Game.Instance.CloudSaveManager.Deactivate();
								Event_GenericConnection_Fail();
							}
						}
					);
				} else if (result == GGCloudSaveManager.Result.Mismatch_Found) {
                    GGAnalyticsHelper.SendCloudSaveEvent("cloud_success", "cloud_settings");
					var popupDef = new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.SAVE_FOUND, mismatch)
						.SetExternalTapClose(false);
					PopupManager.Show(popupDef, PopupAdditionMode.ENQUEUE);
				} else {
					GGAnalyticsHelper.SendCloudSaveEvent("cloud_fail", "cloud_settings", result.ToString());
					Event_GenericConnection_Fail();
				}
			}
		);
	}

    /// <summary>
    /// Cloud saving is deactivated before the popup and the button refresh, so the refreshed button
    /// reflects the logged-out state.
    /// </summary>
    void OnFacebookLogout() {
        GGAnalyticsHelper.SendCloudSaveEvent("cloud_logout", "cloud_settings");
        Game.Instance.CloudSaveManager.Deactivate();

        var logoutSubj = ScriptLocalization.Script.Cloud_Modal_DisconnectFB_Success_Header;
		var logoutBody = ScriptLocalization.Script.Cloud_Modal_DisconnectFB_Success_Body;
		var popup = ModalGeneric1ButtonDefinition.Presets.Simple1Button(logoutSubj, logoutBody);
		PopupManager.Show(popup);

		Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
	}

	/// <summary>
	/// This is the shared failure path for cloud connection errors. It also refreshes the cloud
	/// button so the button matches the failed state.
	/// </summary>
	public void Event_GenericConnection_Fail() {
		var failureSubj = ScriptLocalization.Script.Cloud_Modal_CannotConnectGeneric_Header;
		var failureBody = ScriptLocalization.Script.Cloud_Modal_CannotConnectGeneric_Body;
		var popup = ModalGeneric1ButtonDefinition.Presets.Simple1Button(failureSubj, failureBody);
		PopupManager.Show(popup);

		Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
	}

    /// <summary>
    /// Checks run in order. With no current event, nothing happens. If the timer service reports
    /// dirty time, an offline popup opens with no analytics sent. Otherwise a click is recorded and
    /// the event state picks the dialog.
    /// </summary>
    public void EventButtonClicked()
    {
        var eventDef = GGEventManager.GetCurrentEvent();
        if (eventDef == null)
        {
            return;
        }
        // OnApplicationPause marks remote time dirty on every pause and resume. This check keeps
        // event entry closed while the timer service reports it dirty.
        if (LorraVex.GetTimerService().isDirty)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(   string.Format(ScriptLocalization.Script.Event_Title, eventDef.EventName), 
                                                                                            ScriptLocalization.Script.Event_Offline_Popup_Desc,
                                                                                            ScriptLocalization.Script.Button_Okay));
            return;
        }
        GGAnalyticsHelper.SendEventFunnelEvent(eventDef.GetEventName(), "click");
        GGEventDefinition.EventState evState = eventDef.GetEventState();
        switch (evState)
        {
            case GGEventDefinition.EventState.Countdown:
                GGAnalyticsHelper.SendEventFunnelEvent(eventDef.GetEventName(), "pre_event");
                PopupManager.Show(ModalDialogDefinition.Create("ModalEventEntry").SetExternalTapClose(false));
                break;
            case GGEventDefinition.EventState.Live:
                Game.TriggeredEventEntryPopup = true;
                PopupManager.Show(ModalDialogDefinition.Create("ModalDialog_LiveEvent").SetExternalTapClose(false));
                break;
            case GGEventDefinition.EventState.Finished:
                GGAnalyticsHelper.SendEventFunnelEvent(eventDef.GetEventName(), "over");
                PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(   string.Format(ScriptLocalization.Script.Event_Title, eventDef.EventName), 
                                                                                            ScriptLocalization.Script.Event_Event_Over_Popup_Desc,
                                                                                            ScriptLocalization.Script.Button_Okay));
                break;
            // Any other state leaves the click recorded but opens nothing.
            default:
                break;
        }
    }

    void EventConfirmationCancelled()
    {
        GGAnalyticsHelper.SendEventFunnelEvent(GGEventManager.GetCurrentEvent().GetEventName(), "confirm_cancel");
    }

	/// <summary>
	/// Remote time is marked dirty on both pause and resume. Only on resume is a time update
	/// requested and event data refetched, with the refetch running as a coroutine on this
	/// component.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		// between a pause and unpause the user could have manually changed their system clock
		LorraVex.GetTimerService().MarkRemoteTimeDirty(); // this time will become stale once we move off this scene

		if (!pauseStatus)
		{
			// Upon resume, we're back in the world map scene, so we should update time to prepare for entering level start dialog
			LorraVex.GetTimerService().UpdateRemoteTime();
			StartCoroutine(GGEventManager.WaitAndFetchEventData());
		}
	}

	public void ShowChallengeEventOverPopup(string leaderboardId, string eventData, Action onSuccess) {
	}

    /// <summary>
    /// The coded message is sent before the jump, as in the other HUD handlers.
    /// </summary>
    public void SkipToLastLevelButtonClicked() {

        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg","112");

        Singleton<WorldMapManager>.Instance.JumpToHighestUnlockedLevel();
    }

    public void DeleteSavesButtonClicked() {
        SaveLoad.DELETE_ALL_SAVES();
    }

    public void WatchRewardedVideoButtonClicked()
    {
        Debug.Log("WatchRewardedVideoButtonClicked===" + transform.name);

        // Confirming the modal calls WatchRewardedVideoConfirmed. Declining does nothing here.
        var definition = ModalDialogDefinition.Create("ModalEarnChaliceWithVideo");
        definition.SetCallbacks(WatchRewardedVideoConfirmed);
        PopupManager.Show(definition);
    }
    public void WatchRewardedVideoConfirmed()
    {

        // This gets the current Android activity through UnityPlayer and asks it to show a video.
        // It passes this GameObject's name, which the native side can use to deliver the result to
        // VideoCallBackReward.
        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
        
        AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

        jo.CallSS("showRewardVideo", transform.name);

        MonoBehaviour.print("WatchRewardedVideoConfirmed");
    }

    public void ShowForPremiumCurrencySubscription(PremiumCurrencyPackDefinition def){
        Modal_DailyPassConfirm.ShowForSubscription(def);
    }

    public void ShowCRMOfferButton(MDCRMOffer offer){
        // An offer arriving while the button is already visible is ignored, so the first offer
        // shown stays in place.
        if (!crmOfferButton.gameObject.activeSelf) crmOfferButton.Show(offer);
    }

    public void HideCRMOfferButton(){
        crmOfferButton.Hide();
    }

	/// <summary>
	/// Each reference is null-checked, so a missing piece is skipped rather than stopping the
	/// others. The bar resets to 0 and the progress label is cleared on every show.
	/// </summary>
	public void ShowLoadTransition(string loadingText)
	{
		if (LoadTransitionScreen != null)
		{
			LoadTransitionScreen.SetActive(true);
		}
		if (LoadTransitionLabel != null)
		{
			LoadTransitionLabel.text = loadingText;
		}
		if (LoadTransitionProgressBar != null)
		{
			LoadTransitionProgressBar.value = 0;
		}
		if (LoadTransitionProgressLabel != null)
		{
			LoadTransitionProgressLabel.text = string.Empty;
		}
	}
	/// <summary>
	/// Only the screen is deactivated. The label and bar keep their values until the next
	/// ShowLoadTransition resets them.
	/// </summary>
	public void HideLoadTransition()
	{
		if (LoadTransitionScreen != null)
		{
			LoadTransitionScreen.SetActive(false);
		}
	}

    public void VideoCallBackReward(string code){
        // Only the exact string "1" counts as a completed view. Any other code, null included,
        // just asks the native side to load another video and grants nothing.
        if (code != "1"){
            AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
            
            AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("loadRewardVideo");
        } else {
            // REPLACE swaps out the current popup rather than queueing behind it.
            PopupManager.Show("ModalGotChaliceWithVideo", PopupAdditionMode.REPLACE);
            Currencies.Credit(CurrencyID.Energy, MergeDragonsAppConfig.RV_CHALICE_REWARD);
            // The count is incremented before the button update, so reaching the daily threshold
            // hides the button right away. For example, threshold 3 with the count going from 2 to
            // 3 gives 0 watches remaining.
            Game.Instance.player.IncrementRvChaliceCount();
            UpdateRewardedVideoButton();
            GGSaveLoad.SaveEssentials();
        }
    }
}
