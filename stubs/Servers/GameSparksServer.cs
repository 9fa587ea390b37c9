// Stand-in for the GameSparks backend the game's adapters talk to (at GAMESPARKS_URL, POSTed JSON requests): device sign-in makes a
// player per device and signs it back in, a session kept per device (its token signs the device's player in on the device's
// next start, while the server runs); a Facebook sync links the player to that Facebook user (devices of one user are one
// player); the log events of the game's adapters and CRM services are answered from what is stored per player (game data set whole
// or in part, redeemed codes, collected gifts; push registrations and stats are acknowledged). Codes, gifts, user segments and
// application settings are what an operator would configure: read from the JSON file GAMESPARKS_CONFIG names (sample: stubs/Servers/gamesparks.sample.json);
// without it there are none. Players live in memory while the server runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Servers.BackendServers;

namespace Servers
{
	sealed class GameSparksServer
	{
		sealed class Player
		{
			public string Id;
			public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
			public readonly HashSet<string> Codes = new HashSet<string>();
			public readonly HashSet<string> Gifts = new HashSet<string>();
		}

		readonly object m_lock = new object();
		readonly JsonObject m_config;
		readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
		readonly Dictionary<string, Player> m_devices = new Dictionary<string, Player>();
		// each session's device: its player is the device's, also after a Facebook sync moved the device to another player
		readonly Dictionary<string, string> m_sessions = new Dictionary<string, string>();
		readonly Dictionary<string, Player> m_servogramUsers = new Dictionary<string, Player>();
		readonly Dictionary<string, Player> m_facebookUsers = new Dictionary<string, Player>();

		public GameSparksServer(string configFile)
		{
			m_config = configFile != null && File.Exists(configFile) ? JsonNode.Parse(File.ReadAllText(configFile)).AsObject() : new JsonObject();
		}

		public (int, string) Answer(Request r)
		{
			lock (m_lock)
			{
				string type = r.Body?["@class"]?.GetValue<string>();
				switch (type)
				{
					case ".ConnectRequest":
						// a device that comes back with a session the server keeps is still signed in
						var connected = new JsonObject { ["@class"] = ".ConnectResponse" };
						if (r.Authorization != null && m_sessions.ContainsKey(r.Authorization)) connected["authToken"] = r.Authorization;
						return Ok(connected);
					case ".DeviceAuthenticationRequest":
						string deviceId = Attribute(r, "deviceId");
						if (string.IsNullOrEmpty(deviceId)) return Error(".AuthenticationResponse", new { deviceId = "REQUIRED" });
						bool newPlayer = !m_devices.TryGetValue(deviceId, out Player player);
						if (newPlayer) m_devices[deviceId] = player = NewPlayer();
						string token = Guid.NewGuid().ToString("N");
						m_sessions[token] = deviceId;
						return Ok(new JsonObject { ["@class"] = ".AuthenticationResponse", ["authToken"] = token, ["userId"] = player.Id, ["newPlayer"] = newPlayer });
					case ".LogEventRequest":
						if (r.Authorization == null || !m_sessions.TryGetValue(r.Authorization, out string device))
						{
							return Error(".LogEventResponse", new { authentication = "NOTAUTHORIZED" });
						}
						return LogEvent(r, m_devices[device]);
				}
				return Error(".ErrorResponse", new { @class = "UNKNOWN" });
			}
		}

		Player NewPlayer()
		{
			var player = new Player { Id = Guid.NewGuid().ToString("N").Substring(0, 24) };
			m_players[player.Id] = player;
			return player;
		}

		// The player a request is about: the one its Servogram user is mapped to, else the signed-in one.
		Player For(Request r, Player signedIn)
		{
			string servogramUserID = Attribute(r, "servogramUserID") ?? Attribute(r, "userID");
			return servogramUserID != null && m_servogramUsers.TryGetValue(servogramUserID, out Player p) ? p : signedIn;
		}

