// Stand-in for the Nakama server, its REST API as the NakamaClient package calls it for the game: device accounts with JWT
// sessions, storage objects, friends (requests, accepting, blocking) and notifications (friend requests, gifts) kept in memory,
// and the game's RPCs answered from what the players stored (profiles and tags, stats, gifts, invites sent and social rewards
// claimed, a friend's camp, Facebook links, a second device joining an account); an RPC it doesn't know is refused. A player that
// the bans file (GG_BANS_FILE, as the moderation route reads it) holds banned is refused; a player whose user id the file
// NAKAMA_CHILDREN_FILE lists (["<user id>", …]) is a child.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Servers.BackendServers;

namespace Servers
{
	sealed class NakamaServer
	{
		sealed class Account
		{
			public string Id, Username, DisplayName, AvatarUrl, FacebookId;
			public List<string> Devices = new List<string>();
			public JsonObject Metadata = new JsonObject();
			public string Created = Now();
			public List<string> GiftRecipients = new List<string>();
			public long GiftReset;
			// the invites that count towards the next social reward (their times, ms), when the next one counts, rewards claimed
			public List<long> Invites = new List<long>();
			public long InviteReset;
			public int RewardsClaimed;
			public readonly List<JsonObject> Notifications = new List<JsonObject>();
		}

		// Nakama's friend states, as seen from the first user of an edge: friends, invite sent, invite received, blocked
		const int k_friend = 0, k_inviteSent = 1, k_inviteReceived = 2, k_blocked = 3;
		// Nakama's notification codes the game reads: a friend request received, a friend request accepted; the game's gift
		const int k_codeFriendRequest = -2, k_codeFriendAccepted = -3, k_codeGift = 10;
		const long k_giftPeriodMs = 24 * 3600 * 1000L;
		// the game's social dragon: an invite a day counts (GGSocialFriendsService), 4 of them earn it (GGNakamaFriendService's
		// INVITE_LIMIT), 9 at most (Component_NGUI_SocialDragonProgress)
		const long k_invitePeriodMs = 23 * 3600 * 1000L;
		const int k_invitesPerReward = 4, k_rewardLimit = 9;

		// Nakama's default session key: tokens stay valid across restarts of this server, their accounts come back from them
		static readonly byte[] s_sessionKey = Encoding.UTF8.GetBytes("defaultencryptionkey");
		readonly string m_serverKey;
		readonly object m_lock = new object();
		readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
		readonly Dictionary<string, JsonObject> m_storage = new Dictionary<string, JsonObject>();
		readonly Dictionary<(string, string), int> m_edges = new Dictionary<(string, string), int>();

		public NakamaServer(string serverKey) { m_serverKey = serverKey; }

		public (int, string) Answer(Request r)
		{
			lock (m_lock)
			{
				if (r.Method == "POST" && r.Path == "/v2/account/authenticate/device") return Authenticate(r);
				Account me = FromToken(r.Authorization);
				if (me == null) return Error(401, 16, "Auth token invalid");
				if (Banned(me)) return Error(403, 7, "User account banned.");
				switch (r.Method + " " + r.Path)
				{
					case "GET /v2/account":
						return Ok(new { user = User(me), wallet = "{}", devices = me.Devices.Select(d => new { id = d }).ToArray() });
					case "POST /v2/account/link/facebook":
						// the Facebook stand-in's access token is its user's id
						me.FacebookId = r.Body?["token"]?.GetValue<string>();
						return Ok(new { });
					case "GET /v2/user":
						string[] ids = r.Query.GetValues("ids") ?? new string[0];
						return Ok(new { users = ids.Where(m_accounts.ContainsKey).Select(id => User(m_accounts[id])).ToArray() });
					case "PUT /v2/storage":
						return Ok(new { acks = (r.Body?["objects"]?.AsArray() ?? new JsonArray()).Select(o => Write(me, o)).ToArray() });
					case "POST /v2/storage":
						return Ok(new { objects = (r.Body?["object_ids"]?.AsArray() ?? new JsonArray()).Select(id => Read(me, id)).Where(o => o != null).ToArray() });
					case "GET /v2/friend":
						return Ok(new { friends = m_edges.Where(e => e.Key.Item1 == me.Id && m_accounts.ContainsKey(e.Key.Item2))
							.Select(e => new { user = User(m_accounts[e.Key.Item2]), state = e.Value, update_time = Now() }).Take(Limit(r)).ToArray() });
					case "GET /v2/notification":
						return Ok(new { notifications = me.Notifications.Take(Limit(r)).ToArray(), cacheable_cursor = "" });
					case "DELETE /v2/notification":
						string[] consumed = r.Query.GetValues("ids") ?? new string[0];
						me.Notifications.RemoveAll(n => consumed.Contains(n["id"].GetValue<string>()));
						return Ok(new { });
					case "POST /v2/friend":
						foreach (Account other in Named(r)) AddFriend(me, other);
						return Ok(new { });
					case "DELETE /v2/friend":
						foreach (Account other in Named(r))
						{
							m_edges.Remove((me.Id, other.Id));
							m_edges.Remove((other.Id, me.Id));
						}
						return Ok(new { });
					case "POST /v2/friend/block":
						foreach (Account other in Named(r))
						{
							m_edges[(me.Id, other.Id)] = k_blocked;
							m_edges.Remove((other.Id, me.Id));
						}
						return Ok(new { });
				}
				if (r.Path.StartsWith("/v2/rpc/")) return Rpc(me, r.Path.Substring("/v2/rpc/".Length), r.Body);
				return Error(404, 5, "Not found: " + r.Method + " " + r.Path);
			}
		}

