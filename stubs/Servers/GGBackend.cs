// Stand-in for the GG backend hosts the game names (*.example, through GGEnvironment.ResolveUrl) and the Wellezo EOS backend.
// The A/B tests and the EOS experiments (live events, offers) are what the file GG_LIVE_CONFIG names holds (sample:
// stubs/Servers/live.sample.json); each player's variant is chosen once and kept; without the file no test, event or offer
// runs. It verifies no receipt. It keeps the player reports it is
// sent and each player's data policy record (terms, consent, e-mail; the code it mails to an e-mail, written to its log, verifies
// it); a player's moderation state (warned, banned) is what
// the bans file that GG_BANS_FILE names holds for that player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static Servers.BackendServers;

namespace Servers
{
	sealed class GGBackend
	{
		// the player reports received, and the incidents each player was told of
		internal readonly List<JsonObject> Reports = new List<JsonObject>();
		readonly HashSet<string> m_informed = new HashSet<string>();
		// the data policy record of each player, by user id
		readonly Dictionary<string, JsonObject> m_policies = new Dictionary<string, JsonObject>();
		// the verification code last mailed to each e-mail, and where the mails go (the servers' log)
		readonly Dictionary<string, string> m_codes = new Dictionary<string, string>();
		internal TextWriter Log;
		// the push contact of each player, by id
		internal readonly Dictionary<string, JsonObject> m_contacts = new Dictionary<string, JsonObject>();
		// the variant each player was given, by "<player>/<test or experiment>", and the status each player notified per test
		readonly Dictionary<string, JsonNode> m_variants = new Dictionary<string, JsonNode>();
		readonly Dictionary<string, string> m_testStatus = new Dictionary<string, string>();