		(int, string) LogEvent(Request r, Player signedIn)
		{
			Player player = For(r, signedIn);
			string key = Attribute(r, "dataKey");
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			switch (Attribute(r, "eventKey"))
			{
				case "mapUserWithServogram":
					m_servogramUsers[Attribute(r, "servogramUserID")] = signedIn;
					return Result(new JsonObject { ["playerId"] = signedIn.Id });
				case "isPlayerActive":
					bool mapped = m_servogramUsers.ContainsKey(Attribute(r, "servogramUserID") ?? "");
					return Result(new JsonObject { ["isActive"] = mapped, ["reason"] = mapped ? null : "the Servogram user is not mapped to a player" });
				case "getCurrentServerUTC":
					return Result(new JsonObject { ["callbackPayload"] = Attribute(r, "callbackPayload"), ["serverUTCAsS"] = now / 1000, ["serverUTCAsMS"] = now });
				case "getClientIP":
					return Result(new JsonObject { ["callbackPayload"] = Attribute(r, "callbackPayload"), ["clientIP"] = r.RemoteAddress });
				case "commonGetApplicationSettings":
					return Result(new JsonObject { ["settings"] = m_config["appSettings"]?.DeepClone() ?? new JsonObject() });
				case "getGameData":
					if (!player.Data.TryGetValue(key, out string value)) return Failure("ERROR_GAME_DATA_NOT_FOUND");
					return Result(new JsonObject { [key] = value });
				case "setGameData":
					player.Data[key] = Attribute(r, "dataValue");
					return Result(new JsonObject());
				case "setGameDataPartially":
					// the part's top-level fields replace the stored value's fields; the others stay
					JsonObject merged = player.Data.TryGetValue(key, out string stored) && stored != "" ? JsonNode.Parse(stored).AsObject() : new JsonObject();
					foreach (var field in JsonNode.Parse(Attribute(r, "dataValue")).AsObject()) merged[field.Key] = field.Value?.DeepClone();
					player.Data[key] = merged.ToJsonString();
					return Result(new JsonObject());
				case "syncDataWithFacebookAuth":
					// the Facebook stand-in's access token is its user's id
					string facebookUser = Attribute(r, "accessToken");
					if (string.IsNullOrEmpty(facebookUser)) return Failure("ERROR_INVALID_ACCESS_TOKEN");
					if (!m_facebookUsers.TryGetValue(facebookUser, out Player linked))
					{
						m_facebookUsers[facebookUser] = linked = player;
					}
					m_servogramUsers[Attribute(r, "servogramUserID")] = linked;
					foreach (string device in m_devices.Where(d => d.Value == signedIn).Select(d => d.Key).ToList()) m_devices[device] = linked;
					var data = new JsonObject();
					foreach (var pair in linked.Data) data[pair.Key] = pair.Value;
					// the game's save carries its metadata inside; it is handed back beside it
					if (linked.Data.TryGetValue("save_data", out string save) && JsonNode.Parse(save)?["save_metadata"] is JsonNode meta)
					{
						data["save_metadata"] = meta.GetValue<string>();
					}
					return Result(data);
				case "pushNotificationsRegisterClient":
					return Result(new JsonObject { ["registrationId"] = player.Id + ":" + Attribute(r, "clientPlatform") });
				case "updateGameStats":
					return Result(new JsonObject());
				case "crmGetUserSegments":
					JsonObject segments = m_config["segments"]?.AsObject() ?? new JsonObject();
					var list = new JsonArray();
					foreach (string userID in new[] { "*", Attribute(r, "userID") })
					{
						foreach (JsonNode s in segments[userID ?? ""]?.AsArray() ?? new JsonArray()) list.Add(s.DeepClone());
					}
					return Result(new JsonObject { ["segments"] = list });
				case "crmRedeemCode":
				case "crmCompleteRedeemCode":
					string code = Attribute(r, "code") ?? "";
					JsonNode codeData = m_config["codes"]?[code];
					if (codeData == null) return Failure("ERROR_CODE_NOT_FOUND");
					if (player.Codes.Contains(code)) return Failure("ERROR_CODE_ALREADY_REDEEMED");
					if (Attribute(r, "eventKey") == "crmCompleteRedeemCode") player.Codes.Add(code);
					JsonObject answer = codeData.DeepClone().AsObject();
					answer["Code"] = code;
					return Result(answer);
				case "crmGetGifts":
					var gifts = new JsonArray();
					foreach (JsonNode gift in m_config["gifts"]?.AsArray() ?? new JsonArray())
					{
						if (player.Gifts.Contains(gift?["ID"]?.GetValue<string>())) continue;
						JsonObject waiting = gift.DeepClone().AsObject();
						waiting["Status"] = "WAITING";
						gifts.Add(waiting);
					}
					return Result(new JsonObject { ["gifts"] = gifts });
				case "crmCompleteRedeemGifts":
					foreach (JsonNode id in JsonNode.Parse(Attribute(r, "giftIDs") ?? "[]").AsArray()) player.Gifts.Add(id?.GetValue<string>());
					return Result(new JsonObject());
			}
			return Error(".LogEventResponse", new { eventKey = "INVALID" });
		}

		static string Attribute(Request r, string name) => r.Body?[name] is JsonValue v ? v.ToString() : null;

		static (int, string) Result(JsonObject data) =>
			Ok(new JsonObject { ["@class"] = ".LogEventResponse", ["scriptData"] = new JsonObject { ["result"] = new JsonObject { ["status"] = "ok", ["type"] = "ok", ["data"] = data } } });

		static (int, string) Failure(string type) => Error(".LogEventResponse", new { result = new { status = "ERROR", type } });

		static (int, string) Error(string type, object error) => Ok(new JsonObject { ["@class"] = type, ["error"] = JsonSerializer.SerializeToNode(error) });
	}
}
