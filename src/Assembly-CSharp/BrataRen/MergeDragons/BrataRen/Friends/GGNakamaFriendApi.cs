/*
 * Wraps a Nakama client and session, both read from the shared session object, into friend,
 * profile, notification, gift and visit operations for the game. Server logic is reached through
 * named RPCs. Their JSON replies are parsed into the Response envelope, a status_code plus a raw
 * payload token, and each method converts that token into its own Payload struct. Other operations
 * call the client's built-in friend, user and notification endpoints directly. The async void
 * methods report through optional callbacks, and the Task methods return a value. Every public
 * method except GetMetadata catches exceptions and turns them into a failure result instead of
 * letting them escape.
 */
using Nakama;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends {
  public class GGNakamaFriendApi {
    /// <summary>
    /// Client and session are both read from this object at each call, so whatever session it holds
    /// at that moment is the one used.
    /// </summary>
    private GGNakamaSessionApi _sessionApi;

    public GGNakamaFriendApi (GGNakamaSessionApi sessionApi) {
      _sessionApi = sessionApi;
    }

    public async void CreateProfile (string displayName, string avatarUrl, Action<bool, string> callback) {
      // Stays null unless the server returns a tag. An empty or null tag is the only test for
      // failure below, so exceptions and bad replies end on the same path.
      string tag = null;
      try {
        Request.CreateProfile createProfile = new Request.CreateProfile {
          display_name = displayName,
          avatar_url = avatarUrl
        };
        IApiRpc rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "create_profile", JsonConvert.SerializeObject (createProfile));

        // A reply without status_code deserializes to 0, so only a nonzero code or a missing
        // payload is treated as an error here.
        Response response = JsonConvert.DeserializeObject<Response> (rpc.Payload);
        if (response.status_code != 0 || response.payload == null) {
          throw new Exception (string.Format ("create_profile returned error: {0}", rpc.Payload));
        }
        Payload.UpdateInfoResponse data = response.payload.ToObject<Payload.UpdateInfoResponse> ();
        tag = data.tag;
      } catch (Exception e) {
        Globals.RecordException (e);
      }

      // Reached both after a caught exception and after a reply with no tag. In either case a
      // named record is written before the callback gets false.
      if (string.IsNullOrEmpty (tag)) {
        Globals.RecordException ("CreateProfileFail", "[Friends] Failed to create_profile: missing tag", null);
		
        if (callback != null) {
          callback (false, null);
		}
        return;
      }

      if (callback != null) {
        callback (true, tag);
	}
    }

    /// <summary>
    /// Has no try/catch, so RPC failures and a null payload (ToObject on a null token throws) reach
    /// whoever awaits the task. status_code is not checked, so an error reply that carries a
    /// payload is still converted.
    /// </summary>
    public async Task<Payload.Metadata> GetMetadata () {
      IApiRpc rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "get_metadata");
      Response response = JsonConvert.DeserializeObject<Response> (rpc.Payload);
      Payload.Metadata data = response.payload.ToObject<Payload.Metadata> ();
      return data;
    }

    public async void UpdateStats (Payload.Stats stats, Action<bool> callback) {
      try {
        // Serialized with Unity's JsonUtility, not Json.NET like the other requests. The RPC reply
        // is ignored, so success means only that the call did not throw.
        string payload = JsonUtility.ToJson (stats);
        await _sessionApi.client.RpcAsync (_sessionApi.session, "update_user_stats", payload);
        // A callback that throws is caught by the handler below, which then invokes it again with
        // false. The same holds for the other callback methods that call back inside their try
        // block.
        if (callback != null) {
          callback (true);
		}
      } catch (Exception e) {
        Debug.LogError ("[Nakama] update stats failed: " + e);
        if (callback != null) {
          callback (false);
		}
      }
    }

#pragma warning disable 0414
    /// <summary>
    /// Conditional on ADHOC: calls to this method, argument evaluation included, are removed from
    /// builds where that symbol is not defined.
    /// </summary>
    [System.Diagnostics.Conditional ("ADHOC")]
    void Log (string message) {
      Debug.Log (string.Format ("[Nakama] {0}", message));
    }
