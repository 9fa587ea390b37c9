// Stand-in for the Nakama server, its REST API as the NakamaClient package calls it for the game: device accounts with JWT
// sessions, storage objects kept in memory, nobody's friends, no notifications, and the game's RPCs answered as for a new player.
using System;
using System.Collections.Generic;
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
			public string Id, Username, DeviceId, DisplayName, AvatarUrl, Metadata = "{}";
			public string Created = Now();
		}

		// Nakama's default session key: tokens stay valid across restarts of this server, their accounts come back from them
		static readonly byte[] s_sessionKey = Encoding.UTF8.GetBytes("defaultencryptionkey");
		readonly string m_serverKey;
		readonly object m_lock = new object();
		readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
		readonly Dictionary<string, JsonObject> m_storage = new Dictionary<string, JsonObject>();

		public NakamaServer(string serverKey) { m_serverKey = serverKey; }

		public (int, string) Answer(Request r)
		{
			lock (m_lock)
			{
				if (r.Method == "POST" && r.Path == "/v2/account/authenticate/device") return Authenticate(r);
				Account me = FromToken(r.Authorization);
				if (me == null) return Error(401, 16, "Auth token invalid");
				switch (r.Method + " " + r.Path)
				{
					case "GET /v2/account":
						return Ok(new { user = User(me), wallet = "{}", devices = me.DeviceId == null ? new object[0] : new object[] { new { id = me.DeviceId } } });
					case "GET /v2/user":
						string[] ids = r.Query.GetValues("ids") ?? new string[0];
						return Ok(new { users = ids.Where(m_accounts.ContainsKey).Select(id => User(m_accounts[id])).ToArray() });
					case "PUT /v2/storage":
						return Ok(new { acks = (r.Body?["objects"]?.AsArray() ?? new JsonArray()).Select(o => Write(me, o)).ToArray() });
					case "POST /v2/storage":
						return Ok(new { objects = (r.Body?["object_ids"]?.AsArray() ?? new JsonArray()).Select(id => Read(me, id)).Where(o => o != null).ToArray() });
					case "GET /v2/friend":
						return Ok(new { friends = new object[0] });
					case "GET /v2/notification":
						return Ok(new { notifications = new object[0] });
					case "POST /v2/friend":
					case "DELETE /v2/friend":
					case "POST /v2/friend/block":
					case "DELETE /v2/notification":
						return Ok(new { });
				}
				if (r.Path.StartsWith("/v2/rpc/")) return Rpc(me, r.Path.Substring("/v2/rpc/".Length), r.Body);
				return Error(404, 5, "Not found: " + r.Method + " " + r.Path);
			}
		}

		(int, string) Authenticate(Request r)
		{
			if (m_serverKey != null && r.Authorization != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m_serverKey + ":")))
			{
				return Error(401, 16, "Server key invalid");
			}
			string deviceId = r.Body?["id"]?.GetValue<string>();
			if (string.IsNullOrEmpty(deviceId)) return Error(400, 3, "Device ID is required.");
			Account account = m_accounts.Values.FirstOrDefault(a => a.DeviceId == deviceId);
			bool created = account == null;
			if (created)
			{
				if (r.Query["create"] == "false") return Error(404, 5, "User account not found.");
				string id = Guid.NewGuid().ToString();
				account = m_accounts[id] = new Account { Id = id, DeviceId = deviceId, Username = r.Query["username"] ?? id.Replace("-", "").Substring(0, 10) };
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

		static object User(Account a) => new
		{
			id = a.Id, username = a.Username, display_name = a.DisplayName, avatar_url = a.AvatarUrl, metadata = a.Metadata,
			create_time = a.Created, update_time = a.Created
		};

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
					string tag = me.Id.Replace("-", "").Substring(0, 8).ToUpperInvariant();
					if (id == "create_profile") me.Metadata = ToJson(new { tag });
					answer = new { status_code = 0, payload = new { tag } };
					break;
				case "is_child":
					answer = new { status_code = -3 };     // not a child
					break;
				case "find_user_by_tag":
				case "friend_visit":
					answer = new { status_code = -1 };     // nobody found
					break;
				default:
					answer = new { status_code = 0, payload = new { } };
					break;
			}
			return Ok(new { id, payload = ToJson(answer) });
		}

		static (int, string) Error(int status, int code, string message) => (status, ToJson(new { error = message, code, message }));

		static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

		static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
	}
}
