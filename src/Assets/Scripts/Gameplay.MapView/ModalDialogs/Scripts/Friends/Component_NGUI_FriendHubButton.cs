/*
 * Drives the map button that opens the friend hub. Awake loads the saved tip flag and hides the
 * button. Update then waits until a level exists and decides once whether to show the button or
 * switch off the whole object. After that it refreshes the ban icon and the gift-cooldown pip
 * about once a second. The click handler saves the tip flag and opens either the camp-edit dialog
 * or the hub.
 */
using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends.UI
{
    public class Component_NGUI_FriendHubButton : MonoBehaviour
    {
        [SerializeField] private GameObject FriendsHubBannedIcon;
        [SerializeField] private GameObject FriendHubButton;
        [SerializeField] private GameObject FriendNoGiftCooldownPipContainer;

        private int _messageCount;
        private const string FriendTipShownKey = "FRIEND_TIP_SHOWN_KEY";
        private bool _tipShown;
        private global::BrataRen.Framework.Services.Database.IPersistencyService _db;

        private float _nextUpdateTime;

        private bool _didLoadLevel;
        private const float UpdateInterval = 1f;

        private void Awake()
        {
            _db = LorraVex.GetDB();
            _tipShown = _db.GetBool(FriendTipShownKey);
            // Starting at the current time lets the first refresh run on the first frame after the
            // level check passes.
            _nextUpdateTime = Time.time;
            _didLoadLevel = false;
            FriendHubButton.SetActive(false);

            LorraVex.GetFriendService().GetRequestsList(requests => { });
        }

        private void Update()
        {
            // This is a one-time gate. Update returns every frame until a level is loaded, then
            // never repeats this block.
            if (!_didLoadLevel)
            {
                if (global::Game.Instance.CurrentLevel == null)
                {
                    return;
                }

                _didLoadLevel = true;
                if (global::Game.InHomeCampArea &&
                    LorraVex.GetFriendService().IsSocialModuleEnabled() &&
                    GGFriendUtils.IsFriendModeRequirementMet())
                {
                    FriendHubButton.SetActive(true);
                    if (_tipShown)
                    {
                        BouncingArrow.Disable(HelpArrowTypeID.Friends);
                    }
                    else
                    {
                        BouncingArrow.Enable(HelpArrowTypeID.Friends);
                    }
                }
                else
                {
                    // Deactivating the object also stops Update, so the button never appears
                    // outside these conditions.
                    gameObject.SetActive(false);
                    return;
                }
            }

            if (Time.time < _nextUpdateTime)
            {
                return;
            }

            // Adding the interval to the schedule, not to Time.time, keeps a one-second cadence.
            // After a stall from 10 to 13.5, the next frames each refresh until the schedule
            // catches up.
            _nextUpdateTime += UpdateInterval;

            var userState = LorraVex.GetInstogramService().GetUserState();
            var banned = userState.IsBanned() || userState.IsBannedPermanently();
            if (banned)
            {
                // A ban with an expiry is compared against a server-adjusted clock, and a past
                // expiry counts as not banned. A ban without an expiry stays banned.
                if (userState.expireTimestamp != null)
                {
                    var now = DateTime.UtcNow.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
                    var banEnd = TimeUtils.FromEpochSeconds(userState.expireTimestamp.Value);
                    var diff = banEnd - now;
                    if (diff.TotalSeconds < 0)
                    {
                        banned = false;
                    }
                }
            }

            // The ban icon shows only while banned and not authenticated with the friend service.
            var showBanIcon = banned && !LorraVex.GetFriendService().IsAuthenticated();
            // Active state changes only when the value differs from the current one.
            if (FriendsHubBannedIcon.activeSelf != showBanIcon)
            {
                FriendsHubBannedIcon.SetActive(showBanIcon);
            }

            // The pip appears once no gifts are left to send, meaning zero or fewer.
            var showNoGiftCooldownIcon = LorraVex.GetFriendService().GetNumberOfGiftsLeftToSend() <= 0;
            if (FriendNoGiftCooldownPipContainer.activeSelf != showNoGiftCooldownIcon)
            {
                FriendNoGiftCooldownPipContainer.SetActive(showNoGiftCooldownIcon);
            }
        }

        public void OnFriendButtonClicked()
        {
            var userState = LorraVex.GetInstogramService().GetUserState();
            // The click is ignored while the user state reports a ban. Unlike Update, this check
            // does not look at the expiry.
            if (userState.IsBanned() || userState.IsBannedPermanently())
            {
                return;
            }

            if (!_tipShown)
            {
                _tipShown = true;
                _db.SetBool(FriendTipShownKey, _tipShown);
            }

            BouncingArrow.Disable(HelpArrowTypeID.Friends);

            // All three conditions lead to the camp setup dialog. If any one fails, the hub opens
            // instead.
            if (LorraVex.GetFriendService().IsAuthenticated()
                && !LorraVex.GetFriendService().HasCampProfileBeenSet()
                && LorraVex.GetFriendService().GetMyUserModel() != null)
            {
                PopupManager.Show(ModalDialogDefinition
                            .Create("ModalEditCamp")
                            .SetExternalTapClose(false),
                        PopupAdditionMode.STACK);
            }
            else
            {
                PopupManager.Show(ModalDialogDefinition
                            .Create("FriendHub")
                            .SetPersist(true)
                            .SetExternalTapClose(false),
                        PopupAdditionMode.STACK);
            }
        }

        public void OnBanIconClicked()
        {
            // The ban details popup opens only if the state still reports a ban when the icon is
            // tapped.
            var userState = LorraVex.GetInstogramService().GetUserState();
            if (userState.IsBanned() || userState.IsBannedPermanently())
            {
                PopupManager.Show(new ModalBanReceivedDefinition(userState),
                    PopupAdditionMode.STACK);
            }
        }
    }
}