		public (int, string) Answer(Request r)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			switch (r.Method + " " + r.Path)
			{
				// A/B tests (abtest.studio-services): the first published test of the file assigns the player a variant, kept; a test's
				// status is the file's (a test no longer there is over); the status a player notifies is kept
				case "POST /register":
					JsonNode test = Live("abTests")?.AsArray().FirstOrDefault(t => t?["status"]?.GetValue<string>() == "PUBLISHED");
					if (test == null) return Ok(new { status = "ok", testData = (object)null });
					string testKey = test["testKey"]?.GetValue<string>();
					JsonNode variant = Variant(Field(r, "userId"), testKey, test["variants"]);
					string instance;
					lock (m_testStatus) m_testStatus.TryGetValue(Field(r, "userId") + "/" + testKey, out instance);
					return Ok(new
					{
						status = "ok",
						testData = new { testKey, testSlug = test["testSlug"]?.GetValue<string>(), variantKey = variant?["variantKey"]?.GetValue<string>(),
							variantData = variant?["variantData"], testInstanceStatus = instance }
					});
				case "POST /get-test-status":
					JsonNode asked = Live("abTests")?.AsArray().FirstOrDefault(t => t?["testKey"]?.GetValue<string>() == Field(r, "testKey"));
					return Ok(new { testStatus = asked?["status"]?.GetValue<string>() ?? "ABORTED" });
				case "POST /notify-status":
					lock (m_testStatus) m_testStatus[Field(r, "userId") + "/" + Field(r, "testKey")] = Field(r, "testInstanceStatus");
					return Ok(new { status = "ok", testKey = Field(r, "testKey"), testInstanceStatus = Field(r, "testInstanceStatus") });

				// data policy (gdpr.studio-services): each player's record (who, terms accepted, consent, e-mail) is kept; show and the
				// user data answer what is held, delete removes it
				case "POST /tos/accept":
					Policy(r, "termsOfService", "ACCEPT");
					return Ok(new { responseTimestamp = now });
				case "POST /consent/accept":
				case "POST /consent/deny":
					Policy(r, "consent", r.Path == "/consent/accept" ? "ACCEPT" : "DENY")["locale"] = Field(r, "locale");
					return Ok(new { responseTimestamp = now });
				case "POST /personal-data/show":
					string code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
					lock (m_codes) m_codes[Field(r, "email") ?? ""] = code;
					Log?.WriteLine("GDPR mail to " + Field(r, "email") + ": your verification code is " + code);
					Policy(r, "email", Field(r, "email"));
					return Ok(new { responseTimestamp = now, userdata = Held(r) });
				case "POST /personal-data/verify-email":
					string mailed;
					lock (m_codes) m_codes.TryGetValue(Field(r, "email") ?? "", out mailed);
					if (mailed == null || mailed != Field(r, "emailVerificationCode"))
					{
						return (400, ToJson(new { errorCode = "INVALID_VERIFICATION_CODE", errorMessage = "the code is not the one sent to this e-mail" }));
					}
					Policy(r, "email", Field(r, "email"));
					return Ok(new { responseTimestamp = now, userdata = Held(r) });
				case "POST /user/data":
					return Ok(new { responseTimestamp = now, userdata = Held(r) });
				case "POST /personal-data/delete":
					lock (m_policies) m_policies.Remove(Field(r, "userId") ?? "");
					return Ok(new { responseTimestamp = now });

				// player reports (reports-api): kept; the state held against a player comes from the bans file
				case "POST /user/get-state":
					JsonNode ban = Ban(Field(r, "userId"));
					if (ban == null) return Ok(new { responseTimestamp = now, state = "CLEAR", isInformed = false });
					string incident = ban["incidentTag"]?.GetValue<string>();
					return Ok(new
					{
						responseTimestamp = now, state = ban["state"]?.GetValue<string>(), reasonId = ban["reasonId"]?.GetValue<string>(),
						expireTimestamp = ban["expireTimestamp"]?.GetValue<long>(), incidentTag = incident,
						isInformed = m_informed.Contains(Field(r, "userId") + "/" + incident)
					});
				case "POST /user/informed":
					JsonNode held = Ban(Field(r, "userId"));
					string state = held?["state"]?.GetValue<string>() ?? "CLEAR";
					lock (m_informed) m_informed.Add(Field(r, "userId") + "/" + Field(r, "incidentTag"));
					return Ok(new
					{
						responseTimestamp = now, incidentTag = Field(r, "incidentTag"), previousState = state, newState = state,
						expireTimestamp = held?["expireTimestamp"]?.GetValue<long>()
					});
				case "POST /user/report":
					lock (Reports) Reports.Add(r.Body.AsObject());
					return Ok(new { responseTimestamp = now, status = "ok" });

				// receipts (iap.receipt-check): never verified, so billing stays unpaid
				case "POST /android":
					return Ok(new { status = "ERROR", type = "INVALID_RECEIPT", message = "receipt not verified" });

				// instruments: the caller's address; clock-sync: the server's time in seconds
				case "GET /ip":
					return Ok(new { responseTimestamp = now, ipAddress = r.RemoteAddress });
				case "GET /":
					return Ok(new { status = "ok", responseTimestamp = now / 1000 });
			}

			// asset bundles: what the folder ASSET_BUNDLES_DIR holds per platform (<platform>/assetmap_<suffix>.json, its bundles in
			// <platform>/<version>/<bundle>); the version is that map's, or 0 without the folder, so the game keeps its own map
			if (r.Method == "GET" && Regex.IsMatch(r.Path, "^/[^/]+/version$"))
			{
				string map = AssetFile(r.Path.Substring(0, r.Path.Length - "/version".Length), "assetmap_*.json");
				return (200, map == null ? "0" : JsonNode.Parse(File.ReadAllText(map))?["version"]?.ToString() ?? "0");
			}
			if (r.Method == "GET" && AssetFile(Path.GetDirectoryName(r.Path), Path.GetFileName(r.Path)) is string file)
			{
				return (200, FilePrefix + file);
			}
			// messaging: the push contact (device, locale, token) is kept per player (the id in the path)
			Match contact = Regex.Match(r.Path, "^/messaging/v1/app/[^/]+/channel/pn/id/([^/]+)$");
			if (r.Method == "PUT" && contact.Success && r.Body is JsonObject body)
			{
				lock (m_contacts) m_contacts[contact.Groups[1].Value] = body;
				return Ok(new { status = "ok" });
			}
			// Wellezo EOS: an experiment of the file gives the player one of its variants (kept) and that variant's data as text;
			// any other experiment has no live platform
			if (r.Method == "POST" && Regex.IsMatch(r.Path, "^/eos/v[^/]+/apps/[^/]+/assignments$"))
			{
				var data = new JsonArray();
				foreach (JsonNode assignment in r.Body?["assignments"]?.AsArray() ?? new JsonArray())
				{
					string experiment = assignment?["experiment"]?.GetValue<string>();
					JsonNode variant = Variant(Field(r, "zid"), experiment, Live("experiments")?[experiment ?? ""]?["variants"]);
					JsonNode value = variant?["data"];
					data.Add(variant == null
						? new JsonObject
						{
							["experiment"] = experiment,
							["error"] = new JsonObject { ["code"] = "PLATFORM_NOT_FOUND", ["message"] = "no platform is live for this experiment" }
						}
						: new JsonObject
						{
							["experiment"] = experiment, ["variant"] = variant["variant"]?.DeepClone(),
							["variables"] = new JsonObject { ["data"] = value is JsonValue ? value.DeepClone() : value?.ToJsonString() }
						});
				}
				return Ok(new { data });
			}
			return (404, ToJson(new { errorCode = 404, errorMessage = "not found: " + r.Method + " " + r.Path }));
		}

