/*
 * Implements the friends side of the social module over a Nakama session: authentication, profile
 * and stats upload, friend invites and responses, gifts, social-invite rewards, Facebook linking
 * and visits to other players' camps. Almost every public operation is an async void method. It
 * first authenticates lazily through the private Authenticate, which also loads the player model
 * and its gift and invite counters, then reports through success and error callbacks rather than a
 * returned task. Server calls go through GGNakamaFriendApi, while two nested caches, FriendsBook
 * and NotificationsBook, hold friends, pending requests and incoming notifications between polls.
 * Friend suggestions are cached in PlayerPrefs with a four-hour expiry, and Logout wipes all of
 * this state together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nakama;
using UnityEngine;
using Facebook.Unity;
using I2.Loc;
using Newtonsoft.Json;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.VelteNor;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
    public class GGNakamaFriendService : ISocialModuleFriendService, IService
    {
        /// <summary>
        /// Key under which Authenticate stores the player's friend tag in the LorraVex database
        /// each time it succeeds.
        /// </summary>
        public const string FRIEND_TAG_USERPREF = "FRIEND_TAG";
        /// <summary>
        /// Gifts allowed per cooldown window; GetGiftsRemaining subtracts the player's GiftsSent
        /// from it and clamps the result at zero.
        /// </summary>
        private const int GIFT_LIMIT = 5;
        /// <summary>
        /// Number of social invites the player must have recorded before CanClaimSocialDragon
        /// reports true.
        /// </summary>
        private const int INVITE_LIMIT = 4;

        /// <summary>
        /// Shared Nakama session wrapper; the constructor also hands it to _friendApi, so both use
        /// the same client and session.
        /// </summary>
        private GGNakamaSessionApi _sessionApi;
        private GGNakamaFriendApi _friendApi;

        /// <summary>
        /// Current user.
        /// </summary>
        private GGUserModel.Player _myUser;
        /// <summary>
        /// When false, users figure out who they are.
        /// </summary>
        private bool _isAuthenticated;

        /// <summary>
        /// Incoming gift and friend-request notifications, filled by ParseNotifications and trimmed
        /// as the player responds to them.
        /// </summary>
        private NotificationsBook _notifications;
        /// <summary>
        /// Paging cursor passed to GetNotifications; it advances only after a non-empty page has
        /// been parsed successfully, so a failed parse refetches the same page next time.
        /// </summary>
        private string _notificationCursor;
        /// <summary>
        /// Friends plus pending users in both directions, refilled by FetchFriends and updated in
        /// place by invite and notification handling.
        /// </summary>
        private FriendsBook _friendsBook;
    

        public GGNakamaFriendService(GGNakamaSessionApi sessionApi)
        {
            _sessionApi = sessionApi;
            _friendApi = new GGNakamaFriendApi(_sessionApi);

            _friendsBook = new FriendsBook();
            _notifications = new NotificationsBook();
        }

        public void Awake()
        {
        }

        public void Start()
        {
            // Starts authentication without awaiting it and discards the result; later calls
            // re-authenticate on their own if this attempt failed.
            Authenticate();
        }

        public void Destroy()
        {
        }

        public bool IsAuthenticated() { return _isAuthenticated; }
        /// <summary>
        /// Callback form of the private Authenticate for callers that can't await; the callback
        /// receives the same true or false.
        /// </summary>
        public async void Authenticate(Action<bool> callback)
        {
            bool isAuthorized = await Authenticate();
            callback?.Invoke(isAuthorized);
        }

        public bool IsSocialModuleEnabled()
        {
            // Reads the flag from the LorraVex database, falling back to
            // MDConsts.FRIENDS_ENABLED_DEFAULT when it is unset.
            bool socialEnabled = LorraVex.GetDB().GetBool(MDConsts.FRIENDS_ENABLED_FIELD, MDConsts.FRIENDS_ENABLED_DEFAULT);

            // Child mode overrides the flag: while it is on, the module is off whatever the
            // database says.
            return !MergeDragonsAppConfig.CHILD_MODE_ON && socialEnabled;
        }

        public GGUserModel.Player GetMyUserModel()
        {
            return _myUser;
        }

        public bool HasCampProfileBeenSet()
        {
            // True only once a user model exists and its CampName is non-empty, which
            // SetProfileInfo fills after a successful create or update.
            return _myUser != null && string.IsNullOrEmpty(_myUser.CampName) == false;
        }

        /// <summary>
        /// Copies the stats onto the local player model and uploads them. The player must already
        /// have a created profile; otherwise the error callback fires without any request being
        /// sent.
        /// </summary>
        public async void SetUserStats(int i_dragonPower, int i_starCount, int i_score,
            int i_dragonsDiscovered, string i_bestLevelId, Action i_successCallback, Action i_errorCallback)
        {
            // Lazy-authentication guard used throughout the class: when not yet authenticated, one
            // attempt is made, and a failure goes to the error callback.
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            if (_myUser == null || _myUser.IsCreated() == false)
            {
                i_errorCallback?.Invoke();
                return;
            }

            // The local model is written before the upload, so it keeps these values even when the
            // server call fails.
            _myUser.DragonsDiscovered = i_dragonsDiscovered;
            _myUser.BestLevelId = i_bestLevelId;
            _myUser.DragonPower = i_dragonPower;
            _myUser.StarCount = i_starCount;
            _myUser.Score = i_score;

            _friendApi.UpdateStats(_myUser.GetStats(), success =>
            {
                if (success)
                {
                    i_successCallback?.Invoke();
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            });
        }

        /// <summary>
        /// Either creates the camp profile or updates it, depending on IsCreated. In both branches
        /// the local model changes only after the server confirms.
        /// </summary>
        public async void SetProfileInfo(string i_campName, string i_profilePicUrl, Action i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            if (_myUser == null)
            {
                i_errorCallback?.Invoke();
                return;
            }

            if (_myUser.IsCreated() == false)
            {
                // Creating a profile also returns the tag the server assigned, which is stored
                // together with the name, camp name and picture.
                _friendApi.CreateProfile(i_campName, i_profilePicUrl, (success, tag) =>
                {
                    if (success)
                    {
                        _myUser.Tag = tag;
                        _myUser.Name = i_campName;
                        _myUser.CampName = i_campName;
                        _myUser.ProfilePicUrl = i_profilePicUrl;
                        i_successCallback?.Invoke();
                    }
                    else
                    {
                        i_errorCallback?.Invoke();
                    }
                });
            }
            else
            {
                _friendApi.UpdateInfo(i_campName, i_profilePicUrl, success =>
             {
                 if (success)
                 {
                     // Name and CampName both take the camp name, the same as on the creation
                     // path.
                     _myUser.Name = i_campName;
                     _myUser.CampName = i_campName;
                     _myUser.ProfilePicUrl = i_profilePicUrl;
                     i_successCallback?.Invoke();
                 }
                 else
                 {
                     i_errorCallback?.Invoke();
                 }
             });
            }
        }

        /// <summary>
        /// Visits another player's camp. After the usual authentication it picks the Nakama or the
        /// GameBackend route from MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED; a null user
        /// goes straight to the error callback.
        /// </summary>
        public async void VisitCamp(GGUserModel i_user, Action i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            if (i_user != null)
            {
                if (MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED)
                {
                    //fallsback to GS logic if the request fails
                    VisitCampNakama(i_user,i_successCallback, i_errorCallback);
                }
                else
                {
                    VisitCampGS(i_user,i_successCallback, i_errorCallback);
                }
            }
            else
            {
                i_errorCallback?.Invoke();
            }
        }

        /// <summary>
        /// Requests the visited player's camp and dragon data by user Id. An unsuccessful response
        /// hands the same callbacks to VisitCampGS, so the caller still sees exactly one success or
        /// one error.
        /// </summary>
        private async void VisitCampNakama(GGUserModel i_user, Action i_successCallback, Action i_errorCallback)
        {
                var visitResponse = await _friendApi.VisitFriend(i_user.Id);
                
                if (!visitResponse.success)
                {
                    VisitCampGS(i_user, i_successCallback, i_errorCallback);
                    return;
                }

                var friendCamp = ProcessFriendCamp(
                    visitResponse.data.camp,
                    visitResponse.data.dragons
                );

                // A null camp means ProcessFriendCamp could not build one and has already shown an
                // error message.
                if (friendCamp != null)
                {
                    // The global qualifier makes Game resolve from the root namespace rather than
                    // from any nearer namespace or type with that name.
                    global::Game.Instance.LoadFriendCamp(i_user, friendCamp);
                    i_successCallback?.Invoke();
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            
        }

        /// <summary>
        /// Fetches the camp through GameBackend.MDSocialModule using the player's ServogramId, then
        /// runs the same ProcessFriendCamp and LoadFriendCamp steps as the Nakama route; a backend
        /// error maps to the error callback.
        /// </summary>
        private void VisitCampGS(GGUserModel i_user, Action i_successCallback, Action i_errorCallback)
        {
            GameBackend.MDSocialModule.GetPlayerCampData(
                new GetPlayerCampDataRequest(i_user.ServogramId,
                    i_response =>
                    {
                        var friendCamp = ProcessFriendCamp(
                            i_response.PlayerHomeSaveData,
                            i_response.PlayerMonstersSaveData
                        );

                        if (friendCamp != null)
                        {
                            global::Game.Instance.LoadFriendCamp(i_user, friendCamp);
                            i_successCallback?.Invoke();
                        }
                        else
                        {
                            i_errorCallback?.Invoke();
                        }
                    },
                    i_err =>
                    {
                        i_errorCallback?.Invoke();
                    }
                )
            );
        }

        /// <summary>
        /// Turns two serialized save strings into a GGFriendCamp. They are packed into a snapshot
        /// dictionary under the keys the cloud save uses, so GGCloudSaveManager.SplitMigratedData
        /// can sort them into object data and binary data.
        /// </summary>
        private GGFriendCamp ProcessFriendCamp(string camp, string dragons)
        {
            Dictionary<string, string> snapshot = new Dictionary<string, string>()
            {
                { "Level_Home", camp },
                { "_ownedMonsters", dragons }
            };

            try
            {
                GGCloudSaveManager.CloudSaveSplitData split =
                    GGCloudSaveManager.SplitMigratedData(snapshot);

                // The object form is tried first and needs both entries present and non-empty; if
                // either is missing, the binary form is tried next.
                if (split.dataSyncObject != null &&
                    split.dataSyncObject.TryGetValue("Level_Home", out var homeObj) &&
                    split.dataSyncObject.TryGetValue("_ownedMonsters", out var ownedObj) &&
                    homeObj != null && !homeObj.IsEmpty() && ownedObj != null && !ownedObj.IsEmpty())
                {
                    return new GGFriendCamp(
                        new SaveData_Level(homeObj),
                        new SaveData_OwnedMonsters(ownedObj)
                    );
                }

                // Binary fallback: each entry is read through its own GGBinaryReader, and only
                // non-null is required here.
                if (split.dataBinary != null &&
                    split.dataBinary.TryGetValue("Level_Home", out var homeBin) &&
                    split.dataBinary.TryGetValue("_ownedMonsters", out var ownedBin) &&
                    homeBin != null && ownedBin != null)
                {
                    return new GGFriendCamp(
                        new SaveData_Level(new GGBinaryReader(homeBin)),
                        new SaveData_OwnedMonsters(new GGBinaryReader(ownedBin))
                    );
                }

                // Reached when neither form holds both entries; the caller treats the null result
                // as failure.
                GuiManager.ErrorMessage("Failed to load friend camp: data is invalid");
                return null;
            }
            catch (Exception e)
            {
                // Any exception while splitting or reading also yields null, after the message is
                // shown.
                GuiManager.ErrorMessage(e, "Failed to load friend camp: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Resolves a friend tag to a user. Friends already in the book are matched locally,
        /// ignoring blocked ones; the server is searched only when none matches.
        /// </summary>
        public async void GetUserByTag(string tag, Action<GGUserModel> i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            GGUserModel user = _friendsBook.GetFriendByTag(tag, false);
            if (user != null)
            {
                i_successCallback?.Invoke(user);
                return;
            }

            _friendApi.FindUser(tag, (success, foundUser) =>
            {
                if (success)
                {
                    i_successCallback?.Invoke(foundUser);
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            });
        }

        /// <summary>
        /// Sends a gift to a user. The error callback receives -1 when authentication fails and
        /// otherwise the server's non-zero status code.
        /// </summary>
        public async void SendGiftToUser(GGUserModel i_user, GGGiftModel i_gift, Action i_successCallback, Action<int> i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                if (!await Authenticate())
                {
                    i_errorCallback?.Invoke(-1);
                    return;
                }
            }

            _friendApi.SendGift(i_user.Id, i_gift.GiftId, (response) =>
            {
                if (response.status_code == 0)
                {
                    // On status 0 the response payload carries the updated gift metadata, which
                    // replaces the local recipient list wholesale.
                    var metadata = response.payload.ToObject<GGNakamaFriendApi.Payload.Metadata.Gifts>();
                    _myUser.GiftRecipients.Clear();
                    _myUser.GiftRecipients.AddRange(metadata.recipients);
                    // The server gives the reset time in milliseconds; dividing by 1000 yields the
                    // Unix seconds GGDate.FromUnixTime expects. For example, 90000 ms becomes 90
                    // s.
                    _myUser.GiftResetTimestamp = metadata.reset_timestamp / 1000;

                    i_successCallback?.Invoke();
                }
                else
                {
                    i_errorCallback?.Invoke(response.status_code);
                }
            });
        }

        /// <summary>
        /// Sends a friend request. On success the target is recorded as pending, so
        /// HasInviteBeenSent turns true, and is dropped from the cached suggestions. The success
        /// callback always receives null.
        /// </summary>
        public async void InviteFriend(GGUserModel i_toUser, string i_friendSource, Action<GGFriendRequestModel> i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                if (!await Authenticate())
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            _friendApi.AddFriend(i_toUser.Id, (success) =>
            {
                if (success)
                {
                    // FriendsBook.AddPending uses Dictionary.Add, which throws if this Id is
                    // already pending.
                    _friendsBook.AddPending(i_toUser);
                    RemoveCachedSuggestion(i_toUser.Id);
                    i_successCallback?.Invoke(null);
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            });
        }

        public async void BlockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback)
        {
            // A null user is rejected before any authentication attempt.
            if (i_userModel == null)
            {
                Debug.LogError("Tried to block a null player!");
                i_errorCallback?.Invoke();
                return;
            }

            if (!_isAuthenticated)
            {
                if (!await Authenticate())
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            // The suggestion leaves the PlayerPrefs cache before the block request, so it stays
            // removed even if the request fails.
            RemoveCachedSuggestion(i_userModel.Id);

            _friendApi.BlockUser(i_userModel.Id, (success) =>
            {
                if (success)
                {
                    i_successCallback?.Invoke();
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            });
        }

        public async void UnblockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                if (!await Authenticate())
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            _friendApi.UnblockUser(i_userModel.Id, (success) =>
            {
                if (success)
                {
                    // On success the user is also dropped from the local friends list;
                    // RemoveFriend ignores Ids it doesn't hold.
                    _friendsBook.RemoveFriend(i_userModel.Id);
                    i_successCallback?.Invoke();
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            });
        }

        /// <summary>
        /// Returns a list holding one hard-coded NPC friend, built fresh on each call, with no
        /// server call. Without a success callback nothing is built at all.
        /// </summary>
        public void GetNPCs(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
        {
            if (i_successCallback == null)
                return;

            List<GGUserModel.Friend> retList = new List<GGUserModel.Friend>();

            GGUserModel.Friend npc = new GGUserModel.Friend();
            npc.Id = "10000000000000000000000000000001";
            npc.ServogramId = "10000000000000000000000000000001";
            npc.ProfileType = 1;
            npc.Tag = "AAAAAAAAAA";
            npc.ProfilePicUrl = "Profile_picture_7";
            npc.Name = "Kala's Camp";
            npc.CampName = "Kala's Camp";
            npc.BestLevelId = string.Empty;
            npc.DragonPower = 500;
            npc.DragonsDiscovered = 1000;
            npc.IsBlocked = false;
            npc.IsHidden = false;
            npc.Score = 500;
            npc.StarCount = 500;

            retList.Add(npc);

            i_successCallback(retList);
        }

        /// <summary>
        /// Returns friend suggestions, fetching from the server only when the PlayerPrefs cache has
        /// expired. Otherwise the cached list, possibly empty, is returned without authenticating.
        /// </summary>
        public async void GetFindFriendsList(int i_count, Action<List<GGUserModel>> i_successCallback, Action i_errorCallback)
        {
            if (IsSuggestionsCacheExpired())
            {
                if (!_isAuthenticated)
                {
                    var hasBeenAuthenticated = await Authenticate();
                    if (!hasBeenAuthenticated)
                    {
                        i_errorCallback?.Invoke();
                        return;
                    }
                }

                _friendApi.FindSuggestions((success, users) =>
                {
                    // The four-hour window restarts whether or not the fetch succeeded, so after a
                    // failure later calls read the existing cache until the window runs out.
                    ResetSuggestionsCampTimestamp();
                    if (success)
                    {
                        CacheSuggestions(users);
                        // The caller gets a new list copied from the array, so changing it doesn't
                        // touch the cache.
                        i_successCallback?.Invoke(new List<GGUserModel>(users));
                    }
                    else
                    {
                        i_errorCallback?.Invoke();
                    }
                });
            }
            else
            {
                i_successCallback?.Invoke(ReadCachedSuggestions());
            }
        }

        /// <summary>
        /// Counts only the notifications already held in NotificationsBook; it triggers no fetch.
        /// </summary>
        public int GetRequestCount()
        {
            return _notifications.GetCount();
        }

        /// <summary>
        /// The pending map holds both requests this player sent and requests received through
        /// notifications, so either direction returns true.
        /// </summary>
        public bool HasInviteBeenSent(GGUserModel user)
        {
            if (user == null || string.IsNullOrEmpty(user.Id))
            {
                return false;
            }

            return _friendsBook.IsPending(user.Id);
        }

        public int GetSocialInvitesSent()
        {
            // Zero when no user model is loaded.
            return _myUser?.InvitesSent ?? 0;
        }

        /// <summary>
        /// Reports a social-network invite to the server without the authentication guard. On
        /// success the local invite count rises by one, and the reset time, given in milliseconds,
        /// is stored in seconds.
        /// </summary>
        public void SocialInviteSent(Action<bool> callback)
        {
            _friendApi.SendSocialNetworkInvite((success, timestamp) =>
            {
                if (success && _myUser != null)
                {
                    _myUser.InvitesSent++;
                    _myUser.InviteResetTimestamp = (long)(timestamp / 1000f);
                    callback?.Invoke(true);
                }
                else
                {
                    callback?.Invoke(false);
                }
            });
        }

        public void SetUserShowHideStatus(GGUserModel user, bool isHidden, Action i_successCallback, Action i_errorCallback)
        {
            // Disabled until re-design 
            return;
        }

        public bool IsUserHidden(GGUserModel user)
        {
            // Disabled until re-design 
            return false;
        }

        /// <summary>
        /// True when this user's Id is among the gift recipients of the current window. Once the
        /// cooldown has passed with at least one gift used, the old recipient list no longer counts
        /// and the result is false.
        /// </summary>
        public bool HasUserBeenSentGift(GGUserModel user)
        {
            if (user == null)
            {
                return false;
            }

            if (IsGiftingCooldownExpired() && GetGiftsRemaining() < GIFT_LIMIT)
            {
                return false;
            }

            // With no user loaded the bound is zero and the loop doesn't run.
            for (int i = 0; i < (_myUser?.GiftRecipients.Count ?? 0); i++)
            {
                if (_myUser.GiftRecipients[i] == user.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Not in cooldown while every gift is still available; otherwise in cooldown until the
        /// reset time passes. For example, GiftsSent 5 leaves 0 remaining, so before the reset time
        /// the result is true.
        /// </summary>
        public bool IsGiftingInCooldown()
        {
            if (GetGiftsRemaining() >= GIFT_LIMIT)
            {
                return false;
            }

            return !IsGiftingCooldownExpired();
        }

        /// <summary>
        /// Compares now with the stored reset time. With no user loaded the property access throws,
        /// and the catch returns false, so the cooldown counts as not expired.
        /// </summary>
        private bool IsGiftingCooldownExpired()
        {
            try
            {
                var cooldownEndTime = GGDate.FromUnixTime(_myUser.GiftResetTimestamp);
                var now = DateTime.UtcNow;
                return now > cooldownEndTime;
            }
            catch (Exception e)
            {
                GuiManager.ErrorMessage(e);
                return false;
            }
        }

        /// <summary>
        /// Formats the time left until gifting resets into the localized string. A reset time
        /// already past gives zero seconds rather than a negative span.
        /// </summary>
        public string GetFormattedGiftCooldown()
        {
            if (_myUser == null)
            {
                return string.Empty;
            }

            DateTime resetTimestamp = GGDate.FromUnixTime(_myUser.GiftResetTimestamp);
            float cooldownSeconds = 0;

            if (DateTime.UtcNow.Ticks < resetTimestamp.Ticks)
            {
                cooldownSeconds = (float)(resetTimestamp - DateTime.UtcNow).TotalSeconds;
            }

            return string.Format(ScriptLocalization.Script.Event_Camp_Side_Button_Before, "\n" + Timer.GetDisplayString(cooldownSeconds));
        }

        /// <summary>
        /// Once the cooldown has expired, the full allowance counts as available again even before
        /// the server resets the count. For example, GiftsSent 3 leaves 2 remaining, but after the
        /// reset time this returns 5.
        /// </summary>
        public int GetNumberOfGiftsLeftToSend()
        {
            int giftsRemaining = GetGiftsRemaining();

            if (giftsRemaining < GIFT_LIMIT && IsGiftingCooldownExpired())
            {
                return GIFT_LIMIT;
            }

            return giftsRemaining;
        }

        /// <summary>
        /// For example, GiftsSent 7 gives 5 - 7 = -2, clamped to 0. No user counts as 0 sent,
        /// giving 5.
        /// </summary>
        private int GetGiftsRemaining()
        {
            return Mathf.Max(GIFT_LIMIT - (_myUser?.GiftsSent ?? 0), 0);
        }

        public bool IsSocialInviteInCooldown()
        {
            // True while the stored invite reset time lies in the future; false when no user is
            // loaded.
            return _myUser != null && GGDate.FromUnixTime(_myUser.InviteResetTimestamp) > DateTime.UtcNow;
        }

        /// <summary>
        /// The stored suggestions timestamp is the expiry itself, so the time left is that
        /// timestamp minus now. An expired or missing cache shows zero.
        /// </summary>
        public string GetFormattedFindFriendsCooldown()
        {
            if (IsSuggestionsCacheExpired())
            {
                return Timer.GetDisplayString(0);
            }

            return Timer.GetDisplayString((float)(GetSuggestionTimestamp() - DateTime.UtcNow).TotalSeconds);
        }

        /// <summary>
        /// The span goes to FormatTimeSpan unclamped, so a reset time already past gives a negative
        /// TimeSpan.
        /// </summary>
        public string GetFormattedInviteCooldown()
        {
            if (_myUser == null)
            {
                return string.Empty;
            }

            DateTime cooldownTimeStamp = GGDate.FromUnixTime(_myUser.InviteResetTimestamp);
            return string.Format(ScriptLocalization.Script.Friend_Social_Dragon_Come_Back, GGEventDefinition.FormatTimeSpan(cooldownTimeStamp - DateTime.UtcNow));
        }

        public bool CanClaimSocialDragon()
        {
            // Lifted comparison: with no user the left side is null and the result is false.
            // InvitesSent of 4 or more gives true.
            return _myUser?.InvitesSent >= INVITE_LIMIT;
        }

        /// <summary>
        /// Claims the social reward only when enough invites are recorded locally. Success resets
        /// the invite count to zero and adds one claimed reward.
        /// </summary>
        public async void TryClaimSocialDragon(Action<bool> callback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    callback?.Invoke(false);
                    return;
                }
            }

            if (!CanClaimSocialDragon())
            {
                callback?.Invoke(false);
                return;
            }

            _friendApi.ClaimSocialReward(success =>
            {
                if (success && _myUser != null)
                {
                    _myUser.InvitesSent = 0;
                    _myUser.RewardsClaimed++;
                    callback?.Invoke(true);
                }
                else
                {
                    callback?.Invoke(false);
                }
            });
        }

        private List<GGUserModel> ReadCachedSuggestions()
        {
            // Suggestions live in PlayerPrefs as JSON under "__friends_cache"; a missing or empty
            // value gives an empty list.
            string json = PlayerPrefs.GetString("__friends_cache", null);
            return string.IsNullOrEmpty(json) ? new List<GGUserModel>() : JsonConvert.DeserializeObject<List<GGUserModel>>(json);
        }

        /// <summary>
        /// Overwrites the whole cached list and saves PlayerPrefs right away.
        /// </summary>
        private void CacheSuggestions(GGUserModel[] users)
        {
            string data = JsonConvert.SerializeObject(users);
            PlayerPrefs.SetString("__friends_cache", data);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Removes both the list and its expiry, so the next GetFindFriendsList call refetches.
        /// </summary>
        private void ClearSuggestionCache()
        {
            PlayerPrefs.DeleteKey("__friends_cache");
            PlayerPrefs.DeleteKey("__friends_cache_timestamp");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Removes the first entry with a matching Id and rewrites the cache; when nothing matches,
        /// nothing is written.
        /// </summary>
        private void RemoveCachedSuggestion(string userId)
        {
            var suggestions = ReadCachedSuggestions();
            for (int i = 0; i < suggestions.Count; i++)
            {
                if (suggestions[i].Id == userId)
                {
                    suggestions.RemoveAt(i);
                    CacheSuggestions(suggestions.ToArray());
                    break;
                }
            }
        }

        private void ResetSuggestionsCampTimestamp()
        {
            // Stores the expiry, four hours from now, as UTC ticks. PlayerPrefs.Save is not called
            // here; on success CacheSuggestions saves it together with the list.
            PlayerPrefs.SetString("__friends_cache_timestamp", DateTime.UtcNow.AddHours(4).Ticks.ToString());
        }

        /// <summary>
        /// A missing timestamp reads as DateTime.MinValue, so a cache that was never written counts
        /// as expired.
        /// </summary>
        public bool IsSuggestionsCacheExpired()
        {
            var currentTime = DateTime.UtcNow;
            var timeStamp = GetSuggestionTimestamp();
            return currentTime.Ticks > timeStamp.Ticks;
        }

        /// <summary>
        /// Missing or unparseable values fall back to MinValue rather than throwing.
        /// </summary>
        private DateTime GetSuggestionTimestamp()
        {
            var data = PlayerPrefs.GetString("__friends_cache_timestamp", null);
            if (long.TryParse(data, out var ticks))
            {
                return new DateTime(ticks);
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Authenticates the session, then builds the player model from the account and the friend
        /// metadata. The model and the flag are replaced only after the metadata arrives; an
        /// exception clears the flag but leaves any earlier _myUser in place.
        /// </summary>
        private async Task<bool> Authenticate()
        {
            bool isAuthorized = await _sessionApi.Authenticate();

            if (!isAuthorized)
            {
                _myUser = null;
                _isAuthenticated = false;
                return false;
            }

            try
            {
                var user = GGUserModel.FromApiUser<GGUserModel.Player>(_sessionApi.account.User);

                GGNakamaFriendApi.Payload.Metadata metadata = await _friendApi.GetMetadata();

                // Metadata timestamps arrive in milliseconds and are stored as Unix seconds for
                // GGDate.FromUnixTime.
                user.InvitesSent = metadata.invite.invites_sent;
                user.InviteResetTimestamp = (long)(metadata.invite.reset_timestamp / 1000f);
                user.RewardsClaimed = metadata.invite.rewards_claimed;
                user.GiftResetTimestamp = (long)(metadata.gifts.reset_timestamp / 1000f);

                user.GiftRecipients.Clear();
                // A null or empty recipient array leaves the list empty after the Clear.
                if (metadata.gifts.recipients != null && metadata.gifts.recipients.Length > 0)
                {
                    user.GiftRecipients.AddRange(metadata.gifts.recipients);
                }

                _myUser = user;
                _isAuthenticated = true;

                LorraVex.GetDB().SetString(FRIEND_TAG_USERPREF, user.Tag, true);

                return true;
            }
            catch (Exception e)
            {
                _isAuthenticated = false;
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Links the current Facebook login to the Nakama account. Any exception from the linking
        /// steps is logged and reported as false.
        /// </summary>
        public async void LinkFacebook(Action<bool> callback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    callback?.Invoke(false);
                    return;
                }
            }


            try
            {
                await _LinkFacebook();

                callback?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// If the account already carries a Facebook Id that differs from the logged-in Facebook
        /// user's, that link is removed first through the unlink RPC. A failed unlink aborts with
        /// an exception.
        /// </summary>
        private async Task _LinkFacebook()
        {
            var playerFacebookId = _sessionApi.account.User.FacebookId;

            // Unlink facebook if linked to another user
            if (!string.IsNullOrEmpty(playerFacebookId))
            {
                var facebookId = LorraVex.GetFacebookAdapter().GetMe().Id;

                if (facebookId != playerFacebookId)
                {
                    var unlinked = await UnlinkFacebook();

                    if (!unlinked)
                    {
                        throw new Exception("Couldn't unlink facebook");
                    }
                }
            }

            string token = LorraVex.GetFacebookAdapter().GetCurrentAccessToken();
            // The third argument is the Nakama client's friend-import flag; false links the
            // account without importing Facebook friends.
            await _sessionApi.client.LinkFacebookAsync(_sessionApi.session, token, false);

            // After a link, need to refresh the account object to retrieve the facebook id.
            await _sessionApi.FetchAccount();
        }

        /// <summary>
        /// Calls the server RPC and treats status_code 0 as success.
        /// </summary>
        private async Task<bool> UnlinkFacebook()
        {
            IApiRpc payload = await _sessionApi.client.RpcAsync(_sessionApi.session, "unlink_facebook");
            GGNakamaFriendApi.Response json = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(payload.Payload);
            return json.status_code == 0;
        }

        /// <summary>
        /// Registers this device as a secondary one through an RPC. The JSON body includes the tag
        /// and the Facebook token only when each is non-empty: a tag with no token gives
        /// {"tag":"&lt;tag&gt;"}, and neither gives {}.
        /// </summary>
        public async void SetAsSecondaryDevice(string tag, Action<bool> callback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    callback?.Invoke(false);
                    return;
                }
            }

            try
            {
                var token = LorraVex.GetFacebookAdapter()?.GetCurrentAccessToken();
                var jsons = new List<string>();

                if (!string.IsNullOrEmpty(tag))
                {
                    jsons.Add($"\"tag\":\"{tag}\"");
                }

                if (!string.IsNullOrEmpty(token))
                {
                    jsons.Add($"\"token\":\"{token}\"");
                }

                // The doubled braces in the interpolated string emit literal braces around the
                // joined fields.
                var payload = await _sessionApi.client.RpcAsync(_sessionApi.session, "set_as_secondary_device", $"{{{string.Join(",", jsons)}}}");
                var json = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(payload.Payload);

                switch (json.status_code)
                {
                    // Status 0: all local state is dropped and the service authenticates again.
                    // The callback gets true whatever that re-authentication returns.
                    case 0:
                        Logout();
                        await Authenticate();
                        callback?.Invoke(true);
                        break;

                    // Status -4 leads to a Facebook link on the current account instead.
                    case -4:
                        await _LinkFacebook();
                        callback?.Invoke(true);
                        break;

                    default:
                        callback?.Invoke(false);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Asks the server through an RPC to release the Facebook token's existing link, then links
        /// it to this account with friend import on. A non-zero status stops before linking.
        /// </summary>
        public async void HijackFacebookLink(Action<bool> callback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    callback?.Invoke(false);
                    return;
                }
            }


            try
            {
                var token = LorraVex.GetFacebookAdapter().GetCurrentAccessToken();
                var payload = await _sessionApi.client.RpcAsync(_sessionApi.session, "hijack_facebook_link", "{\"fb_token\":\"" + token + "\"}");

                var json = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(payload.Payload);
                var success = json.status_code == 0;
                if (!success)
                {
                    callback?.Invoke(false);
                    return;
                }

                await _sessionApi.client.LinkFacebookAsync(_sessionApi.session, token, true);

                callback?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Drops every piece of session-bound state so that the next call re-authenticates from
        /// scratch: the session, friends, notifications, cached suggestions and the user model.
        /// </summary>
        private void Logout()
        {
            _isAuthenticated = false;
            _sessionApi.Invalidate();
            _friendsBook.Clear();
            _notifications.Clear();
            ClearSuggestionCache();
            _myUser = null;
        }

        /// <summary>
        /// Consumes a single gift. The key is wrapped in a one-item list so this and the bulk
        /// version share the same API call and callback shape.
        /// </summary>
        public async void RespondGiftRequest(string i_giftKey, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            var giftKeys = new List<string> { i_giftKey };

            _friendApi.ConsumeGifts(giftKeys, (success) =>
            {
                if (success)
                {
                    _notifications.Remove(i_giftKey);

                    i_successCallback?.Invoke(giftKeys);
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            });
        }

        /// <summary>
        /// Consumes several gifts in one request; on success each key is removed from the local
        /// notifications and the same list is passed back.
        /// </summary>
        public async void RespondGiftRequestBulk(List<string> i_giftKeys, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            _friendApi.ConsumeGifts(i_giftKeys, (success) =>
            {
                if (success)
                {
                    foreach (string key in i_giftKeys)
                    {
                        _notifications.Remove(key);
                    }

                    i_successCallback?.Invoke(i_giftKeys);
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            });
        }

        /// <summary>
        /// Handles a response to a received friend request: 0 accepts, 1 declines, 3 refreshes. Any
        /// other value matches no case, and neither callback is called.
        /// </summary>
        public async void RespondFriendRequest(GGFriendRequestModel i_friendRequest, int i_responseType, Action<string> i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            // Runs before the server call, so the sender leaves the cached suggestions even if the
            // response fails.
            RemoveCachedSuggestion(i_friendRequest.From.Id);

            switch (i_responseType)
            {
                //accept
                case 0:
                    bool acceptSuccess = await _friendApi.AcceptInvitation(
                        i_friendRequest.From.Id,
                        i_friendRequest.RequestKey);

                    if (!acceptSuccess)
                    {
                        i_errorCallback?.Invoke();
                        return;
                    }

                    _notifications.Remove(i_friendRequest.RequestKey);

                    // Moves the sender from pending to friends; AcceptPending does nothing if the
                    // sender isn't pending.
                    _friendsBook.AcceptPending(i_friendRequest.From.Id);
                    i_successCallback?.Invoke(null);
                    break;

                //decline
                case 1:
                //refresh
                case 3:
                    // Refresh declines the invitation with the refresh flag set but skips
                    // RemoveFriend; decline also removes the friendship.
                    bool isRefresh = i_responseType == 3;

                    bool rejectSuccess = await _friendApi.DeclineInvitation(
                        i_friendRequest.From.Id,
                        i_friendRequest.RequestKey,
                        isRefresh);

                    if (rejectSuccess == false)
                    {
                        i_errorCallback?.Invoke();
                        return;
                    }

                    _notifications.Remove(i_friendRequest.RequestKey);

                    bool removeFriend = !isRefresh;
                    if (removeFriend)
                    {
                        bool removeSuccess = await _friendApi.RemoveFriend(i_friendRequest.From.Id);
                        if (removeSuccess == false)
                        {
                            i_errorCallback?.Invoke();
                            return;
                        }
                    }

                    // Both decline and refresh end by dropping the sender from pending.
                    _friendsBook.RemovePending(i_friendRequest.From.Id);

                    i_successCallback?.Invoke(null);
                    break;
            }
        }

        /// <summary>
        /// Returns up to ten incoming requests. Within the polling interval the cached list is
        /// returned; otherwise the next page of up to 100 notifications is fetched from the stored
        /// cursor and parsed.
        /// </summary>
        public async void GetRequestsList(Action<List<GGBaseRequestModel>> i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            if (!_notifications.IsStale())
            {
                i_successCallback?.Invoke(_notifications.GetList(10));
                return;
            }

            if (!_friendsBook.IsPopulated())
            {
                // we need friends list to parse notifications
                bool friendsSuccess = await FetchFriends();
                if (!friendsSuccess)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            GGNakamaFriendApi.NotificationResponse notificationResponse = await _friendApi.GetNotifications(100, _notificationCursor);
            if (notificationResponse.success)
            {
                // An empty page skips parsing, so SetLastUpdated isn't called and the book stays
                // stale; the next call polls again.
                if (notificationResponse.notifications.Length > 0)
                {
                    bool parsed = await ParseNotifications(notificationResponse.notifications);
                    if (parsed == false)
                    {
                        i_errorCallback?.Invoke();
                        return;
                    }

                    // The cursor moves on only after a successful parse.
                    _notificationCursor = notificationResponse.cursor;
                }
                
                i_successCallback?.Invoke(_notifications.GetList(10));
            }
            else
            {
                i_errorCallback?.Invoke();
            }
        }

        /// <summary>
        /// Sorts a page of notifications and applies them to the books. Gifts need their sender in
        /// the friends list and invites need their sender in pending, so unknown invite senders are
        /// fetched before invites are matched. Returns false only when that user fetch fails.
        /// </summary>
        private async Task<bool> ParseNotifications(IApiNotification[] notifications)
        {
            NotificationCategory result = CategorizeNotifications(notifications);

            // Consume 'accepted' notifications for friend list addition
            if (result.acceptedInvites.Count > 0)
            {
                // This is a lazy query, enumerated only after the consume request succeeds. If
                // consuming fails, the accepted friends stay pending.
                IEnumerable<string> friendIds = result.acceptedInvites.Select(i => i.friendId);

                bool success = await _friendApi.ConsumeNotifications(result.acceptedInvites.Select(i => i.notificationId));
                if (success)
                {
                    foreach (string friendId in friendIds)
                    {
                        _friendsBook.AcceptPending(friendId);
                    }
                }
            }

            foreach (GGGiftRequestModel gift in result.gifts)
            {
                // Gifts from users not in the friends list are logged and dropped rather than
                // shown.
                GGUserModel.Friend user = _friendsBook.GetFriendById(gift.SenderID);
                if (user != null)
                {
                    gift.From = user;
                    _notifications.Add(gift);
                }
                else
                {
                    Debug.LogError($"[Nakama] Received a gift but failed to find friend ID={gift.SenderID}, gift={gift.GiftID}");
                }
            }

            if (result.pendingInvites.Count > 0)
            {
                IEnumerable<string> userIds = result.pendingInvites.Select(i => i.SenderId);
                // Only senders missing from pending are fetched, which also keeps AddPending from
                // meeting an Id it already holds.
                string[] missingIds = userIds.Where(id => !_friendsBook.IsPending(id)).ToArray();
                if (missingIds.Length > 0)
                {
                    IApiUser[] users = await _friendApi.GetUsers(missingIds);
                    if (users == null)
                    {
                        return false;
                    }

                    foreach (IApiUser user in users)
                    {
                        GGUserModel friend = GGUserModel.FromApiUser<GGUserModel>(user);
                        _friendsBook.AddPending(friend);
                    }
                }

                /*Sometimes, we are getting a gift/invite notification without a valid senderData.
                 This happens when a user adds too many friends and the socket message assumes a limited size.
                For whatever reason, the message reaches the target user, but the sender object is filled with 0's.
                The fix is to mark these notifications as read and report
                 */

                var notificationsToDelete = new List<GGFriendRequestModel>();

                foreach (GGFriendRequestModel request in result.pendingInvites)
                {
                    // A request whose sender still isn't pending after the fetch is deleted on the
                    // server and recorded instead of being shown.
                    GGUserModel friend = _friendsBook.GetPending(request.SenderId);
                    if (friend == null)
                    {
                        notificationsToDelete.Add(request);
                    }
                    else
                    {
                        request.From = friend;
                        _notifications.Add(request);
                    }
                }

                if (notificationsToDelete.Count > 0)
                {
                    // The delete is started but not awaited, so parsing finishes before the server
                    // confirms it.
                    _sessionApi.client.DeleteNotificationsAsync(
                        _sessionApi.session,
                        notificationsToDelete.Select(r => r.RequestKey).ToArray());

                    Globals.RecordException(
                        "Missing sender data in frined request",
                        $"Sender ID's: {JsonConvert.SerializeObject(notificationsToDelete.Select(r => r.SenderId))} " +
                        $"coming from notifications: {JsonConvert.SerializeObject(notificationsToDelete.Select(r => r.RequestKey))}"
                    );
                }
            }

            // Marks the notifications fresh, which makes GetRequestsList serve the cache until the
            // polling interval passes.
            _notifications.SetLastUpdated(GGDate.UtcNow());

            return true;
        }

        /// <summary>
        /// Splits notifications by Code, with each list sized to the page length, the most it can
        /// hold. Codes other than the three handled are ignored.
        /// </summary>
        private NotificationCategory CategorizeNotifications(IApiNotification[] notifications)
        {
            var length = notifications.Length;
            var result = new NotificationCategory
            {
                gifts = new List<GGGiftRequestModel>(length),
                pendingInvites = new List<GGFriendRequestModel>(length),
                acceptedInvites = new List<AcceptedInvite>(length)
            };

            foreach (IApiNotification notification in notifications)
            {
                switch (notification.Code)
                {
                    case 10:
                        var giftPayload = GGJson.Deserialize<GGNakamaFriendApi.Payload.Gift>(notification.Content);
                        // A gift needs both a sender and a gift id; otherwise it is reported and
                        // skipped.
                        if (!string.IsNullOrEmpty(notification.SenderId) && !string.IsNullOrEmpty(giftPayload.gift_id))
                        {
                            var gift = new GGGiftRequestModel(notification.SenderId, _myUser, notification.Id, giftPayload.gift_id);
                            result.gifts.Add(gift);
                        }
                        else
                        {
                            GuiManager.ErrorMessage($"Received gift [id={notification.Id}] with invalid data: {notification.Content}");
                        }
                        break;

                    // Pending invite
                    case -2:
                        // The notification Id becomes the request key that later removes the
                        // request from NotificationsBook.
                        var invite = new GGFriendRequestModel(notification.SenderId, _myUser, notification.Id, string.Empty, 0);
                        result.pendingInvites.Add(invite);
                        break;

                    // Friend invite accepted
                    case -3:
                        var accepted = new AcceptedInvite
                        {
                            notificationId = notification.Id,
                            friendId = notification.SenderId
                        };
                        result.acceptedInvites.Add(accepted);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the friends list, refetching when the book is empty or older than ten minutes.
        /// The list handed out is the book's own list, so a later refetch clears it in place.
        /// </summary>
        public async void GetFriendLists(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
        {
            if (!_isAuthenticated)
            {
                var hasBeenAuthenticated = await Authenticate();
                if (!hasBeenAuthenticated)
                {
                    i_errorCallback?.Invoke();
                    return;
                }
            }

            if (_friendsBook.IsPopulated())
            {
                i_successCallback?.Invoke(_friendsBook.GetList());
            }
            else
            {
                bool success = await FetchFriends();
                if (success)
                {
                    i_successCallback?.Invoke(_friendsBook.GetList());
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            }
        }

        /// <summary>
        /// Splits the server's friend list by relationship state. States 0 and 3 go to friends,
        /// with 3 flagged as blocked; states 1 and 2 go to pending. Disabled accounts and other
        /// states are dropped, and a null array gives two empty lists.
        /// </summary>
        private static FriendsCategory CategorizeFriends(IApiFriend[] friends)
        {
            var result = new FriendsCategory
            {
                friends = new List<GGUserModel.Friend>(),
                pending = new List<GGUserModel>()
            };

            if (friends == null)
            {
                return result;
            }

            foreach (IApiFriend friend in friends)
            {
                GGUserModel.Friend v2 = GGUserModel.FromApiUser<GGUserModel.Friend>(friend.User);
                if (v2.Disabled)
                {
                    continue;
                }

                switch (friend.State)
                {
                    case 0:
                    case 3:
                        v2.IsBlocked = friend.State == 3;
                        result.friends.Add(v2);
                        break;

                    case 1:
                    case 2:
                        result.pending.Add(v2);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces the book's contents with a fresh server list. A null result returns false and
        /// leaves the book as it was.
        /// </summary>
        private async Task<bool> FetchFriends()
        {
            IApiFriend[] apiFriends = await _friendApi.GetFriends();
            if (apiFriends == null)
            {
                return false;
            }

            FriendsCategory result = CategorizeFriends(apiFriends);

            _friendsBook.Clear();
            _friendsBook.Populate(result);

            return true;
        }

        /// <summary>
        /// Output of CategorizeFriends, handed whole to FriendsBook.Populate.
        /// </summary>
        private struct FriendsCategory
        {
            public List<GGUserModel.Friend> friends;
            public List<GGUserModel> pending;
        }

        /// <summary>
        /// Output of CategorizeNotifications, one list per handled notification code.
        /// </summary>
        private struct NotificationCategory
        {
            public List<GGGiftRequestModel> gifts;
            public List<GGFriendRequestModel> pendingInvites;
            public List<AcceptedInvite> acceptedInvites;
        }

        /// <summary>
        /// Pairs an accepted-invite notification with the friend it names, so both are available
        /// after consuming.
        /// </summary>
        private struct AcceptedInvite
        {
            public string notificationId;
            public string friendId;
        }

        /// <summary>
        /// Keeps requests in arrival order in a list, with a map by RequestKey for duplicate checks
        /// and removal. lastUpdated starts at DateTime.MinValue, so the book is stale until the
        /// first successful parse.
        /// </summary>
        private class NotificationsBook
        {
            private readonly Dictionary<string, GGBaseRequestModel> _notificationMap = new Dictionary<string, GGBaseRequestModel>();
            private readonly List<GGBaseRequestModel> _notifications = new List<GGBaseRequestModel>();

            private DateTime lastUpdated;

            public NotificationsBook() { }

            /// <summary>
            /// Unknown keys are ignored.
            /// </summary>
            public void Remove(string key)
            {
                if (_notificationMap.ContainsKey(key))
                {
                    var request = _notificationMap[key];
                    _notificationMap.Remove(key);
                    _notifications.Remove(request);
                }
            }

            /// <summary>
            /// A request whose key is already held is ignored, so parsing the same notification
            /// twice adds nothing.
            /// </summary>
            public void Add(GGBaseRequestModel request)
            {
                if (!_notificationMap.ContainsKey(request.RequestKey))
                {
                    _notifications.Add(request);
                    _notificationMap.Add(request.RequestKey, request);
                }
            }

            /// <summary>
            /// Returns the first limit requests in arrival order as a new list.
            /// </summary>
            public List<GGBaseRequestModel> GetList(int limit)
            {
                return _notifications.Take(limit).ToList();
            }

            public int GetCount()
            {
                return _notifications.Count;
            }

            /// <summary>
            /// lastUpdated is left as it was, so clearing doesn't change whether the book counts as
            /// stale.
            /// </summary>
            public void Clear()
            {
                _notifications.Clear();
                _notificationMap.Clear();
            }

            public bool IsStale()
            {
                // Compares the seconds since the last parse with the configured polling interval.
                return (GGDate.UtcNow() - lastUpdated).TotalSeconds > MergeDragonsAppConfig.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL;
            }

            public void SetLastUpdated(DateTime date)
            {
                lastUpdated = date;
            }
        }

        /// <summary>
        /// Holds friends as a list plus an Id map kept in step, and pending users in both
        /// directions in a separate map. Its data counts as usable only for ten minutes after
        /// Populate.
        /// </summary>
        private class FriendsBook
        {
            private Dictionary<string, GGUserModel> pending = new Dictionary<string, GGUserModel>();
            private Dictionary<string, GGUserModel.Friend> friendMap = new Dictionary<string, GGUserModel.Friend>();
            private List<GGUserModel.Friend> friends = new List<GGUserModel.Friend>();

            private bool isPopulated;
            private DateTime lastUpdate;

            public FriendsBook() { }

            /// <summary>
            /// Scans the list rather than the map; returns null when the Id is absent.
            /// </summary>
            public GGUserModel.Friend GetFriendById(string userId)
            {
                foreach (var entry in friends)
                {
                    if (entry.Id == userId)
                    {
                        return entry;
                    }
                }

                return null;
            }

            /// <summary>
            /// Blocked friends are skipped unless includeBlocked is true.
            /// </summary>
            public GGUserModel GetFriendByTag(string tag, bool includeBlocked)
            {
                foreach (var entry in friends)
                {
                    if (entry.Tag == tag && (includeBlocked || !entry.IsBlocked))
                    {
                        return entry;
                    }
                }

                return null;
            }

            /// <summary>
            /// Returns the live list, not a copy.
            /// </summary>
            public List<GGUserModel.Friend> GetList()
            {
                return friends ?? new List<GGUserModel.Friend>(0);
            }

            public GGUserModel GetPending(string userId)
            {
                pending.TryGetValue(userId, out var request);
                return request;
            }

            public bool IsPending(string userId)
            {
                return pending.ContainsKey(userId);
            }

            public bool IsFriend(string userId)
            {
                return friendMap.ContainsKey(userId);
            }

            /// <summary>
            /// Dictionary.Add throws on an Id that is already pending.
            /// </summary>
            public void AddPending(GGUserModel friend)
            {
                pending.Add(friend.Id, friend);
            }

            public void RemovePending(string userId)
            {
                pending.Remove(userId);
            }

            public void RemoveFriend(string userId)
            {
                if (!IsFriend(userId))
                {
                    return;
                }

                var friend = friendMap[userId];
                friendMap.Remove(userId);
                friends.Remove(friend);
            }

            /// <summary>
            /// Unknown Ids are ignored. The pending model is copied into a new Friend, and
            /// friendMap.Add throws if this Id is already a friend.
            /// </summary>
            public void AcceptPending(string userId)
            {
                if (!IsPending(userId))
                {
                    return;
                }

                var friend = pending[userId];
                pending.Remove(userId);

                var friendV2 = new GGUserModel.Friend(friend);
                friends.Add(friendV2);
                friendMap.Add(userId, friendV2);
            }

            /// <summary>
            /// Takes over the category's friends list directly, without copying. ToDictionary
            /// throws if two entries share an Id.
            /// </summary>
            public void Populate(FriendsCategory category)
            {
                friends = category.friends;
                friendMap = friends.ToDictionary(f => f.Id, f => f);
                pending = category.pending.ToDictionary(f => f.Id, f => f);

                isPopulated = true;
                lastUpdate = GGDate.UtcNow();
            }

            public bool IsPopulated()
            {
                // Stale data counts as not populated, so callers refetch once ten minutes have
                // passed.
                return isPopulated && !IsStale();
            }

            public bool IsStale()
            {
                const int TRIGGER_TIME = 10; //minutes
                var utcNow = GGDate.UtcNow();
                var now = utcNow;
                var ts = now - lastUpdate;
                return ts.TotalMinutes > TRIGGER_TIME;
            }

            /// <summary>
            /// Empties the existing collections in place, so any list returned earlier by GetList
            /// is emptied too.
            /// </summary>
            public void Clear()
            {
                if (pending != null)
                {
                    pending.Clear();
                }

                if(friends != null)
                {
                    friends.Clear();
                }
                
                if (friendMap != null)
                {
                    friendMap.Clear();
                }
                    

                isPopulated = false;
            }
        }
    }
}