		static int Limit(Request r) => int.TryParse(r.Query["limit"], out int limit) ? limit : 100;

		// the accounts a friend call names by id or by username
		IEnumerable<Account> Named(Request r)
		{
			string[] names = (r.Query.GetValues("ids") ?? new string[0]).Concat(r.Query.GetValues("usernames") ?? new string[0]).ToArray();
			return m_accounts.Values.Where(a => names.Contains(a.Id) || names.Contains(a.Username)).ToList();
		}

		// A request to someone who asked first makes both friends; else it waits for the other's answer
		void AddFriend(Account me, Account other)
		{
			if (other == me || m_edges.TryGetValue((other.Id, me.Id), out int theirs) && theirs == k_blocked) return;
			if (m_edges.TryGetValue((me.Id, other.Id), out int mine) && mine == k_inviteReceived)
			{
				m_edges[(me.Id, other.Id)] = m_edges[(other.Id, me.Id)] = k_friend;
				Notify(other, me, k_codeFriendAccepted, "friend request accepted", new JsonObject());
			}
			else if (!m_edges.ContainsKey((me.Id, other.Id)))
			{
				m_edges[(me.Id, other.Id)] = k_inviteSent;
				m_edges[(other.Id, me.Id)] = k_inviteReceived;
				Notify(other, me, k_codeFriendRequest, "friend request", new JsonObject());
			}
		}

		// a player the bans file holds banned (by the game's user id, which the player's is_child call told) can't sign in
		static bool Banned(Account a)
		{
			JsonNode ban = GGBackend.Ban(a.Metadata["servogram_id"]?.GetValue<string>());
			string state = ban?["state"]?.GetValue<string>();
			long? expires = ban?["expireTimestamp"]?.GetValue<long>();
			return (state == "BANNED" && (expires == null || expires > DateTimeOffset.UtcNow.ToUnixTimeSeconds())) || state == "BANNED_PERMANENTLY";
		}

		static void Notify(Account to, Account from, int code, string subject, JsonObject content)
		{
			to.Notifications.Add(new JsonObject
			{
				["id"] = Guid.NewGuid().ToString(), ["subject"] = subject, ["content"] = content.ToJsonString(), ["code"] = code,
				["sender_id"] = from.Id, ["create_time"] = Now(), ["persistent"] = true
			});
		}