#pragma warning restore 0414

    /// <summary>
    /// Request bodies serialized with Json.NET; each field name becomes a JSON key exactly as
    /// written.
    /// </summary>
    public sealed class Request {
      public struct CreateProfile {
        public string display_name;
        public string avatar_url;
      }

      public struct UpdateInfo {
        public string display_name;
        public string avatar_url;
      }
    }

    /// <summary>
    /// Targets for JToken.ToObject on a Response payload. Fields match JSON keys by name, and keys
    /// absent from a reply leave the default value.
    /// </summary>
    public sealed class Payload {
      public struct User {
        public string id;
        public string display_name;
        public string avatar_url;
        public UserMetadata metadata;
      }
      public struct UserMetadata {
        public string tag;
        public string best_level;
        public string servogram_id;
        public int dragon_power;
        public int dragons_discovered;
        public int score;
        public int stars;
        public bool disabled;
      }

      public struct UpdateInfoResponse {
        public string tag;
      }

      /// <summary>
      /// Filled by GetMetadata. Gifts and Invite each carry their own reset_timestamp next to their
      /// counters.
      /// </summary>
      public struct Metadata {
        public struct Gifts {
          public string[] recipients;
          public long reset_timestamp;
        }
        public Gifts gifts;

        public struct Invite {
          public int rewards_claimed;
          public int invites_sent;
          public long reset_timestamp;
        }
        public Invite invite;
      }

      public struct Gift {
        public string gift_id;
      }

      public struct Invite {
        public long timestamp;
      }

      public struct Stats {
        public string best_level;
        public int dragon_power;
        public int dragons_discovered;
        public int score;
        public int stars;
      }
    }
    public async void UpdateInfo (string displayName, string avatarUrl, Action<bool> callback) {
      // Starts at a nonzero value and is set to another nonzero value on exception, so the
      // callback reports true only when the server's status_code is exactly 0.
      int statusCode = -66;
      try {
        Request.UpdateInfo updateInfo = new Request.UpdateInfo {
          display_name = displayName,
          avatar_url = avatarUrl
        };
        IApiRpc rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "update_account", JsonConvert.SerializeObject (updateInfo));

        Response response = JsonConvert.DeserializeObject<Response> (rpc.Payload);
        statusCode = response.status_code;
      } catch (Exception e) {
        Globals.RecordException (e);
        statusCode = -99;
      }
      if (callback != null) {
        callback (statusCode == 0);
	}
    }

    /// <summary>
    /// Reports true only for status_code 0. An unreadable reply or a failed RPC gives false.
    /// </summary>
    public async void ClaimSocialReward (Action<bool> callback) {
      try {
        IApiRpc rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "claim_social_reward");
        Response response = JsonConvert.DeserializeObject<Response> (rpc.Payload);
        if (callback != null) {
          callback (response.status_code == 0);
		}
      } catch (Exception e) {
        Debug.LogError ("[Nakama] claim social reward failed: " + e);
        if (callback != null) {
          callback (false);
		}
      }
    }

    public async void SendSocialNetworkInvite (Action<bool, long> callback) {
      try {
        IApiRpc rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "send_social_network_invite");
        Response response = JsonConvert.DeserializeObject<Response> (rpc.Payload);
        // The payload is converted before the status is checked. A missing payload throws and
        // yields (false, 0), while an error status that carries a payload still passes its
        // timestamp with false.
        Payload.Invite invite = response.payload.ToObject<Payload.Invite> ();
        long timestamp = invite.timestamp;
        if (callback != null) {
          callback (response.status_code == 0, timestamp);
		}
      } catch (Exception) {
        if (callback != null) {
          callback (false, 0);
		}
      }
    }

    public async Task<bool> AcceptInvitation (string username, string notificationId) {
      try {
        // The friend is added first, and the notification is deleted only after that succeeds. A
        // failed add leaves the invitation notification in place.
        await _sessionApi.client.AddFriendsAsync (_sessionApi.session, new [] { username });
        await _sessionApi.client.DeleteNotificationsAsync (_sessionApi.session, new [] { notificationId });
        return true;
      } catch (Exception e) {
        Debug.LogError ("[Nakama] accept invitation failed: " + e);
        return false;
      }
    }

    /// <summary>
    /// The tag goes in the usernames argument, with null ids. With block the relation is marked
    /// blocked, otherwise it is deleted. The notification is deleted afterwards only if that step
    /// succeeded.
    /// </summary>
    public async Task<bool> DeclineInvitation (string tag, string notificationId, bool block) {
      try {
        if (block) {
          await _sessionApi.client.BlockFriendsAsync (_sessionApi.session, null, new [] { tag });
        } else {
          await _sessionApi.client.DeleteFriendsAsync (_sessionApi.session, null, new [] { tag });
        }
        await _sessionApi.client.DeleteNotificationsAsync (_sessionApi.session, new [] { notificationId });
        return true;
      } catch (Exception e) {
        Debug.LogError ("[Nakama] decline invitation failed: " + e);
        return false;
      }
    }

    public struct NotificationResponse {
      public bool success;
      public string cursor;
      public IApiNotification[] notifications;
    }

    /// <summary>
    /// Returns the cacheable cursor so the caller can fetch the next page by passing it back in. On
    /// failure success is false and both cursor and notifications are null, so check success before
    /// reading them.
    /// </summary>
    public async Task<NotificationResponse> GetNotifications (int limit, string cursor) {
      try {
        IApiNotificationList result = await _sessionApi.client.ListNotificationsAsync (_sessionApi.session, limit, cursor);
        NotificationResponse reponse = new NotificationResponse {
          success = true,
          cursor = result.CacheableCursor,
          notifications = result.Notifications.ToArray ()
        };
        return reponse;
      } catch (Exception e) {
        Debug.LogError ("[Nakama] get notifications failed: " + e);
        NotificationResponse reponse = new NotificationResponse {
          success = false,
          cursor = null,
          notifications = null
        };
        return reponse;
      }
    }

    /// <summary>
    /// Deletes all given ids in one request. true means only that the call did not throw.
    /// </summary>
    public async Task<bool> ConsumeNotifications (IEnumerable<string> ids) {
      try {
        await _sessionApi.client.DeleteNotificationsAsync (_sessionApi.session, ids);
        return true;
      } catch (Exception e) {
        Debug.LogError ("[Nakama] consume notification failed: " + e);
        return false;
      }
    }

    public async void FindSuggestions (Action<bool, GGUserModel[]> callback) {
      try {
        IApiRpc rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "find_random_suggestions");
        Response response = JsonConvert.DeserializeObject<Response> (rpc.Payload);
        // Only status_code 0 counts as success. A payload that is not a JSON object, or that lacks
        // a users key, gives an empty array, whereas every failure gives null.
        switch (response.status_code) {
          case 0:
            JObject payload = response.payload as JObject;
            if (callback != null) {
              JToken usersToken;
              if (payload != null && payload.TryGetValue ("users", out usersToken)) {
                Payload.User[] users = usersToken.ToObject<Payload.User[]> ();
                callback (true, users.Select (GGUserModel.FromNakamaUser<GGUserModel>).ToArray ());
              } else {
                callback (true, new GGUserModel[] { });
              }
            }
            break;
          default:
            Debug.LogError ("[Nakama] find suggestions returned code=" + response.status_code);
            if (callback != null) {
              callback (false, null);
            }
            break;
        }
      } catch (Exception e) {
        Debug.LogError ("[Nakama] find suggestions failed: " + e);
        if (callback != null) {
          callback (false, null);
        }
      }
    }

    /// <summary>
    /// Returns null rather than an empty array on failure, so callers have to tell the two apart.
    /// </summary>
    public async Task<IApiUser[]> GetUsers (IEnumerable<string> ids) {
      try {
        IApiUsers users = await _sessionApi.client.GetUsersAsync (_sessionApi.session, ids);
        return users.Users.ToArray ();
      } catch (Exception e) {
        Debug.LogError (string.Format ("[Nakama] get user failed: {0}", e));
        return null;
      }

    }

    public async void FindUser (string tag, Action<bool, GGUserModel> callback) {
      try {
        // JsonConvert.ToString quotes and escapes the tag, so quotes or backslashes in it cannot
        // break the JSON body. A null tag is sent as an empty string.
        IApiRpc rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "find_user_by_tag", "{\"tag\":" + JsonConvert.ToString (tag ?? string.Empty) + "}");
        Response response = JsonConvert.DeserializeObject<Response> (rpc.Payload);

        switch (response.status_code) {
          case 0:
            // Takes the first element of payload.user. A null payload, a missing user key or an
            // empty array throws, and the catch turns that into (false, null).
            Payload.User user = response.payload["user"][0].ToObject<Payload.User> ();
            if (callback != null) {
              callback (true, GGUserModel.FromNakamaUser<GGUserModel> (user));
			}
            break;
          default:
            if (callback != null) {
              callback (false, null);
			}
            break;
        }
      } catch (Exception e) {
        Debug.LogError ("[Nakama] find user failed: " + e);
        if (callback != null) {
          callback (false, null);
		}
      }
    }

    /// <summary>
    /// null on failure, an array (possibly empty) on success.
    /// </summary>
    public async Task<IApiFriend[]> GetFriends () {
      try {
        IApiFriendList result = await _sessionApi.client.ListFriendsAsync (_sessionApi.session);
        return result.Friends.ToArray ();
      } catch (Exception e) {
        Debug.LogError ("[Nakama] get friends failed: " + e);
        return null;
      }
    }

    public async void AddFriend (string userId, Action<bool> callback) {
      try {
        await _sessionApi.client.AddFriendsAsync (_sessionApi.session, new [] { userId });
        if (callback != null) {
          callback (true);
		}
      } catch (Exception e) {
        Debug.LogError ("[Nakama] add friend failed: " + e);
        if (callback != null) {
          callback (false);
		}
      }
    }

    public async Task<bool> RemoveFriend (string userId) {
      try {
        await _sessionApi.client.DeleteFriendsAsync (_sessionApi.session, new [] { userId });
        return true;
      } catch (Exception e) {
        Debug.LogError ("[Nakama] remove friend failed: " + e);
        return false;
      }
    }

    public async void BlockUser (string userId, Action<bool> callback) {
      try {
        await _sessionApi.client.BlockFriendsAsync (_sessionApi.session, new [] { userId });
        if (callback != null) {
          callback (true);
		}
      } catch (Exception e) {
        Debug.LogError ("[Nakama] block user failed: " + e);
        if (callback != null) {
          callback (false);
		}
      }
    }

    /// <summary>
    /// Issues the same DeleteFriendsAsync call as RemoveFriend; the two differ only in calling
    /// style.
    /// </summary>
    public async void UnblockUser (string userId, Action<bool> callback) {
      try {
        await _sessionApi.client.DeleteFriendsAsync (_sessionApi.session, new [] { userId });
        if (callback != null) {
          callback (true);
		}
      } catch (Exception e) {
        Debug.LogError ("[Nakama] unblock user failed: " + e);
        if (callback != null) {
          callback (false);
		}
      }
    }

    /// <summary>
    /// Envelope for every RPC reply in this class. status_code is 0 when absent from the JSON, and
    /// payload stays an untyped token until a method converts it.
    /// </summary>
    public struct Response {
      public int status_code;
      public JToken payload;
    }

    public async void SendGift (string toUserId, string giftId, Action<Response> callback) {
      try {
        // Both ids are escaped with JsonConvert.ToString, and nulls are sent as empty strings. The
        // whole envelope is handed to the caller, who reads status_code and payload itself. A
        // thrown exception becomes a Response with status_code -1 and a null payload.
        IApiRpc rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "send_gift", "{\"user_id\":" + JsonConvert.ToString (toUserId ?? string.Empty) + ", \"gift_id\":" + JsonConvert.ToString (giftId ?? string.Empty) + "}");
        Response response = JsonConvert.DeserializeObject<Response> (rpc.Payload);
        if (callback != null) {
          callback (response);
		}
      } catch (Exception e) {
        Debug.LogError ("[Nakama] send gift failed: " + e);
        if (callback != null) {
          callback (new Response {
            status_code = -1
          });
		}
      }
    }

    public async void ConsumeGifts (List<string> giftUids, Action<bool> callback) {
      try {
        // The giftUids are passed to DeleteNotificationsAsync as notification ids, so consuming a
        // gift deletes its notification.
        await _sessionApi.client.DeleteNotificationsAsync (_sessionApi.session, giftUids);
        if (callback != null) {
          callback (true);
		}
      } catch (Exception e) {
        Debug.LogError ("[Nakama] consume gifts failed: " + e);
        if (callback != null) {
          callback (false);
		}
      }
    }

    public struct VisitResponse {
      public bool success;
      public VisitData data;
    }

    /// <summary>
    /// JsonProperty maps the payload keys Level_Home and _ownedMonsters onto camp and dragons. Both
    /// arrive as strings and are not parsed further here.
    /// </summary>
    public struct VisitData {
      [JsonProperty ("Level_Home")]
      public string camp;

      [JsonProperty ("_ownedMonsters")]
      public string dragons;
    }

    public async Task<VisitResponse> VisitFriend (string userId) {
      try {
        var rpc = await _sessionApi.client.RpcAsync (_sessionApi.session, "friend_visit", "{\"userId\": " + JsonConvert.ToString (userId ?? string.Empty) + "}");
        var response = JsonConvert.DeserializeObject<Response> (rpc.Payload);
        // Success here requires status_code 1, while the other RPC methods check for 0. Any other
        // code returns success false with default data.
        if (response.status_code != 1) {
          return new VisitResponse {
            success = false,
          };
        }
        return new VisitResponse {
          success = true,
          data = response.payload.ToObject<VisitData> (),
        };
      } catch (Exception e) {
        Debug.LogError ("[Nakama] consume gifts failed: " + e);
        return new VisitResponse {
          success = false,
        };
      }
    }
  }
}
