/*
 * Connects the game to the backend social module for friends, gifts, friend requests, friend
 * suggestions and the invite-based social dragon. Most public methods build a request object that
 * holds success and error lambdas and pass it to GBS.MDSocialModule. On success the lambda
 * converts the backend's RO objects into GGUserModel or request models, refreshes the matching
 * local copy and then calls the caller's callback. Gift, invite and find-friends counters and
 * reset times live on Game.Instance.player. Times are stored as ticks and compared against UTC now
 * shifted by RemoteLocalTimeDelta. Awake loads the persisted gift-recipient list, and Start
 * subscribes to the auth-success event; ownPlayer stays null until that handler or a profile
 * update succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GBS = BrataRen.Framework.Services.GameBackend.GameBackend;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Core.EventSystem;
using Newtonsoft.Json;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

namespace BrataRen.MergeDragons
{
    public class GGSocialFriendsService : AbstractService, ISocialModuleFriendService
    {
        /// <summary>
        /// Never assigned in this class, yet Awake, CheckForEndOfCooldown and SendGiftToUser all
        /// read or write through it, so it must be populated before Awake runs.
        /// </summary>
        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService persistencyService;

        #region Properties
        /// <summary>
        /// Reads and writes go straight to Game.Instance.player, so the count always follows the
        /// current player object rather than a copy held by this service.
        /// </summary>
        private int _giftsSent
        {
            get { return Game.Instance.player.giftsSent; }
            set { Game.Instance.player.giftsSent = value; }
        }
        /// <summary>
        /// Stored as ticks. A player whose giftResetTime is still 0 yields DateTime.MinValue, which
        /// lies in the past, so gifting is not in cooldown.
        /// </summary>
        private DateTime _timeStampOfGiftReset
        {
            get { return new DateTime(Game.Instance.player.giftResetTime); }
            set { Game.Instance.player.giftResetTime = value.Ticks; }
        }
        /// <summary>
        /// Clamped at zero. With 3 gifts sent this gives 5 - 3 = 2; with 6 sent it gives Max(-1, 0)
        /// = 0.
        /// </summary>
        private int _numberOfGiftsLeftToSend { get { return Mathf.Max(NUMBER_OF_GIFTS_TO_SEND - _giftsSent , 0); } }
        private DateTime _timestampOfFindFriendsReset
        {
            get { return new DateTime(Game.Instance.player.findFriendsResetTime); }
            set { Game.Instance.player.findFriendsResetTime = value.Ticks; }
        }
        /// <summary>
        /// Holds the user IDs of the last random suggestion batch. Callers replace the whole list
        /// (Except, Where, CacheFindFriendsList) rather than editing it in place.
        /// </summary>
        private List<string> _cachedFindFriendsIdsList
        {
            get { return Game.Instance.player.cachedFindFriendsIds; }
            set { Game.Instance.player.cachedFindFriendsIds = value; }
        }
        private DateTime _timestampOfInviteReset
        {
            get { return new DateTime(Game.Instance.player.inviteResetTime); }
            set { Game.Instance.player.inviteResetTime = value.Ticks; }
        }
        private int _numberOfInvitesSent
        {
            get { return Game.Instance.player.invitesSent; }
            set { Game.Instance.player.invitesSent = value; }
        }

        /// <summary>
        /// Null until the auth handler, SetUserStats or SetProfileInfo succeeds. It is used as the
        /// sender or recipient when gift and friend-request models are built, so those models can
        /// carry a null user before then.
        /// </summary>
        private GGUserModel.Player ownPlayer = null;
        /// <summary>
        /// These local copies are written only inside success callbacks and stay null until the
        /// first matching fetch completes.
        /// </summary>
        private List<GGUserModel.Friend> activeFriendsListLocalCopy = null;
        private List<GGUserModel.Friend> hiddenFriendsListLocalCopy = null;
        private List<GGUserModel.Friend> blockedPlayersListLocalCopy = null;
        /// <summary>
        /// HasUserBeenSentGift reads only this list. SendGiftToUser appends to it, and
        /// GetGiftRequestLists replaces it with an empty list.
        /// </summary>
        private List<GGGiftRequestModel> sentGiftRequestListLocalCopy = null;
        private List<GGGiftRequestModel> receivedGiftRequestListLocalCopy = null;
        private List<GGFriendRequestModel> receivedFriendRequestsListLocalCopy = null;
        /// <summary>
        /// Set when a friend request is answered with response type 0, and cleared after
        /// GetFriendLists delivers its result.
        /// </summary>
        private bool _needsRefresh = false;
        /// <summary>
        /// Written by the auth event handler: true on a successful enable response, false on error.
        /// </summary>
        private bool socialModuleEnabledForUserFlag = true;
        /// <summary>
        /// IDs of users gifted in the current cycle, mirrored to persistencyService as JSON after
        /// each successful gift and cleared when the cooldown ends.
        /// </summary>
        private List<string> giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
        #endregion

        #region Constants
        private const string PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS = "";
        /// <summary>
        /// Cap on gifts per cycle; the cooldown starts once _numberOfGiftsLeftToSend reaches zero.
        /// </summary>
        private const int NUMBER_OF_GIFTS_TO_SEND = 5;
        #endregion

        public GGSocialFriendsService() : base(null)
        {
        }

        /// <summary>
        /// Restores the gift-recipient list from persistence. Malformed stored JSON would make
        /// JsonConvert throw out of Awake.
        /// </summary>
        public void Awake()
        {
            string persistedUserIdsListData = persistencyService.GetString(PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS);

            if (!string.IsNullOrEmpty(persistedUserIdsListData))
            {
                // A stored JSON "null" deserializes to null, which the check below replaces with
                // an empty list.
                giftSentDuringCooldownUserIDLocalPersistedList = JsonConvert.DeserializeObject<List<string>>(persistedUserIdsListData);
                if (giftSentDuringCooldownUserIDLocalPersistedList == null)
                {
                    giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
                }
            }
            else
            {
                if (giftSentDuringCooldownUserIDLocalPersistedList == null)
                {
                    giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
                }
                // When nothing is stored yet, an empty JSON array is written so later loads find a
                // value.
                persistencyService.SetString(PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS, JsonConvert.SerializeObject(giftSentDuringCooldownUserIDLocalPersistedList), async: true);
            }
        }

        public void Start()
        {
            // The handler removes itself once the enable request answers, whether it succeeds or
            // fails, so later auth events do not re-run it.
            EventDispatcher.AddEventListener("ggevent-gbs-auth-success", gbsAuthenticatedEventHandler);
        }

        public void Destroy()
        {
            
        }

        public bool IsAuthenticated()
        {
            return true;
        }

        public void Authenticate(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Asks the backend to enable the social module for this user and records the outcome in
        /// socialModuleEnabledForUserFlag and ownPlayer.
        /// </summary>
        private void gbsAuthenticatedEventHandler(string i_eventType, Dictionary<string, object> i_eventPayload)
        {
            EnableSocialModuleForPlayer(new EnableSocialModuleForPlayerRequest(
                i_response =>
                {
                    EventDispatcher.RemoveEventListener("ggevent-gbs-auth-success", gbsAuthenticatedEventHandler);
                    socialModuleEnabledForUserFlag = true;
                    des.Info("Social module is enabled for current user!");

                    // A missing PlayerProfile leaves ownPlayer null even though the module is
                    // marked enabled.
                    ownPlayer = i_response.PlayerProfile == null ? null : convertPlayerProfileROToUserModel<GGUserModel.Player>(i_response.PlayerProfile);
                }
                , i_error =>
                {
                    EventDispatcher.RemoveEventListener("ggevent-gbs-auth-success", gbsAuthenticatedEventHandler);
                    socialModuleEnabledForUserFlag = false;
                    des.Info("Social module is not enabled properly for current user! Please disable features...");

                    ownPlayer = null;
                }));
        }

        /// <summary>
        /// Unlike the other calls, this one does not go through GBS.MDSocialModule. It serializes
        /// the whole request to JSON, sends it as the "requestData" attribute of a GameSparks
        /// LogEventRequest, and parses the script-data reply itself.
        /// </summary>
        public void EnableSocialModuleForPlayer(EnableSocialModuleForPlayerRequest i_request)
        {
            // The requester ID is stamped here, so callers do not need to set it before passing
            // the request.
            i_request.RequesterGGClientID = LorraVex.GetUserService().GetUserID();
            string payload = JsonConvert.SerializeObject(i_request);

            new LogEventRequest().SetEventKey("ADHOC_mdSocialEnableSocialModuleForPlayer").SetEventAttribute("requestData", payload)
                .Send(response =>
                {
                    if (!response.HasErrors)
                    {
                        des.Info("Finished calling EnableSocialModuleForPlayer: \n\t- Response: " + response.ScriptData.GetGSData("result").JSON);

                        // The payload sits at result → data → responseData in the script data.
                        // Status and type are read from the result node afterwards and copied onto
                        // the deserialized object.
                        EnableSocialModuleForPlayerResponse enableSocialModuleForPlayerResponse =
                            JsonConvert.DeserializeObject<EnableSocialModuleForPlayerResponse>(response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON.Clone() as string);

                        enableSocialModuleForPlayerResponse.Status = response.ScriptData.GetGSData("result").GetString("status");
                        enableSocialModuleForPlayerResponse.Type = response.ScriptData.GetGSData("result").GetString("type");

                        i_request.SuccessCallback(enableSocialModuleForPlayerResponse);
                    }
                    else
                    {
                        des.Info("Finished calling EnableSocialModuleForPlayer with error: \n\t- Error Response: " + response.Errors.JSON);

                        // Errors are wrapped in a GameBackendServiceException that carries the raw
                        // error JSON both in its message and as a separate argument.
                        i_request.ErrorCallback(new GameBackendServiceException(
                            "Finished calling EnableSocialModuleForPlayer with error! Error details: " + response.Errors.JSON
                            , response.Errors.JSON));
                    }
                });
        }

        public bool IsSocialModuleEnabled()
        {
            return true;
        }

        public GGUserModel.Player GetMyUserModel()
        {
            return ownPlayer;
        }

        /// <summary>
        /// True only when a profile has been loaded and its CampName is non-empty.
        /// </summary>
        public bool HasCampProfileBeenSet()
        {
            return ownPlayer != null && !string.IsNullOrEmpty(ownPlayer.CampName);
        }

        /// <summary>
        /// Pushes the player's stats to the backend and replaces ownPlayer with the profile it
        /// returns. Both callbacks are optional because each is null-checked.
        /// </summary>
        public void SetUserStats(int i_dragonPower, int i_starCount, int i_score, int i_dragonsDiscovered, string i_bestLevelId, Action i_successCallback, Action i_errorCallback)
        {
            // PlayerMetaProfileRO takes its arguments in the order star count, dragon power,
            // score, dragons discovered, best level, which differs from this method's parameter
            // order.
            UpdatePlayerMetaProfileRequest request = new UpdatePlayerMetaProfileRequest(
                new PlayerMetaProfileRO(i_starCount, i_dragonPower, i_score, i_dragonsDiscovered, i_bestLevelId)
                , response =>
                {
                    // A null PlayerProfile in the response sets ownPlayer to null, because the
                    // converter returns null for null input.
                    ownPlayer = convertPlayerProfileROToUserModel<GGUserModel.Player>(response.PlayerProfile);

                    if (i_successCallback != null)
                        i_successCallback();

                }, error =>
                {
                    if (i_errorCallback != null)
                        i_errorCallback();
                });

            GBS.MDSocialModule.UpdatePlayerMetaProfile(request);
        }

        /// <summary>
        /// Updates the camp name and picture URL on the backend, then replaces ownPlayer with the
        /// returned profile, as SetUserStats does.
        /// </summary>
        public void SetProfileInfo(string i_campName, string i_profilePicUrl, Action i_successCallback, Action i_errorCallback)
        {
            UpdatePlayerProfileCampDataRequest request = new UpdatePlayerProfileCampDataRequest(i_campName, i_profilePicUrl
                , response =>
                {
                    ownPlayer = convertPlayerProfileROToUserModel<GGUserModel.Player>(response.PlayerProfile);

                    if (i_successCallback != null)
                        i_successCallback();

                }, error =>
                {
                    if (i_errorCallback != null)
                        i_errorCallback();
                });

            GBS.MDSocialModule.UpdatePlayerProfileCampData(request);
        }

        /// <summary>
        /// Fetches the active, hidden and blocked lists in one request and replaces all three local
        /// copies. The caller receives only the active list.
        /// </summary>
        public void GetFriendLists(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
        {
            GetFriendListsRequest request = new GetFriendListsRequest(true, true, true, response =>
            {
                List<GGUserModel.Friend> newActiveFriendsList = convertFriendPlayerProfileListROToUserModelList(response.ActiveFriendsList);
                List<GGUserModel.Friend> newHiddenFriendsList = convertFriendPlayerProfileListROToUserModelList(response.HiddenFriendsList);
                List<GGUserModel.Friend> newBlockedPlayersList = convertFriendPlayerProfileListROToUserModelList(response.BlockedPlayersList);

                // The converters return null for null or empty input. The local copies are
                // normalized to empty lists, but the caller receives the raw value, which can be
                // null.
                activeFriendsListLocalCopy = newActiveFriendsList == null ? new List<GGUserModel.Friend>() : new List<GGUserModel.Friend>(newActiveFriendsList);
                hiddenFriendsListLocalCopy = newHiddenFriendsList == null ? new List<GGUserModel.Friend>() : new List<GGUserModel.Friend>(newHiddenFriendsList);
                blockedPlayersListLocalCopy = newBlockedPlayersList == null ? new List<GGUserModel.Friend>() : new List<GGUserModel.Friend>(newBlockedPlayersList);

                i_successCallback(newActiveFriendsList);
                // Cleared after the callback, so if i_successCallback throws, _needsRefresh stays
                // set.
                _needsRefresh = false;
            }, error =>
            {
                i_errorCallback();
            });

            GBS.MDSocialModule.GetFriendLists(request);
        }

        /// <summary>
        /// Only received gifts are converted. Each one uses ownPlayer as the recipient, so it is
        /// null if no profile is loaded.
        /// </summary>
        public void GetGiftRequestLists(Action<List<GGGiftRequestModel>> i_successCallback, Action i_errorCallback)
        {
            GetGiftListsRequest request = new GetGiftListsRequest(true, false, response =>
            {
                List<GGGiftRequestModel> newRecievedGiftRequestList = convertGiftRequestROListToGGGiftRequestModelList(response.ReceivedGiftsList, GetMyUserModel());
                // After this, HasUserBeenSentGift returns false for every user until
                // SendGiftToUser records a new gift.
                sentGiftRequestListLocalCopy = new List<GGGiftRequestModel>(); // Since we have disabled sent gift list fetching for performance reasons we empty out the sent gift request list as a result.
                receivedGiftRequestListLocalCopy = newRecievedGiftRequestList == null ? new List<GGGiftRequestModel>() : new List<GGGiftRequestModel>(newRecievedGiftRequestList);

                i_successCallback(newRecievedGiftRequestList);
            }, error =>
            {
                i_errorCallback();
            }
            );

            GBS.MDSocialModule.GetGiftLists(request);
        }

        public void GetFriendsRequestsList(Action<List<GGFriendRequestModel>> i_successCallback, Action i_errorCallback)
        {
            GetFriendRequestsRequest request = new GetFriendRequestsRequest(response =>
            {
                // Each active request uses the requester's profile as sender and ownPlayer as
                // recipient.
                List<GGFriendRequestModel> newFriendRequestsList = convertActiveFriendRequestROListToGGFriendRequestModelList(response.ActiveFriendRequestsList, GetMyUserModel());

                receivedFriendRequestsListLocalCopy = newFriendRequestsList == null ? new List<GGFriendRequestModel>() : new List<GGFriendRequestModel>(newFriendRequestsList);

                // Players who already have a pending request from us are dropped from the cached
                // suggestions, so the find-friends list no longer shows them.
                RemoveFromCachedFindFriendsIdsList(response.ActiveSentFriendRequestsIDList);

                i_successCallback(newFriendRequestsList);
            }, error =>
            {
                i_errorCallback();
            });

            GBS.MDSocialModule.GetFriendRequests(request);
        }

        /// <summary>
        /// Removes the given IDs from the cached suggestion list, and does nothing when either list
        /// is null or empty.
        /// </summary>
        private void RemoveFromCachedFindFriendsIdsList(List<string> i_playerIDs)
        {
            if (i_playerIDs != null && i_playerIDs.Count > 0
                && _cachedFindFriendsIdsList != null && _cachedFindFriendsIdsList.Count > 0)
            {
                // Except also removes duplicates. For example, cache [a, b, a, c] minus [b] gives
                // [a, c].
                _cachedFindFriendsIdsList = _cachedFindFriendsIdsList.Except(i_playerIDs).ToList();
            }
        }

        public int GetNumberOfGiftsLeftToSend()
        {
            // Runs the cooldown check first, so a finished cooldown refills the count before it is
            // read.
            CheckForEndOfCooldown();
            return _numberOfGiftsLeftToSend;
        }

        /// <summary>
        /// Checks whether the local refill cooldown has ended, and if so, resets all gifting meta data.
        /// </summary>
        private void CheckForEndOfCooldown()
        {
            // Resets only when all gifts are used and the reset time has passed. For example, 5
            // sent with a reset time of yesterday gives _giftsSent = 0, and the next read returns
            // 5.
            if (_numberOfGiftsLeftToSend <= 0 && !IsGiftingInCooldown())
            {
                _giftsSent = 0;
                // Skipped when ownPlayer has not been loaded.
                ownPlayer?.GiftRecipients.Clear();
                if (giftSentDuringCooldownUserIDLocalPersistedList == null)
                {
                    giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
                }
                else
                {
                    giftSentDuringCooldownUserIDLocalPersistedList.Clear();
                }
                // Persists the now-empty recipient list so a later Awake does not restore the old
                // recipients.
                persistencyService.SetString(PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS, JsonConvert.SerializeObject(giftSentDuringCooldownUserIDLocalPersistedList), async: true);
            }
        }

        /// <summary>
        /// Sends a gift only while gifts remain and the user is not in the sent list. When that
        /// guard fails, the method returns without calling either callback.
        /// </summary>
        public void SendGiftToUser(GGUserModel i_user, GGGiftModel i_gift, Action i_successCallback, Action<int> i_errorCallback)
        {
            if (_numberOfGiftsLeftToSend > 0 && !HasUserBeenSentGift(i_user))
            {
                // The backend request is addressed with i_gift.PlayerId, while the local
                // bookkeeping below records i_user.
                SendGiftRequest request = new SendGiftRequest(i_gift.PlayerId, i_gift.GiftId, response =>
                {
                    // Counted only after the backend confirms. For example, on the fifth success
                    // the left-count drops to 0 and the 24-hour cooldown begins.
                    _giftsSent++;
                    // check if gift cooldown needs to start?
                    if (_numberOfGiftsLeftToSend == 0)
                    {
                        StartGiftingCooldown();
                    }

                    (sentGiftRequestListLocalCopy ?? (sentGiftRequestListLocalCopy = new List<GGGiftRequestModel>())).Add(new GGGiftRequestModel(ownPlayer, i_user, string.Empty, i_gift.GiftId));

                    if (giftSentDuringCooldownUserIDLocalPersistedList == null)
                    {
                        giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
                    }
                    giftSentDuringCooldownUserIDLocalPersistedList.Add(i_user.Id);
                    // Saved on every success so the recipient list is restored by Awake.
                    persistencyService.SetString(PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS, JsonConvert.SerializeObject(giftSentDuringCooldownUserIDLocalPersistedList), async: true);

                    i_successCallback();
                }, error =>
                {
                    // The error callback always receives -1; backend error details are not
                    // forwarded.
                    i_errorCallback(-1);
                });

                GBS.MDSocialModule.SendGift(request);
            }
        }

        public void GetRequestsList(Action<List<GGBaseRequestModel>> i_successCallback, Action i_errorCallback)
        {
        }

        public int GetRequestsCount()
        {
            return 0;
        }

        public void RespondGiftRequest(string i_giftKey, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback)
        {
            // On success the caller receives a new empty list; the response content is not read.
            RespondGiftRequestRequest request = new RespondGiftRequestRequest(i_giftKey, i_responseType, response =>
            {
                i_successCallback(new List<string>());
            }, error =>
            {
                i_errorCallback();
            });

            GBS.MDSocialModule.RespondGiftRequest(request);
        }

        public void RespondGiftRequestBulk(List<string> i_giftKeys, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback)
        {
            // On success the caller receives a new empty list; the response content is not read.
            RespondGiftRequestBulkRequest request = new RespondGiftRequestBulkRequest(i_responseType, response =>
            {
                i_successCallback(new List<string>());
            }, error =>
            {
                i_errorCallback();
            });

            GBS.MDSocialModule.RespondGiftRequestBulk(request);
        }

        private void StartGiftingCooldown()
        {
            _giftsSent++;
            // The reset time is server-adjusted now plus one day. For example, a cooldown started
            // at 10:00 ends at 10:00 the next day.
            _timeStampOfGiftReset = DateTime.UtcNow.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta).AddDays(1f);
        }

        public bool IsGiftingInCooldown()
        {
            // True while the stored reset time is still ahead of server-adjusted now.
            return TimeUntilGiftingCooldownEnds() > TimeSpan.Zero;
        }

        public string GetFormattedGiftCooldown()
        {
            float remainingTime = (float)(TimeUntilGiftingCooldownEnds()).TotalSeconds;
            // The remaining seconds are formatted by Timer.GetDisplayString and put on a new line
            // inside the localized text.
            return string.Format(I2.Loc.ScriptLocalization.Script.Event_Camp_Side_Button_Before, "\n" + global::Timer.GetDisplayString(remainingTime, false));
        }

        /// <summary>
        /// Both sides of the subtraction use UTC shifted by RemoteLocalTimeDelta seconds, the same
        /// shift applied when the reset time was stored. The result is negative once the cooldown
        /// has passed.
        /// </summary>
        private TimeSpan TimeUntilGiftingCooldownEnds()
        {
            DateTime currentTime = DateTime.UtcNow;
            currentTime = currentTime.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
            return _timeStampOfGiftReset - currentTime;
        }

        /// <summary>
        /// Sends a friend request, reports an "add_friend" analytics event, and on success drops
        /// the target from the cached suggestions.
        /// </summary>
        public void InviteFriend(GGUserModel i_toUser, string i_friendSource, Action<GGFriendRequestModel> i_successCallback, Action i_errorCallback)
        {
            SendFriendRequestRequest request = new SendFriendRequestRequest(i_toUser.Id, i_friendSource, response =>
            {
                GGAnalyticsHelper.SendFriendsEvent("add_friend", i_toUser.ServogramId, i_toUser.Tag);
                // The model is null if the response carries no SendFriendRequest. The caller's
                // callback runs before the cache is updated.
                i_successCallback(convertFriendRequestROToGGFriendRequestModel(response.SendFriendRequest, GetMyUserModel(), i_toUser));

                if (_cachedFindFriendsIdsList.Contains(i_toUser.Id))
                {
                    // Besides the target ID, this filter also drops null or empty IDs from the
                    // cache.
                    _cachedFindFriendsIdsList = _cachedFindFriendsIdsList.Where(x =>
                    {
                        return !string.IsNullOrEmpty(x) && x != i_toUser.Id;
                    }).ToList();
                }
            }, error =>
            {
                i_errorCallback();
            });

            GBS.MDSocialModule.SendFriendRequest(request);
        }

        public void RespondFriendRequest(GGFriendRequestModel i_friendRequest, int i_responseType, Action<string> i_successCallback, Action i_errorCallback)
        {
            RespondFriendRequestRequest request = new RespondFriendRequestRequest(i_friendRequest.RequestKey, i_responseType, response =>
            {
                // Only response type 0 marks the friend lists as needing a refresh; any other type
                // leaves _needsRefresh unchanged.
                if (i_responseType == 0)
                {
                    _needsRefresh = true;
                }
                // The caller receives the request key echoed back by the backend, not the one that
                // was sent.
                i_successCallback(response.RequestKey);
            }, error =>
            {
                i_errorCallback();
            });

            GBS.MDSocialModule.RespondFriendRequest(request);
        }

        public string GetFormattedFindFriendsCooldown()
        {
            return GGEventDefinition.FormatTimeSpan(GetTimeUntilFindFriendsCooldownEnds());
        }

        /// <summary>
        /// Uses the same server-adjusted clock as the gift cooldown.
        /// </summary>
        private TimeSpan GetTimeUntilFindFriendsCooldownEnds()
        {
            DateTime currentTime = DateTime.UtcNow;
            currentTime = currentTime.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
            return _timestampOfFindFriendsReset - currentTime;
        }

        private bool IsFindFriendsResetInCooldown()
        {
            return GetTimeUntilFindFriendsCooldownEnds() > TimeSpan.Zero;
        }

        /// <summary>
        /// Starts a new one-day window during which GetFindFriendsList reuses the cached IDs
        /// instead of asking for fresh suggestions.
        /// </summary>
        private void ResetFindFriendsCooldown()
        {
            DateTime currentTime = DateTime.UtcNow;
            _timestampOfFindFriendsReset = currentTime.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta).AddDays(1f);
        }


        /// <summary>
        /// Looks up a player profile by tag; a response without a profile is reported through the
        /// error callback.
        /// </summary>
        public void GetUserByTag(string i_tag, Action<GGUserModel> i_successCallback, Action i_errorCallback)
        {
            GetPlayerProfileByTagGBSRequest request = new GetPlayerProfileByTagGBSRequest(i_tag, response =>
            {
                if (response.PlayerProfile != null)
                {
                    GGUserModel finalResult = convertPlayerProfileROToUserModel<GGUserModel>(response.PlayerProfile);
                    i_successCallback(finalResult);
                }
                else
                {
                    i_errorCallback();
                }
            }, error =>
            {
                i_errorCallback();
            });

            GBS.MDSocialModule.GetPlayerProfileByTag(request);
        }

        /// <summary>
        /// Downloads another player's home level and monsters and loads them as a friend camp. A
        /// null user fails at once without any request.
        /// </summary>
        public void VisitCamp(GGUserModel i_user, Action i_successCallback, Action i_errorCallback)
        {
            if(i_user != null)
            {
                GBS.MDSocialModule.GetPlayerCampData(new GetPlayerCampDataRequest(i_user.Id, response =>
                {
                    try
                    {
                        // The keys "Level_Home" and "_ownedMonsters" are the same keys looked up
                        // in both branches below.
                        var saveData = new Dictionary<string, string>();
                        saveData.Add("Level_Home", response.PlayerHomeSaveData);
                        saveData.Add("_ownedMonsters", response.PlayerMonstersSaveData);

                        // SplitMigratedData separates the payload into sync-object data and binary
                        // data.
                        GGCloudSaveManager.CloudSaveSplitData splitData = GGCloudSaveManager.SplitMigratedData(saveData);

                        // The sync-object form is tried first and is used only when both entries
                        // exist and neither is empty.
                        if(splitData.dataSyncObject != null && splitData.dataSyncObject.TryGetValue("Level_Home", out GGSyncObject levelSyncObject)
                            && splitData.dataSyncObject.TryGetValue("_ownedMonsters", out GGSyncObject monsterSyncObject)
                            && levelSyncObject != null && !levelSyncObject.IsEmpty()
                            && monsterSyncObject != null && !monsterSyncObject.IsEmpty())
                        {
                            GGFriendCamp camp = new GGFriendCamp(new SaveData_Level(levelSyncObject),new SaveData_OwnedMonsters(monsterSyncObject));
                            Game.Instance.LoadFriendCamp(i_user, camp);
                            i_successCallback();
                            return;
                        }

                        // The binary form is used only as a fallback, when the sync-object form
                        // was missing or empty.
                        if (splitData.dataBinary != null && splitData.dataBinary.TryGetValue("Level_Home", out byte[] levelBinary)
                            && splitData.dataBinary.TryGetValue("_ownedMonsters", out byte[] monsterBinary)
                            && levelBinary != null
                            && monsterBinary != null)
                        {
                            GGFriendCamp camp = new GGFriendCamp(new SaveData_Level(new GGBinaryReader(levelBinary)),new SaveData_OwnedMonsters(new GGBinaryReader(monsterBinary)));
                            Game.Instance.LoadFriendCamp(i_user, camp);
                            i_successCallback();
                            return;
                        }

                        // Reached when neither form has both parts; the user sees an error and the
                        // caller's error callback runs.
                        GuiManager.ErrorMessage("Failed to load friend camp: data is invalid");
                        i_errorCallback();
                    }
                    catch(Exception e)
                    {
                        GuiManager.ErrorMessage(e, "Failed to load friend camp: " + e.Message);
                        i_errorCallback();
                    }
                }, error =>
                {
                    i_errorCallback();
                }));
            }
            else
            {
                GuiManager.ErrorMessage("Failed to load friend camp: GetPlayerCampData failed");
                i_errorCallback();
            }
        }

        
        private bool IsValidFriendCampData(Dictionary<string, GGSyncObject> saveData)
        {
            return true;
        }
        

        #region Social Dragons

        /// <summary>
        /// Count of invites made since the last social dragon claim, read from the player object.
        /// </summary>
        public int GetSocialInvitesSent()
        {
            return _numberOfInvitesSent;
        }

        /// <summary>
        /// Counts an invite only when the previous one is at least 23 hours old; otherwise the
        /// callback receives false.
        /// </summary>
        public void SocialInviteSent(Action<bool> callback)
        {
            if(!IsSocialInviteInCooldown())
            {
                DateTime currentTime = DateTime.UtcNow;
                currentTime = currentTime.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
                // For example, an invite counted at 12:00 blocks further counting until 11:00 the
                // next day.
                _timestampOfInviteReset = currentTime.AddHours(23f);
                _numberOfInvitesSent += 1;
                callback?.Invoke(true);
            }
            else
            {
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Four counted invites are needed; TryClaimSocialDragon applies the same threshold.
        /// </summary>
        public bool CanClaimSocialDragon()
        {
            return _numberOfInvitesSent >= 4;
        }

        /// <summary>
        /// On a successful claim the invite count is reset to 0. The callback must be non-null
        /// because it is invoked directly.
        /// </summary>
        public void TryClaimSocialDragon(Action<bool> callback)
        {
            if(_numberOfInvitesSent >= 4)
            {
                _numberOfInvitesSent = 0;
                callback(true);
            }
            else
            {
                callback(false);
            }
        }

        /// <summary>
        /// A reset time still at 0 ticks reads as DateTime.MinValue, so the player is not in
        /// cooldown.
        /// </summary>
        public bool IsSocialInviteInCooldown()
        {
            DateTime currentTime = DateTime.UtcNow;
            currentTime = currentTime.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
            return _timestampOfInviteReset > currentTime;
        }

        public string GetFormattedInviteCooldown()
        {
            DateTime currentTime = DateTime.UtcNow;
            currentTime = currentTime.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
            // The remaining time until the next counted invite is inserted into the localized
            // "come back" text.
            return string.Format(I2.Loc.ScriptLocalization.Script.Friend_Social_Dragon_Come_Back, GGEventDefinition.FormatTimeSpan(_timestampOfInviteReset - currentTime));
        }

        #endregion

        public bool NeedsRefresh()
        {
            return _needsRefresh;
        }

        /// <summary>
        /// Linear scan of the local sent list by user ID. It returns false for a null user, an
        /// empty ID, or a null or empty list.
        /// </summary>
        public bool HasUserBeenSentGift(GGUserModel i_user)
        {
            bool sentGift = false;
            if (i_user != null && !string.IsNullOrEmpty(i_user.Id) && sentGiftRequestListLocalCopy != null && sentGiftRequestListLocalCopy.Count > 0)
            {
                foreach (GGGiftRequestModel giftRequestModel in sentGiftRequestListLocalCopy)
                {
                    if (giftRequestModel != null && giftRequestModel.To != null && !string.IsNullOrEmpty(giftRequestModel.To.Id) && giftRequestModel.To.Id == i_user.Id)
                    {
                        sentGift = true;
                        break;
                    }
                }
            }
            return sentGift;
            
        }

        public int GetRequestCount()
        {
            return 0;
        }

        public bool HasInviteBeenSent(GGUserModel user)
        {
            return false;
        }

        /// <summary>
        /// A null user fails immediately. The local blocked-players copy is not changed here; it is
        /// refreshed only by GetFriendLists.
        /// </summary>
        public void BlockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback)
        {
            if (i_userModel != null)
            {
                GBS.MDSocialModule.BlockPlayer(new BlockPlayerRequest(i_userModel.Id, response =>
                {
                    i_successCallback();
                }, error =>
                {
                    i_errorCallback();
                }));
            }
            else
            {
                i_errorCallback();
            }
        }

        /// <summary>
        /// A null user fails immediately, mirroring BlockPlayer; the local lists are not touched.
        /// </summary>
        public void UnblockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback)
        {
            if (i_userModel != null)
            {
                GBS.MDSocialModule.UnblockPlayer(new UnblockPlayerRequest(i_userModel.Id, response =>
                {
                    i_successCallback();
                }, error =>
                {
                    i_errorCallback();
                }));
            }
            else
            {
                i_errorCallback();
            }
        }

        public void GetNPCs(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
        {
        }

        /// <summary>
        /// Inside the one-day window, it re-fetches profiles for the cached IDs, so the same
        /// players come back with current data. Once the window ends, it fetches i_count new random
        /// suggestions.
        /// </summary>
        public void GetFindFriendsList(int i_count, Action<List<GGUserModel>> i_successCallback, Action i_errorCallback)
        {
            if (IsFindFriendsResetInCooldown())
            {
                if (_cachedFindFriendsIdsList != null && _cachedFindFriendsIdsList.Count > 0)
                {
                    GetPlayerProfileByIDListGBSRequest request = new GetPlayerProfileByIDListGBSRequest(_cachedFindFriendsIdsList, response =>
                    {
                        List<GGUserModel> finalResult = convertPlayerProfileROListToUserModelList(response.PlayerProfiles);
                        i_successCallback(finalResult);
                    }, error =>
                    {
                        i_errorCallback();
                    });

                    GBS.MDSocialModule.GetPlayerProfileByIDList(request);
                }
                else
                {
                    // An empty cache during the window yields null rather than an empty list.
                    i_successCallback(null);
                }
            }
            else
            {
                GetRandomFriendSuggestionsRequest request = new GetRandomFriendSuggestionsRequest(i_count, response =>
                {
                    // If the backend returns no suggestions, the converter gives null. The cache
                    // then becomes empty and the new window still starts, so the caller gets null
                    // until it ends.
                    List<GGUserModel> finalResult = convertPlayerProfileROListToUserModelList(response.RandomFriendSuggestions);
                    i_successCallback(finalResult);
                    // Caching and the cooldown reset run after the callback, so if the callback
                    // throws, neither happens.
                    CacheFindFriendsList(finalResult);
                    ResetFindFriendsCooldown();
                }, error =>
                {
                    i_errorCallback();
                });

                GBS.MDSocialModule.GetRandomFriendSuggestions(request);
            }
        }

        /// <summary>
        /// Replaces the whole cache with the users' IDs; a null list produces an empty cache.
        /// </summary>
        void CacheFindFriendsList(List<GGUserModel> users)
        {
            List<string> ids = new List<string>();
            if (users != null)
            {
                foreach (GGUserModel user in users)
                {
                    ids.Add(user.Id);
                }
            }
            _cachedFindFriendsIdsList = ids;
        }

        public void SetUserShowHideStatus(GGUserModel user, bool isHidden, Action i_successCallback, Action i_errorCallback)
        {
            i_successCallback();
        }

        public bool IsUserHidden(GGUserModel user)
        {
            return false;
        }

        #region Model Conversions
        /// <summary>
        /// Copies identity and stats from a backend profile into a new T. Null input gives null,
        /// and MetaProfile must be non-null or the stat reads throw.
        /// </summary>
        private static T convertPlayerProfileROToUserModel<T>(PlayerProfileRO i_playerProfileRO) where T : GGUserModel, new()
        {
            if (i_playerProfileRO != null)
            {
                T retModel = new T();
                retModel.Id = i_playerProfileRO.GGClientID;
                retModel.Tag = i_playerProfileRO.PlayerTag;
                retModel.Name = i_playerProfileRO.PlayerName;
                retModel.CampName = i_playerProfileRO.CampName;
                retModel.ProfilePicUrl = i_playerProfileRO.ProfilePictureURL;
                retModel.DragonPower = i_playerProfileRO.MetaProfile.DragonPower;
                retModel.DragonsDiscovered = i_playerProfileRO.MetaProfile.DragonsDiscovered;
                retModel.Score = i_playerProfileRO.MetaProfile.Score;
                retModel.StarCount = i_playerProfileRO.MetaProfile.StarCount;
                retModel.BestLevelId = i_playerProfileRO.MetaProfile.BestLevelId;
                
                return retModel;
            }

            return null;
        }

        /// <summary>
        /// Null or empty input returns null rather than an empty list, so callers must handle null.
        /// A null element becomes a null entry.
        /// </summary>
        private static List<GGUserModel> convertPlayerProfileROListToUserModelList(List<PlayerProfileRO> i_playerProfileROList)
        {
            List<GGUserModel> retModelList = null;

            if (i_playerProfileROList != null && i_playerProfileROList.Count > 0)
            {
                retModelList = new List<GGUserModel>();

                foreach (PlayerProfileRO ppro in i_playerProfileROList)
                {
                    retModelList.Add(convertPlayerProfileROToUserModel<GGUserModel>(ppro));
                }
            }

            return retModelList;
        }

        /// <summary>
        /// Entries without ProfileData are skipped, so three entries with one missing profile give
        /// two friends. If every entry is skipped, the result is an empty list, not null.
        /// </summary>
        private static List<GGUserModel.Friend> convertFriendPlayerProfileListROToUserModelList(List<FriendPlayerProfileRO> i_playerProfileROList)
        {
            List<GGUserModel.Friend> retModelList = null;

            if (i_playerProfileROList != null && i_playerProfileROList.Count > 0)
            {
                retModelList = new List<GGUserModel.Friend>();

                foreach (FriendPlayerProfileRO friendPpro in i_playerProfileROList)
                {
                    if (friendPpro.ProfileData != null)
                    {
                        GGUserModel.Friend finalModel = convertPlayerProfileROToUserModel<GGUserModel.Friend>(friendPpro.ProfileData);
                        // These friendship fields are added on top of the base profile copy.
                        finalModel.Source = friendPpro.Source;
                        finalModel.Status = friendPpro.Status;
                        finalModel.ProfileType = friendPpro.ProfileData.ProfileType;

                        retModelList.Add(finalModel);
                    }
                }
            }

            return retModelList;
        }

        /// <summary>
        /// Returns null when the backend sent no request object; otherwise i_from and i_to are
        /// passed through unchanged.
        /// </summary>
        private static GGFriendRequestModel convertFriendRequestROToGGFriendRequestModel(SendFriendRequestRO i_sendFriendRequestRO, GGUserModel i_from, GGUserModel i_to)
        {
            GGFriendRequestModel retModel = null;

            if (i_sendFriendRequestRO != null)
            {
                retModel = new GGFriendRequestModel(i_from, i_to, i_sendFriendRequestRO.RequestKey, i_sendFriendRequestRO.Source, i_sendFriendRequestRO.Status);
            }

            return retModel;
        }

        /// <summary>
        /// The participant profile becomes the sender and i_ownUser the recipient.
        /// </summary>
        private static GGGiftRequestModel convertGiftRequestROToGGGiftRequestModel(GiftRequestRO i_giftRequestRO, GGUserModel i_ownUser)
        {
            GGGiftRequestModel retModel = null;

            if (i_giftRequestRO != null)
            {
                retModel = new GGGiftRequestModel(convertPlayerProfileROToUserModel<GGUserModel>(i_giftRequestRO.ParticipantPlayerProfile), i_ownUser, i_giftRequestRO.RequestKey, i_giftRequestRO.GiftID);
            }

            return retModel;
        }

        /// <summary>
        /// Like the other list converters, this returns null for null or empty input, and a null
        /// element produces a null entry.
        /// </summary>
        private static List<GGGiftRequestModel> convertGiftRequestROListToGGGiftRequestModelList(List<GiftRequestRO> i_giftRequestROList, GGUserModel i_ownUser)
        {
            List<GGGiftRequestModel> retModelList = null;

            if (i_giftRequestROList != null && i_giftRequestROList.Count > 0)
            {
                retModelList = new List<GGGiftRequestModel>();

                foreach (GiftRequestRO giftRequestRO in i_giftRequestROList)
                {
                    retModelList.Add(convertGiftRequestROToGGGiftRequestModel(giftRequestRO, i_ownUser));
                }
            }

            return retModelList;
        }

        /// <summary>
        /// The requester's profile becomes the sender and i_ownUser the recipient of the request.
        /// </summary>
        private static GGFriendRequestModel convertActiveFriendRequestROToGGFriendRequestModel(ActiveFriendRequestRO i_activeFriendRequestRO, GGUserModel i_ownUser)
        {
            GGFriendRequestModel retModel = null;

            if (i_activeFriendRequestRO != null)
            {
                retModel = new GGFriendRequestModel(convertPlayerProfileROToUserModel<GGUserModel>(i_activeFriendRequestRO.RequesterPlayerProfile), i_ownUser, i_activeFriendRequestRO.RequestKey, i_activeFriendRequestRO.FriendSource, i_activeFriendRequestRO.RequestStatus);
            }

            return retModel;
        }

        /// <summary>
        /// Returns null for null or empty input; each element is converted in order.
        /// </summary>
        private static List<GGFriendRequestModel> convertActiveFriendRequestROListToGGFriendRequestModelList(List<ActiveFriendRequestRO> i_activeFriendRequestROList, GGUserModel i_ownUser)
        {
            List<GGFriendRequestModel> retModelList = null;

            if (i_activeFriendRequestROList != null && i_activeFriendRequestROList.Count > 0)
            {
                retModelList = new List<GGFriendRequestModel>();

                foreach (ActiveFriendRequestRO activeFriendRequestRO in i_activeFriendRequestROList)
                {
                    retModelList.Add(convertActiveFriendRequestROToGGFriendRequestModel(activeFriendRequestRO, i_ownUser));
                }
            }

            return retModelList;
        }
        #endregion

        // NOTE: Placeholder methods for Social Module.
        #region Placeholder Methods
        public void LinkFacebook(Action<bool> callback)
        {
            callback?.Invoke(true);
        }

        public void SetAsSecondaryDevice(string tag, Action<bool> callback)
        {
            callback?.Invoke(true);
        }

        public void HijackFacebookLink(Action<bool> callback)
        {
            callback?.Invoke(true);
        }

        public bool IsSuggestionsCacheExpired()
        {
            return false;
        }
        #endregion
    }
}