		(int, string) Authenticate(Request r)
		{
			if (m_serverKey != null && r.Authorization != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m_serverKey + ":")))
			{
				return Error(401, 16, "Server key invalid");
			}
			string deviceId = r.Body?["id"]?.GetValue<string>();
			if (string.IsNullOrEmpty(deviceId)) return Error(400, 3, "Device ID is required.");
			Account account = m_accounts.Values.FirstOrDefault(a => a.Devices.Contains(deviceId));
			if (account != null && Banned(account)) return Error(403, 7, "User account banned.");
			bool created = account == null;
			if (created)
			{
				if (r.Query["create"] == "false") return Error(404, 5, "User account not found.");
				string id = Guid.NewGuid().ToString();
				account = m_accounts[id] = new Account { Id = id, Devices = { deviceId }, Username = r.Query["username"] ?? id.Replace("-", "").Substring(0, 10) };
			}
			return Ok(new { created, token = Token(account, 2 * 3600), refresh_token = Token(account, 30 * 24 * 3600) });
		}

		static string Token(Account account, long lifeSeconds)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			string head = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "HS256", typ = "JWT" }));
			string claims = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { tid = Guid.NewGuid().ToString(), uid = account.Id, usn = account.Username, vrs = new { }, exp = now + lifeSeconds, iat = now }));
			return head + "." + claims + "." + Base64Url(HMACSHA256.HashData(s_sessionKey, Encoding.ASCII.GetBytes(head + "." + claims)));
		}

		Account FromToken(string authorization)
		{
			string[] parts = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7).Split('.') : new string[0];
			if (parts.Length != 3 || Base64Url(HMACSHA256.HashData(s_sessionKey, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]))) != parts[2]) return null;
			string json = parts[1].Replace('-', '+').Replace('_', '/');
			JsonNode claims = JsonNode.Parse(Convert.FromBase64String(json.PadRight(json.Length + (4 - json.Length % 4) % 4, '=')));
			if (claims["exp"].GetValue<long>() < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
			string uid = claims["uid"].GetValue<string>();
			if (!m_accounts.TryGetValue(uid, out Account account))
			{
				account = m_accounts[uid] = new Account { Id = uid, Username = claims["usn"].GetValue<string>() };
			}
			return account;
		}

		static JsonObject User(Account a) => Unset(new JsonObject
		{
			["id"] = a.Id, ["username"] = a.Username, ["display_name"] = a.DisplayName, ["avatar_url"] = a.AvatarUrl, ["facebook_id"] = a.FacebookId,
			["metadata"] = a.Metadata.ToJsonString(), ["create_time"] = a.Created, ["update_time"] = a.Created
		});

		// a user as the game's RPCs answer it, its metadata an object
		static JsonObject RpcUser(Account a) => Unset(new JsonObject
		{
			["id"] = a.Id, ["display_name"] = a.DisplayName, ["avatar_url"] = a.AvatarUrl, ["metadata"] = a.Metadata.DeepClone()
		});

		// as the server answers: a field not set (a new player's display name) is left out, not sent as null
		static JsonObject Unset(JsonObject o)
		{
			foreach (string key in o.Where(p => p.Value == null).Select(p => p.Key).ToList()) o.Remove(key);
			return o;
		}

		object Gifts(Account me) => new { recipients = me.GiftRecipients.ToArray(), reset_timestamp = me.GiftReset };

		object Write(Account me, JsonNode o)
		{
			string collection = o["collection"]?.GetValue<string>(), key = o["key"]?.GetValue<string>(), value = o["value"]?.GetValue<string>() ?? "{}";
			string version = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
			string path = me.Id + "/" + collection + "/" + key;
			string created = m_storage.TryGetValue(path, out JsonObject old) ? old["create_time"].GetValue<string>() : Now();
			m_storage[path] = new JsonObject
			{
				["collection"] = collection, ["key"] = key, ["user_id"] = me.Id, ["value"] = value, ["version"] = version,
				["permission_read"] = o["permission_read"]?.GetValue<int>() ?? 1, ["permission_write"] = o["permission_write"]?.GetValue<int>() ?? 1,
				["create_time"] = created, ["update_time"] = Now()
			};
			return new { collection, key, version, user_id = me.Id };
		}

		JsonNode Read(Account me, JsonNode id)
		{
			string owner = id["user_id"]?.GetValue<string>() ?? me.Id;
			if (!m_storage.TryGetValue(owner + "/" + id["collection"]?.GetValue<string>() + "/" + id["key"]?.GetValue<string>(), out JsonObject o)) return null;
			return owner == me.Id || o["permission_read"].GetValue<int>() == 2 ? o.DeepClone() : null;
		}

		(int, string) Rpc(Account me, string id, JsonNode body)
		{
			// the client sends the payload as a JSON string
			string text = body is JsonValue value && value.TryGetValue(out string s) ? s : body?.ToJsonString();
			JsonNode input = string.IsNullOrEmpty(text) ? null : JsonNode.Parse(text);
			object answer;
			switch (id)
			{
				case "create_profile":
				case "update_account":
					me.DisplayName = input?["display_name"]?.GetValue<string>() ?? me.DisplayName;
					me.AvatarUrl = input?["avatar_url"]?.GetValue<string>() ?? me.AvatarUrl;
					if (id == "create_profile") me.Metadata["tag"] = me.Id.Replace("-", "").Substring(0, 8).ToUpperInvariant();
					answer = new { status_code = 0, payload = new { tag = me.Metadata["tag"]?.GetValue<string>() } };
					break;
				case "is_child":
					string servogramId = input?["servogram_id"]?.GetValue<string>();
					me.Metadata["servogram_id"] = servogramId;
					string children = Setting("NAKAMA_CHILDREN_FILE", null);
					bool child = children != null && File.Exists(children)
						&& JsonNode.Parse(File.ReadAllText(children)) is JsonArray listed && listed.Any(c => c?.GetValue<string>() == servogramId);
					answer = new { status_code = child ? 1 : -3 };     // -3: not a child
					break;
				case "update_user_stats":
					foreach (var stat in input?.AsObject() ?? new JsonObject()) me.Metadata[stat.Key] = stat.Value?.DeepClone();
					answer = new { status_code = 0, payload = new { } };
					break;
				case "get_metadata":
					answer = new { status_code = 0, payload = new { gifts = Gifts(me), invite = new { rewards_claimed = me.RewardsClaimed, invites_sent = me.Invites.Count, reset_timestamp = me.InviteReset } } };
					break;
				case "send_social_network_invite":
					// an invite counts once the last counted one's day is over; the answer's time is when the next one counts
					long sentMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
					bool counts = sentMs >= me.InviteReset;
					if (counts)
					{
						me.Invites.Add(sentMs);
						me.InviteReset = sentMs + k_invitePeriodMs;
					}
					answer = new { status_code = counts ? 0 : -1, payload = new { timestamp = me.InviteReset } };
					break;
				case "claim_social_reward":
					bool granted = me.Invites.Count >= k_invitesPerReward && me.RewardsClaimed < k_rewardLimit;
					if (granted)
					{
						me.Invites.Clear();
						me.RewardsClaimed++;
					}
					answer = new { status_code = granted ? 0 : -1 };
					break;
				case "unlink_facebook":
					me.FacebookId = null;
					answer = new { status_code = 0 };
					break;
				case "hijack_facebook_link":
					// the Facebook user is taken from whichever account holds it, so that the caller can link it
					string facebookUser = input?["fb_token"]?.GetValue<string>();
					if (string.IsNullOrEmpty(facebookUser))
					{
						answer = new { status_code = -1 };
						break;
					}
					foreach (Account holder in m_accounts.Values.Where(a => a.FacebookId == facebookUser)) holder.FacebookId = null;
					answer = new { status_code = 0 };
					break;
				case "set_as_secondary_device":
					// the caller's devices join the account of the cloud save it takes (its tag, else its Facebook user's): they sign in
					// to it from now on; with no such account, -4 (the caller links its Facebook user to its own account instead)
					string tag = input?["tag"]?.GetValue<string>(), token = input?["token"]?.GetValue<string>();
					Account primary = m_accounts.Values.FirstOrDefault(a => tag != null && a.Metadata["tag"]?.GetValue<string>() == tag)
						?? m_accounts.Values.FirstOrDefault(a => token != null && a.FacebookId == token);
					if (primary == null || primary == me) answer = new { status_code = -4 };
					else if (token != null && primary.FacebookId != null && primary.FacebookId != token) answer = new { status_code = -1 };
					else
					{
						primary.Devices.AddRange(me.Devices);
						me.Devices.Clear();
						answer = new { status_code = 0 };
					}
					break;
				case "find_user_by_tag":
					string wanted = input?["tag"]?.GetValue<string>();
					Account found = m_accounts.Values.FirstOrDefault(a => a.Metadata["tag"] != null && string.Equals(a.Metadata["tag"].GetValue<string>(), wanted, StringComparison.OrdinalIgnoreCase));
					answer = found == null ? (object)new { status_code = -1 } : new { status_code = 0, payload = new { user = new[] { RpcUser(found) } } };
					break;
				case "find_random_suggestions":
					answer = new { status_code = 0, payload = new { users = m_accounts.Values.Where(a => a != me && a.Metadata["tag"] != null && !m_edges.ContainsKey((me.Id, a.Id))).Take(10).Select(RpcUser).ToArray() } };
					break;
				case "send_gift":
					string to = input?["user_id"]?.GetValue<string>();
					if (to == null || !m_accounts.TryGetValue(to, out Account receiver) || !m_edges.TryGetValue((me.Id, to), out int state) || state != k_friend)
					{
						answer = new { status_code = -1 };     // not a friend
						break;
					}
					long nowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
					if (nowMs > me.GiftReset)
					{
						me.GiftRecipients.Clear();
						me.GiftReset = nowMs + k_giftPeriodMs;
					}
					me.GiftRecipients.Add(to);
					Notify(receiver, me, k_codeGift, "gift", new JsonObject { ["gift_id"] = input?["gift_id"]?.GetValue<string>() });
					answer = new { status_code = 0, payload = Gifts(me) };
					break;
				case "friend_visit":
					// the friend's camp and dragons, as that player uploaded them to its cloud save
					string owner = input?["userId"]?.GetValue<string>();
					var camp = new JsonObject();
					foreach (string key in new[] { "Level_Home", "_ownedMonsters" })
					{
						if (m_storage.TryGetValue(owner + "/cloud_save/" + key, out JsonObject o)) camp[key] = JsonNode.Parse(o["value"].GetValue<string>())?["data"]?.DeepClone();
					}
					answer = camp.Count == 2 ? (object)new { status_code = 1, payload = camp } : new { status_code = -1 };
					break;
				default:
					return Error(404, 5, "RPC function not found");
			}
			return Ok(new { id, payload = ToJson(answer) });
		}

		static (int, string) Error(int status, int code, string message) => (status, ToJson(new { error = message, code, message }));

		static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

		static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
	}
}
