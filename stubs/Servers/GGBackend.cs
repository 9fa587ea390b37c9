// Stand-in for the GG backend hosts the game names (*.example, through GGEnvironment.ResolveUrl) and the Wellezo EOS backend:
// an empty server that runs no A/B test, no live event and no offer, keeps every player in good standing and verifies no receipt.
using System;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static Servers.BackendServers;

namespace Servers
{
	sealed class GGBackend
	{
		public (int, string) Answer(Request r)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			switch (r.Method + " " + r.Path)
			{
				// A/B tests (abtest.studio-services): no test runs, so none is assigned and any test asked about is over
				case "POST /register":
					return Ok(new { status = "ok", testData = (object)null });
				case "POST /get-test-status":
					return Ok(new { testStatus = "ABORTED" });
				case "POST /notify-status":
					return Ok(new { status = "ok", testKey = Field(r, "testKey"), testInstanceStatus = Field(r, "testInstanceStatus") });

				// data policy (gdpr.studio-services): acknowledged; the player's data is what the request carries
				case "POST /tos/accept":
				case "POST /consent/accept":
				case "POST /consent/deny":
				case "POST /personal-data/delete":
					return Ok(new { responseTimestamp = now });
				case "POST /personal-data/show":
				case "POST /personal-data/verify-email":
				case "POST /user/data":
					JsonObject userdata = r.Body.AsObject();
					userdata.Remove("header");
					userdata.Remove("requestTimestamp");
					return Ok(new { responseTimestamp = now, userdata });

				// player reports (reports-api): nothing held against the player
				case "POST /user/get-state":
					return Ok(new { responseTimestamp = now, state = "CLEAR", isInformed = false });
				case "POST /user/informed":
					return Ok(new { responseTimestamp = now, incidentTag = Field(r, "incidentTag"), previousState = "CLEAR", newState = "CLEAR" });
				case "POST /user/report":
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

			// asset bundles: no remote asset map beyond the game's own (version 0)
			if (r.Method == "GET" && Regex.IsMatch(r.Path, "^/[^/]+/version$"))
			{
				return (200, "0");
			}
			// messaging: the push contact is saved
			if (r.Method == "PUT" && r.Path.StartsWith("/messaging/v1/app/"))
			{
				return Ok(new { status = "ok" });
			}
			// Wellezo EOS: no experiment has a live platform (no event, no offer)
			if (r.Method == "POST" && Regex.IsMatch(r.Path, "^/eos/v[^/]+/apps/[^/]+/assignments$"))
			{
				var data = new JsonArray();
				foreach (JsonNode assignment in r.Body?["assignments"]?.AsArray() ?? new JsonArray())
				{
					data.Add(new JsonObject
					{
						["experiment"] = assignment?["experiment"]?.DeepClone(),
						["error"] = new JsonObject { ["code"] = "PLATFORM_NOT_FOUND", ["message"] = "no platform is live for this experiment" }
					});
				}
				return Ok(new { data });
			}
			return (404, ToJson(new { errorCode = 404, errorMessage = "not found: " + r.Method + " " + r.Path }));
		}

		static string Field(Request r, string name) => r.Body?[name]?.GetValue<string>();
	}
}
