/*
 * Runs the friend hub dialog. InitFromDefinition shows the online or offline panel depending on
 * connection, authentication and the user model, and online it lands on the friends tab. Three tab
 * handlers switch which tab and highlight are active, and _tabIndex records the current tab so a
 * repeated tap is ignored. The invite button opens the native share sheet, then a coroutine
 * reports the invite and refreshes the social dragon progress.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.BrataRen.Friends.UI;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_FriendHub : MonoBehaviour, IModalDialog {

    public Component_NGUI_SocialDragonProgress SocialDragonProgress;

    public GameObject OfflineMode;
    public GameObject OnlineMode;

    public GameObject FriendTabSelected;
    public GameObject InboxTabSelected;
    public GameObject FindFriendsSelected;
    public Component_NGUI_FriendsTab FriendsTab;
    public Component_NGUI_InboxTab InboxTab;
    public Component_NGUI_FindFriendsTab FindFriendsTab;
    public GameObject LowerPanelContainer;

    /// <summary>
    /// The value -1 means no tab is chosen yet, so the first OnFriendsTabClicked is not skipped.
    /// The friends, inbox and find-friends tabs use 0, 1 and 2.
    /// </summary>
    private int _tabIndex = -1;

    /// <summary>
    /// All three checks must pass. A connected but unauthenticated player, or one without a user
    /// model, gets the offline panel.
    /// </summary>
    private bool IsOnline()
    {
        return GGFriendUtils.IsConnectionActive()
            && LorraVex.GetFriendService().IsAuthenticated()
            && LorraVex.GetFriendService().GetMyUserModel() != null;
    }

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        if (IsOnline())
        {
            OfflineMode.SetActive(false);
            OnlineMode.SetActive(true);

            // If the friends tab is already current from an earlier opening, OnFriendsTabClicked
            // would return early, so the tab is refreshed directly instead.
            if (_tabIndex != 0)
            {
                OnFriendsTabClicked();
            }
            else
            {
                FriendsTab.Refresh();
            }

            FindFriendsTab.Refresh();
        }
        else
        {
            OnlineMode.SetActive(false);
            OfflineMode.SetActive(true);

            // Offline and unauthenticated starts authentication with no callback. The panel stays
            // offline until InitFromDefinition runs again.
            if (!LorraVex.GetFriendService().IsAuthenticated())
            {
                LorraVex.GetFriendService().Authenticate(null);
            }
        }
    }

    private void Start()
    {
        // Start runs once, so the progress display is updated here only if the hub is online at
        // that moment.
        if (IsOnline())
            UpdateSocialInvitesUI();
    }

    private void UpdateSocialInvitesUI()
    {
        SocialDragonProgress.UpdateUI();
    }

    public void OnSendInviteClicked()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_TapInvite, 1);

        // This reads the player's tag from GetMyUserModel, which IsOnline requires to be non-null
        // before the online panel is shown.
        GGNativeShare.Share(string.Format(ScriptLocalization.Script.Friend_Email_Body,
            LorraVex.GetFriendService().GetMyUserModel().Tag, MergeDragonsAppConfig.FRIENDS_INVITE_URL));

        StartCoroutine(IncrementSocialInviteSentAfterDelay());
    }

    private IEnumerator IncrementSocialInviteSentAfterDelay()
    {
        // After five seconds the invite is logged and reported. Nothing returned by the share call
        // is checked.
        yield return new WaitForSeconds(5f);

        GGAnalyticsHelper.SendFriendInviteEvent("native_message", null);

        LorraVex.GetFriendService().SocialInviteSent(success =>
        {
            if (success)
                SocialDragonProgress.UpdateUI();
        });

        // Progress is redrawn at once, then again in the callback if the service confirms the
        // invite.
        UpdateSocialInvitesUI();
    }

    public void OnFacebookInfoClicked()
    {
        PopupManager.Show(
            ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Dialogs.Facebook_Info_Title,
                ScriptLocalization.Dialogs.Facebook_Info_Desc));
    }

    public void OnFacebookClicked()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_TapInvite, 1);

        LorraVex.GetFacebookAdapter().SendAppRequest(ScriptLocalization.Script.Friend_Email_Subject, null, null,
            null, null, ids =>
            {
                GGAnalyticsHelper.SendFriendInviteEvent("facebook", ids);
            }, null);
    }

    public void OnCloseClicked()
    {
        Component_NGUI_UITransition transition = GetComponent<Component_NGUI_UITransition>();
        transition.Hide();
        // Edit mode is switched off on close so the friends tab does not reopen in it.
        FriendsTab.TurnEditModeOff();

        AudioManager.PlayDialogClosedSound();
    }

    #region Tabs helpers

    public void OnFriendsTabClicked()
    {
        if (_tabIndex == 0)
        {
            return;
        }

        // Edit mode is cleared before the friends tab is shown again.
        FriendsTab.TurnEditModeOff();

        FriendsTab.gameObject.SetActive(true);
        InboxTab.gameObject.SetActive(false);
        FindFriendsTab.gameObject.SetActive(false);
        // The lower panel belongs only to the friends tab, so the other tabs hide it.
        LowerPanelContainer.SetActive(true);

        FriendTabSelected.SetActive(true);
        InboxTabSelected.SetActive(false);
        FindFriendsSelected.SetActive(false);

        FriendsTab.Refresh();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound,
            BundlePlayTypeID.Random);
        _tabIndex = 0;
    }

    public void OnInboxTabClicked()
    {
        if (_tabIndex == 1)
        {
            return;
        }

        FriendsTab.gameObject.SetActive(false);
        InboxTab.gameObject.SetActive(true);
        FindFriendsTab.gameObject.SetActive(false);
        LowerPanelContainer.SetActive(false);

        FriendTabSelected.SetActive(false);
        InboxTabSelected.SetActive(true);
        FindFriendsSelected.SetActive(false);

        // The callback is set each time the inbox is shown, so collecting a gift always routes
        // back to this hub.
        InboxTab.SetGiftCollectedCallback(OnInboxTabGiftCollected);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound,
            BundlePlayTypeID.Random);
        _tabIndex = 1;
    }

    void OnInboxTabGiftCollected(DrawnObject giftObj)
    {
        // Collecting a gift closes the hub first, then the camera follows the gift if both the
        // camera manager and the gift exist.
        OnCloseClicked();

        if (CameraManager.Instance != null && giftObj != null)
        {
            CameraManager.Instance.SetFollowTarget(giftObj, true);
        }
    }

    public void OnFindFriendsTabClicked()
    {
        if (_tabIndex == 2)
        {
            return;
        }

        FriendsTab.gameObject.SetActive(false);
        InboxTab.gameObject.SetActive(false);
        FindFriendsTab.gameObject.SetActive(true);
        LowerPanelContainer.SetActive(false);

        FriendTabSelected.SetActive(false);
        InboxTabSelected.SetActive(false);
        FindFriendsSelected.SetActive(true);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound,
            BundlePlayTypeID.Random);
        _tabIndex = 2;
    }

    #endregion
}
