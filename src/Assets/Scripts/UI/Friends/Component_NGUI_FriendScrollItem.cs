/*
 * Drives one row of an NGUI friends scroll list that is reused for several row kinds: the local
 * player's own stats, a friend with gift, visit, show/hide and block controls, a search result
 * with an add button, an incoming gift, or an incoming friend request. Each Init overload first
 * calls SetUserInfo to fill in the name, dragon power, stars and picture. It then stores the
 * models and callbacks that kind needs, and switches the matching child containers on and the
 * others off. The button handlers later forward to those stored callbacks, passing the stored
 * model and often this row, and usually play a sound. Gift button visuals are read from the friend
 * service when UpdateGiftButtonState runs, at friend Init or whenever a caller asks again.
 */
using System;
using I2.Loc;
using System.Collections;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_FriendScrollItem : MonoBehaviour
{
    /// <summary>
    /// Public references that are never looked up at runtime, so each one touched by the chosen
    /// Init overload and its handlers must be assigned on the object.
    /// </summary>
    public UILabel                              PlayerName;
    public UILabel                              DragonPower;
    public UILabel                              StarCount;

    public Component_NGUI_CampProfilePic        ProfilePic;
    public UILabel                              ShowHideLabel;
    public UISprite                             ShowHideButtonSprite;
    public UILabel                              BlockLabel;
    public UISprite                             BlockButtonSprite;

    public GameObject                           GiftButtonContainer;
    public GameObject                           GiftAvailableContainer;
    public GameObject                           GiftSentContainer;
    public GameObject                           GiftDisabledContainer;
    public GameObject                           PlayerStatsContainer;
    public GameObject                           GiftVisitFriendContainer;
    public GameObject                           ShowHideFriendContainer;
    public GameObject                           AddFriendContainer;
    public GameObject                           InboxGiftContainer;
    public GameObject                           InboxFriendContainer;
    public GameObject                           PlayerProfileContainer;

    public GameObject                           FriendAddedGraphic;
    public GameObject                           AddButton;

    public UIButton                     GiftingButton;
    public UISprite                     GiftingIcon;
    public GameObject                   GiftFX;

    /// <summary>
    /// Set by the Init overloads. Only _user is written by every overload (through SetUserInfo).
    /// The others keep their old value when a reused row is initialised as a different kind.
    /// </summary>
    private GGUserModel                         _user;
    private GGGiftModel                         _gift;
    private GGGiftRequestModel                  _giftRequest;
    private GGFriendRequestModel                _friendRequestModel;

    /// <summary>
    /// Stored by Init and read by the matching handler. Several handlers call Invoke with no null
    /// check, so they expect the Init that sets their callback to have run first.
    /// </summary>
    private Action<GGUserModel, Component_NGUI_FriendScrollItem>        _onSendGiftClicked;
    private Action<GGGiftModel, Component_NGUI_FriendScrollItem>        _onCollectGiftClicked;
    private Action<GGGiftModel, Component_NGUI_FriendScrollItem>        _onGiftDeclined;
    private Action<GGGiftRequestModel, Component_NGUI_FriendScrollItem> _onBlockOrReportGiftRequestClicked;
    private Action<GGUserModel>                 _onVisitClicked;
    private Action<GGUserModel>                 _onAddFriendClicked;
    private Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onAcceptRequestClicked;
    private Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onDeclineRequestClicked;
    private Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onBlockRequestClicked;
    private Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onBlockOrReportFriendRequestClicked;
    private Action<GGUserModel, bool>                                   _onShowHideStatusChanged;
    private Action<GGUserModel, bool>                                   _onBlockFriendClicked;
    private Action<GGUserModel>                                         _onReportFriendClicked;

    /// <summary>
    /// Selects the show/hide button look in UpdateShowHideButtonState. Only SetShowHideUIActive
    /// writes it.
    /// </summary>
    private bool                                _isFriendHidden;

    public GameObject                           TextEffectContainer;

    #region UI Show/Hide

    /// <summary>
    /// Enabling goes through a coroutine attached with SceneAttachment, which turns the container
    /// off and back on one frame later. Disabling is immediate.
    /// </summary>
    private void EnableGiftVisitContainer(bool enable)
    {
        if (enable)
            SceneAttachment.AttachCoroutine(TurnItOffAndOnAgain());
        else
            GiftVisitFriendContainer.SetActive(false);
    }

    /// <summary>
    /// Deactivates now, waits one frame with yield return null, then reactivates. The Unity null
    /// check skips the reactivation if the container was destroyed during that frame.
    /// </summary>
    private IEnumerator TurnItOffAndOnAgain()
    {
        GiftVisitFriendContainer.SetActive(false);
        yield return null;
        if(GiftVisitFriendContainer != null)
            GiftVisitFriendContainer.SetActive(true);
    }

    #endregion
    #region Init

    /// <summary>
    /// Minimal own-stats row: only the stats container is shown, with the own-profile tint. No
    /// callbacks are stored, so handlers that invoke without a null check have nothing to call for
    /// this kind.
    /// </summary>
    public void Init(GGUserModel user)
    {
        SetUserInfo(user);

        GetComponent<UISprite>().spriteName = "YourProfileTint";
        PlayerStatsContainer.SetActive(true);
        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(false);
    }

    /// <summary>
    /// Friend-list row. It refreshes the show/hide, block and gift visuals before storing
    /// callbacks, because those updates read only model and service state.
    /// </summary>
    public void Init(GGUserModel user,
                    Action<GGUserModel, Component_NGUI_FriendScrollItem> onSendGiftClicked,
                    Action<GGUserModel> onVisitClicked,
                    Action<GGUserModel, bool> onShowHideStatusChanged,
                    Action<GGUserModel, bool> onBlockFriendClicked,
                    Action<GGUserModel> onReportFriendClicked)
    {
        SetUserInfo(user);
        UpdateShowHideButtonState();
        UpdateBlockButtonState();
        UpdateGiftButtonState();
        PlayerStatsContainer.SetActive(true);
        // The null-conditional yields null for a user that is not a Friend, so the flag is true
        // only for a Friend whose profile type is 1. That friend gets no gift controls.
        var isKakaoFriend = (user as GGUserModel.Friend)?.ProfileType == 1;
        if (isKakaoFriend == true)
            GiftButtonContainer.SetActive(false);

        _onSendGiftClicked                          = onSendGiftClicked;
        _onVisitClicked                             = onVisitClicked;
        _onBlockFriendClicked                       = onBlockFriendClicked;
        _onReportFriendClicked                      = onReportFriendClicked;
        _onShowHideStatusChanged                    = onShowHideStatusChanged;
        EnableGiftVisitContainer(false);

        // The local Player's own entry shows the profile container and gets the own-profile tint.
        // All other users get the report toggle instead.
        var isPlayer = user is GGUserModel.Player;
        PlayerProfileContainer.SetActive(isPlayer);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);

        ToggleReportButton(isPlayer == false);

        if (isPlayer)
        {
            GetComponent<UISprite>().spriteName = "YourProfileTint";
        }
    }

    /// <summary>
    /// Search or suggestion row. The visit, add and report callbacks are stored; the gift and
    /// request ones are not.
    /// </summary>
    public void Init(GGUserModel user, 
                    bool hasFriendRequestBeenSent,
                    Action<GGUserModel> onVisitClicked,
                    Action<GGUserModel> onAddFriendClicked,
                    Action<GGUserModel> onReportFriendClicked)
    {
        SetUserInfo(user);
        PlayerStatsContainer.SetActive(true);

        _onAddFriendClicked                         = onAddFriendClicked;
        _onVisitClicked                             = onVisitClicked;
        _onReportFriendClicked                      = onReportFriendClicked;

        // Exactly one of the "request sent" graphic and the add button is visible.
        // OnAddFriendClicked later swaps them the same way.
        FriendAddedGraphic.SetActive(hasFriendRequestBeenSent);
        AddButton.SetActive(!hasFriendRequestBeenSent);

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        // The add controls appear only for users that are not already Friend instances.
        AddFriendContainer.SetActive(user is GGUserModel.Friend == false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(true);
    }

    public void Init(GGGiftRequestModel giftRequest, 
                    GGGiftModel gift,
                    Action<GGGiftModel, Component_NGUI_FriendScrollItem> onCollectGiftClicked, 
                    Action<GGGiftModel, Component_NGUI_FriendScrollItem> onGiftDeclined,
                    Action<GGGiftRequestModel, Component_NGUI_FriendScrollItem> onBlockOrReportGiftRequestClicked)
    {
        // The sender comes from giftRequest.From, so giftRequest must be non-null. The stats are
        // hidden in favour of the inbox gift controls.
        SetUserInfo(giftRequest.From);
        PlayerStatsContainer.SetActive(false);

        _gift                                       = gift;
        _giftRequest                                = giftRequest;
        _onCollectGiftClicked                       = onCollectGiftClicked;
        _onGiftDeclined                             = onGiftDeclined;
        _onBlockOrReportGiftRequestClicked          = onBlockOrReportGiftRequestClicked;

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(true);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);

        // We disable it, as we show the popup immediately for gift requests
        ToggleReportButton(false);
    }

    public void Init(GGUserModel user,
                    GGFriendRequestModel friendRequest,
                    Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onAcceptRequestClicked,
                    Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onDeclineRequestClicked,
                    Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onBlockRequestClicked,
                    Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onBlockOrReportRequestClicked)
    {
        // Friend-request row. The request model is stored so the accept, decline, block and report
        // handlers can pass it back together with this row.
        SetUserInfo(user);
        PlayerStatsContainer.SetActive(false);

        _friendRequestModel                         = friendRequest;
        _onAcceptRequestClicked                     = onAcceptRequestClicked;
        _onDeclineRequestClicked                    = onDeclineRequestClicked;
        _onBlockRequestClicked                      = onBlockRequestClicked;
        _onBlockOrReportFriendRequestClicked        = onBlockOrReportRequestClicked;

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(true);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(true);
    }

    /// <summary>
    /// Writes _user before the null check, so a null user still replaces the stored user but leaves
    /// the previous labels and picture on screen.
    /// </summary>
    private void SetUserInfo(GGUserModel user)
    {
        _user                                       = user;
        if (_user == null)
        {
            Debug.LogError("[Nakama] Scroll item set user info to null");
            return;
        }

        PlayerName.text                             = user.Name;
        // The "N0" format adds group separators and no decimals, per the current culture; in an
        // English culture 1234567 shows as "1,234,567".
        DragonPower.text                            = user.DragonPower.ToString("N0");
        StarCount.text                              = user.StarCount.ToString();

        ProfilePic.Init(user.ProfilePicUrl);

        // A friend with profile type 1 has the picture frame forced off after ProfilePic.Init has
        // set it up.
        if((user as GGUserModel.Friend)?.ProfileType == 1)
        {
            ProfilePic.FbFrame.SetActive(false);
        }

        // The name turns blue whenever the frame is still active after the step above.
        if(ProfilePic.FbFrame.activeSelf)
        {
            PlayerName.color = UnityEngine.Color.blue;
        }
    }

    #endregion
    #region Properties

    public bool IsOwnProfile => _user is GGUserModel.Player;
    public bool IsGift => _gift != null;
    public GGGiftModel Gift => _gift;

    public GGUserModel User => _user;

    /// <summary>
    /// The getter returns false for a null or non-Friend user. The setter casts directly, so it
    /// throws for a Player or any other non-Friend user, and for a null user.
    /// </summary>
    public bool IsFriendBlocked
    {
        get
        {
            return (_user as GGUserModel.Friend)?.IsBlocked == true;
        }
        set
        {
            ((GGUserModel.Friend)_user).IsBlocked = value;
        }
    }

    /// <summary>
    /// Does nothing on the own-profile row. Otherwise the show/hide container and the gift/visit
    /// container are switched opposite to each other, and both the show/hide and block buttons are
    /// redrawn.
    /// </summary>
    public void SetShowHideUIActive(bool isActive, bool isHidden = false, bool isBlocked = false)
    {
        isHidden = false; //Default to Show Friend

        if (IsOwnProfile)
        {
            return;
        }

        EnableGiftVisitContainer(!isActive);
        ShowHideFriendContainer.SetActive(isActive);
        if (isActive)
        {
            ToggleReportButton(false);
        }
        _isFriendHidden = isHidden;
        UpdateShowHideButtonState();
        UpdateBlockButtonState();
    }

    #endregion
    #region Input

    public void OnToggleShowHideClicked()
    {
    }

    /// <summary>
    /// Not hidden gives the red sprite with the "Hide" label; hidden gives green with "Show".
    /// Copying the sprite into normalSprite keeps NGUI from restoring the old sprite when the
    /// button returns to its normal state.
    /// </summary>
    private void UpdateShowHideButtonState()
    {
        ShowHideButtonSprite.spriteName = _isFriendHidden == false ? "SimpleButtonRed" : "SimpleButtonGreen";
        ShowHideButtonSprite.GetComponent<UIButton>().normalSprite = ShowHideButtonSprite.spriteName;
        ShowHideLabel.text = _isFriendHidden == false ? ScriptLocalization.Script.Friend_Hide : ScriptLocalization.Script.Friend_Show;
    }

    /// <summary>
    /// With a friend currently unblocked, both branches pass true to the callback. Only the second
    /// branch also writes IsBlocked and redraws the button itself. The first leaves that to
    /// whatever the callback does.
    /// </summary>
    public void OnToggleBlockFriendClicked()
    {
        // If we have the ability to report friends, we pull a popup asking if we are sure
        if (MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED)
        {
            _onBlockFriendClicked.Invoke(_user, !IsFriendBlocked);
        }
        else // If we don't, we immediately block the user
        {
            IsFriendBlocked = !IsFriendBlocked;
            UpdateBlockButtonState();
            _onBlockFriendClicked.Invoke(_user, IsFriendBlocked);
        }

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    /// <summary>
    /// Unblocked shows orange with the Block text; blocked shows green with the Unblock text. Both
    /// texts come from localization keys.
    /// </summary>
    private void UpdateBlockButtonState()
    {
        BlockButtonSprite.spriteName                    = IsFriendBlocked == false ? "SimpleButtonOrange" : "SimpleButtonGreen";
        BlockButtonSprite.GetComponent<UIButton>().normalSprite = BlockButtonSprite.spriteName;
        BlockLabel.text = I2.Loc.ScriptLocalization.Get(IsFriendBlocked == false ? "Dialogs/Friend_Block_Button" : "Dialogs/Friend_Unblock_Button");
    }

    /// <summary>
    /// Three exclusive states, checked in order. A gift already sent to this user always shows as
    /// sent, even when none are left. Otherwise a null user or zero remaining gifts shows as
    /// disabled. Anything else shows as available. For example, with 0 gifts left and none sent to
    /// this user, the row is disabled and the button cannot be pressed.
    /// </summary>
    public void UpdateGiftButtonState()
    {
        if (LorraVex.GetFriendService().HasUserBeenSentGift(_user))
        {
            GiftAvailableContainer.SetActive(false);
            GiftSentContainer.SetActive(true);
            GiftDisabledContainer.SetActive(false);
            
            GiftingButton.isEnabled             = false;
        }
        else if (_user == null || LorraVex.GetFriendService().GetNumberOfGiftsLeftToSend() <= 0)
        {
            GiftAvailableContainer.SetActive(false);
            GiftSentContainer.SetActive(false);
            GiftDisabledContainer.SetActive(true);
            
            GiftingButton.isEnabled             = false;
        }
        else
        {
            GiftAvailableContainer.SetActive(true);
            GiftSentContainer.SetActive(false);
            GiftDisabledContainer.SetActive(false);
            
            GiftingButton.isEnabled             = true;
        }
    }

    private void ToggleReportButton(bool isActive)
    {
    }

    public void OnSendGiftClicked()
    {
        // Re-checks the remaining count and the sent container before invoking, so a click on a
        // row that already shows "sent" does nothing. The row's own visuals are not changed here.
        if (LorraVex.GetFriendService().GetNumberOfGiftsLeftToSend() > 0 && GiftSentContainer.activeSelf == false)
        {
            _onSendGiftClicked.Invoke(_user, this);
        }
    }

    /// <summary>
    /// Spawns the gift effect at the sent container's world position as a child of this row and
    /// resets its scale to one. It then adds a green floating text with the localized "sent" label,
    /// placed over the gifting icon and reparented under TextEffectContainer.
    /// </summary>
    public void ShowGiftSentFX()
    {
        GameObject FX = Instantiate(GiftFX, GiftSentContainer.transform.position, Quaternion.identity, this.transform);
        FX.transform.localScale = Vector3.one;

        GameObject textGO = FloatingText.CreateGameObject(InfoTextColorID.Green);
		
		string friend_sent = ScriptLocalization.Dialogs.Friend_Sent_Button;
		FloatingText.InitTextToggler(textGO, friend_sent);
		FloatingText.FinishCreation(textGO, friend_sent, TextTypeID.Text, TextEffectContainer.transform.position, 0.2f, 0f, 0f, 1f, false)
		.OverUI(GiftingIcon).Reparent(TextEffectContainer);

        StartCoroutine(DestroyGiftFXAfterDelay(FX));
    }

    /// <summary>
    /// Runs on this row through StartCoroutine, so it stops if the row is deactivated or destroyed
    /// before the two seconds pass.
    /// </summary>
    IEnumerator DestroyGiftFXAfterDelay(GameObject giftFX)
    {
        yield return new WaitForSeconds(2.0f);

        Destroy(giftFX);
    }

    /// <summary>
    /// The only handler that null-checks its callback. forceCollect affects nothing but the collect
    /// sound, which is skipped when it is true.
    /// </summary>
    public void OnCollectGiftClicked(bool forceCollect = false)
    {
        if (_onCollectGiftClicked != null)
        {
            _onCollectGiftClicked.Invoke(_gift, this);
        }

        if(!forceCollect)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_CollectGift);
        }
    }

    public void OnGiftDeclined()
    {
        _onGiftDeclined.Invoke(_gift, this);
        
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    public void OnVisitClicked()
    {
        _onVisitClicked.Invoke(_user);
    }

    /// <summary>
    /// Swaps to the "request sent" graphic before invoking, matching the state Init shows when a
    /// request was already sent.
    /// </summary>
    public void OnAddFriendClicked()
    {
        FriendAddedGraphic.SetActive(true);
        AddButton.SetActive(false);
        _onAddFriendClicked.Invoke(_user);
    }

    public void OnAcceptFriendClicked()
    {
        _onAcceptRequestClicked.Invoke(_friendRequestModel, this);
        
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_AcceptFriend);
    }

    public void OnDeclineFriendClicked()
    {
        _onDeclineRequestClicked.Invoke(_friendRequestModel, this);
        
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    public void OnBlockFriendClicked()
    {
        _onBlockRequestClicked.Invoke(_friendRequestModel, this);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    public void OnProfileClicked()
    {
        // Opens the ModalEditCamp dialog stacked on top of any open popups, with tapping outside
        // it disabled.
        PopupManager.Show(ModalDialogDefinition.Create("ModalEditCamp").SetExternalTapClose(false), PopupAdditionMode.STACK);
    }

    public void OnReportClicked()
    {
        // Reporting needs the global flag, a user other than a profile-type-1 friend, and a row
        // that is not the own profile.
        if (MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED == false)
            return;

        var isKakaoFriend = (User as GGUserModel.Friend)?.ProfileType == 1;
        bool shouldShowReportButton = MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED && !isKakaoFriend && !IsOwnProfile;
        if (shouldShowReportButton == false)
            return;

        // If we are dealing with a friend or user
        if (_onReportFriendClicked != null && _user != null)
        {
            _onReportFriendClicked.Invoke(_user);
        }
        // If we got a friend request
        else if (_onBlockOrReportFriendRequestClicked != null && _friendRequestModel != null)
        {
            _onBlockOrReportFriendRequestClicked.Invoke(_friendRequestModel, this);
        }
        // If we got a gift request
        else if (_onBlockOrReportGiftRequestClicked != null && _giftRequest != null)
        {
            _onBlockOrReportGiftRequestClicked.Invoke(_giftRequest, this);
        }

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend);
    }

    #endregion
}