		static string Field(Request r, string name) => r.Body?[name]?.GetValue<string>();

		// the file of the asset bundle folder that matches the pattern in the folder at path, if any
		static string AssetFile(string path, string pattern)
		{
			string root = Setting("ASSET_BUNDLES_DIR", null);
			if (root == null || path == null || pattern.Length == 0) return null;
			root = Path.GetFullPath(root);
			string folder = Path.GetFullPath(Path.Combine(root, path.Trim('/', '\\')));
			if (!folder.StartsWith(root) || !Directory.Exists(folder)) return null;
			return Directory.GetFiles(folder, pattern).OrderBy(f => f).FirstOrDefault();
		}

		// the player's data policy record, made on the first request, with who sent it and the value given
		JsonObject Policy(Request r, string key, string value)
		{
			lock (m_policies)
			{
				string user = Field(r, "userId") ?? "";
				if (!m_policies.TryGetValue(user, out JsonObject held)) m_policies[user] = held = new JsonObject();
				foreach (string field in new[] { "appId", "appVersion", "platform", "sdkVersion", "userId", "language" }) held[field] = Field(r, field);
				held[key] = value;
				return held;
			}
		}

		JsonNode Held(Request r) => Held(Field(r, "userId"));

		internal JsonNode Held(string userId)
		{
			lock (m_policies) return m_policies.TryGetValue(userId ?? "", out JsonObject held) ? held.DeepClone() : null;
		}

		// the section of the file GG_LIVE_CONFIG names: {"abTests": [{"testKey", "testSlug", "status", "variants": [{"variantKey",
		// "variantData"}]}], "experiments": {"<experiment>": {"variants": [{"variant", "data"}]}}}
		static JsonNode Live(string section)
		{
			string file = Setting("GG_LIVE_CONFIG", null);
			return file == null || !File.Exists(file) ? null : JsonNode.Parse(File.ReadAllText(file))?[section];
		}

		// the variant the player was given for a test or experiment; a new player gets the next in turn
		JsonNode Variant(string player, string key, JsonNode variants)
		{
			if (!(variants is JsonArray list) || list.Count == 0) return null;
			lock (m_variants)
			{
				string id = player + "/" + key;
				if (!m_variants.TryGetValue(id, out JsonNode chosen) || !list.Any(v => JsonNode.DeepEquals(v, chosen)))
				{
					m_variants[id] = chosen = list[m_variants.Keys.Count(k => k.EndsWith("/" + key)) % list.Count];
				}
				return chosen;
			}
		}

		// what an operator set against a player: GG_BANS_FILE holds {"<userId>": {"state", "reasonId", "expireTimestamp", "incidentTag"}}
		internal static JsonNode Ban(string userId)
		{
			string file = Setting("GG_BANS_FILE", null);
			if (userId == null || file == null || !File.Exists(file)) return null;
			return JsonNode.Parse(File.ReadAllText(file))?[userId];
		}
	}
}
