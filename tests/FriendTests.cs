using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Two players (two data folders) and the friends server: friendship, gifts, reports and bans, through the player's lines.</summary>
	public class FriendTests : EngineTest
	{
		readonly string m_pathB = Path.Combine(Path.GetTempPath(), "md-tests-" + Guid.NewGuid().ToString("N"));

		/// <summary>A session of the player program on a data folder, started in the camp with the dragon power the friend hub
		/// asks for. The lines are typed as a user does, looking at the screen: "?text" waits until the screen shows the text
		/// (the servers answer in real time meanwhile). Answers all that the program printed.</summary>
		string Session(string dataPath, params string[] lines)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
			};
			start.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
			using var process = Process.Start(start);
			var output = new System.Text.StringBuilder();
			process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			var errors = process.StandardError.ReadToEndAsync();
			bool inCamp = File.Exists(Path.Combine(dataPath, "PlayerPrefs.json"));
			string[] boot = inCamp ? new[] { "SetDragonPower 10", "frames 1500" } : new[] { "SetDragonPower 10", "frames 1500", "tap CampButton", "tap PlayButton" };
			foreach (string line in (string[])[.. boot, "?FriendHubButton", .. lines])
			{
				if (!line.StartsWith("?"))
				{
					process.StandardInput.WriteLine(line);
					Thread.Sleep(300);
					continue;
				}
				int from;
				lock (output) from = output.Length;
				for (int i = 0; i < 40 && !Shown(output, from, line.Substring(1)); i++)
				{
					process.StandardInput.WriteLine("screen");
					Thread.Sleep(500);
				}
				Assert.True(Shown(output, from, line.Substring(1)), "the screen never showed " + line.Substring(1));
			}
			process.StandardInput.WriteLine("quit");
			Assert.True(process.WaitForExit(60000));
			errors.Wait();
			PlayerErrors = errors.Result;
			lock (output) return output.ToString(); // the output handler may still be appending its last lines
		}

		static bool Shown(System.Text.StringBuilder output, int from, string text)
		{
			lock (output) return output.ToString(from, output.Length - from).Contains(text);
		}

		/// <summary>A first start: the camp's profile is named in the friend hub; answers the player's tag.</summary>
		string NewPlayer(string dataPath, params string[] more)
		{
			Directory.CreateDirectory(dataPath);
			string name = dataPath == DataPath ? "Alpha" : "Beta";
			string[] lines = { "tap FriendHubButton", "?CampNameInput", "type CampNameInput " + name, "tap SaveButton", "?Your camp is now called " + name,
				"tap Button", "tap FriendHubButton", "?FindFriendsTabButton", "tap FindFriendsTabButton", "?MyTag: " };
			string session = Session(dataPath, [.. lines, .. more]);
			return Regex.Match(session, "MyTag: \"(\\w+)\"").Groups[1].Value;
		}

		[Fact]
		public void FriendsFindEachOtherByTagAndSendGifts()
		{
			Environment.SetEnvironmentVariable("GAMESPARKS_CONFIG", CloudTests.SampleConfig()); // its app settings upload camps to Nakama
			using var servers = Servers.BackendServers.Start();
			string tagA = NewPlayer(DataPath, "?Refresh: \"New suggestions in ");
			Assert.Matches("^[0-9A-F]{8}$", tagA);
			NewPlayer(m_pathB, "type TagInput NOSUCHTAG", "tap SearchButton", "?NotFound: \"No camp has that tag.\"",
				"type TagInput " + tagA, "tap SearchButton", "?Name: \"Alpha\"", "tap AddButton", "?Added: \"Request sent\"");

			Session(DataPath, "tap FriendHubButton", "?InboxTabButton", "tap InboxTabButton", "?AcceptFriendButton", "tap AcceptFriendButton",
				"tap FriendsTabButton", "?Name: \"Beta\"", "tap GiftButton", "?Sent: \"Sent!\"");

			// the friend's gift drops into the camp
			Session(m_pathB, "tap FriendHubButton", "?Name: \"Alpha\"", "tap InboxTabButton", "?CollectButton", "tap CollectButton", "?Loot_Orb_1_Root");

			// a visit to the friend's camp loads the camp's map with its premium land additions
			Session(m_pathB, "tap FriendHubButton", "?Name: \"Alpha\"", "tap VisitButton 2", "?HomeButton");
			Assert.DoesNotContain("Could not find resource", PlayerErrors);
		}

		[Fact]
		public void AReportReachesTheServerAndABanIsShownOnTheNextStart()
		{
			string bans = Path.Combine(DataPath, "bans.json");
			Environment.SetEnvironmentVariable("GG_BANS_FILE", bans);
			using var servers = Servers.BackendServers.Start();
			string tagA = NewPlayer(DataPath);
			NewPlayer(m_pathB, "type TagInput " + tagA, "tap SearchButton", "?Name: \"Alpha\"", "tap AddButton", "?Request sent");
			// a friend is reported from the friend list (the player's own profile, Kala's camp, then the friend)
			Session(DataPath, "tap FriendHubButton", "?InboxTabButton", "tap InboxTabButton", "?AcceptFriendButton", "tap AcceptFriendButton",
				"tap FriendsTabButton", "?Name: \"Beta\"", "tap ReportButton 3", "?ReportUserButton", "tap ReportUserButton", "?Harassment",
				"type DetailInput rude messages", "tap SendReportButton", "?Desc1: \"Your report has been sent.\"");
			var report = Assert.Single(servers.Reports);
			Assert.Equal("rude messages", report["reportingReason"].GetValue<string>());

			// the operator bans the reported player for harassment; on its next start the player is told why
			File.WriteAllText(bans, "{ \"" + report["reportedUserId"].GetValue<string>() + "\": { \"state\": \"BANNED\", \"reasonId\": \"Dialogs/Report_Option5\", \"incidentTag\": \"incident-1\" } }");
			Session(m_pathB, "?Reason: \"Harassment\"");
		}

		[Fact]
		public void AnInviteSentCountsOnceADayAndTheServerKeepsTheCount()
		{
			using var servers = Servers.BackendServers.Start();
			Player.Host host = Boot();
			Environment.SetEnvironmentVariable("FACEBOOK_USER", "alice"); // Facebook connected in the cloud settings, for the hub's Facebook invite
			foreach (string tap in new[] { "CloudButton", "ConnectFacebookButton", "Button", "Button" }) { host.Execute("tap " + tap); Frames.Run(tap == "ConnectFacebookButton" ? 200 : 30); }
			host.Execute("SetDragonPower 10");
			Enter(host, "CampButton");
			Assert.True(Frames.RunUntil(() => GameObject.Find("FriendHubButton") != null, 600));
			host.Execute("tap FriendHubButton");
			Assert.True(Frames.RunUntil(() => GameObject.Find("CampNameInput") != null, 600));
			host.Execute("type CampNameInput Alpha");
			host.Execute("tap SaveButton");
			Assert.True(Frames.RunUntil(() => host.Execute("tap Button") == "tapped Button", 600));
			host.Execute("tap FriendHubButton");
			var friends = BrataRen.MergeDragons.LorraVex.GetFriendService();
			Assert.True(Frames.RunUntil(() => GameObject.Find("SendInviteButton") != null, 600));
			host.Execute("tap SendInviteButton"); // shared; counted a moment later
			Assert.True(Frames.RunUntil(() => friends.GetMyUserModel().InvitesSent == 1 && friends.IsSocialInviteInCooldown(), 600));
			Assert.True(Frames.RunUntil(() => host.Execute("screen").Contains("Progress: \"Come back in "), 120)); // the social dragon panel's cooldown
			host.Execute("tap SendInviteButton"); // the same day: not counted
			Frames.Run(300);
			Assert.Equal(1, friends.GetMyUserModel().InvitesSent);
			Assert.False(friends.CanClaimSocialDragon());
			host.Execute("tap SocialDragon");
			Frames.Run(10);
			Assert.Contains("Header: \"Friendship Dragon\"", host.Execute("screen")); // the social dragon's reward and how to earn it
			host.Execute("tap Button");
			host.Execute("tap FacebookInfoButton");
			Frames.Run(10);
			Assert.Contains("Header: \"Facebook Friends\"", host.Execute("screen"));
			host.Execute("tap Button");
			var log = new System.Collections.Generic.List<string>();
			Action<string, string> logged = (level, text) => log.Add(text);
			UnityEngine.Debug.Logged += logged;
			host.Execute("tap FacebookButton"); // the invite goes out through Facebook as alice's, and its analytics event follows
			UnityEngine.Debug.Logged -= logged;
			Assert.Contains(log, l => l.StartsWith("[Facebook] app request ") && l.Contains(" from alice "));
			Assert.Contains(log, l => l.Contains("event friends_invite {\"type\":\"facebook\""));
			host.Execute("quit");

			new Player.Host().Start(); // back in the camp: the count is the server's
			friends = BrataRen.MergeDragons.LorraVex.GetFriendService();
			Assert.True(Frames.RunUntil(() => friends.GetMyUserModel() != null, 3000));
			Assert.Equal(1, friends.GetMyUserModel().InvitesSent);
			Assert.True(friends.IsSocialInviteInCooldown());
			Frames.Quit();

			Environment.SetEnvironmentVariable("FACEBOOK_USER", null); // a restart: the device keeps alice signed in to Facebook
			string restarted = RunPlayer("SetDragonPower 10", "frames 1500", "tap FriendHubButton", "frames 100", "tap FacebookButton", "frames 30", "quit");
			Assert.Matches("\\[Facebook\\] app request \\w+ from alice ", restarted);
			Assert.Contains("event friends_invite {\"type\":\"facebook\"", restarted);
		}

		[Fact]
		public void AChildTheOperatorListsGetsChildModeOnTheNextStart()
		{
			string children = Path.Combine(DataPath, "children.json");
			Environment.SetEnvironmentVariable("NAKAMA_CHILDREN_FILE", children);
			using var servers = Servers.BackendServers.Start();
			Player.Host host = Boot();
			File.WriteAllText(children, "[\"" + BrataRen.MergeDragons.LorraVex.GetUserService().GetUserID() + "\"]");
			host.Execute("quit");
			new Player.Host().Start(); // its sign-in to Nakama asks whether the player is a child
			Assert.True(Frames.RunUntil(() => PlayerPrefs.GetInt("child_mode_on", 0) == 1, 3000));
			Frames.Quit();
			string child = RunPlayer("SetDragonPower 10", "frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "screen", "quit");
			Assert.Contains("Scene_Level", child);
			Assert.DoesNotContain("FriendHubButton", child); // no friends for a child
		}

		public override void Dispose()
		{
			Environment.SetEnvironmentVariable("NAKAMA_CHILDREN_FILE", null);
			Environment.SetEnvironmentVariable("GG_BANS_FILE", null);
			Environment.SetEnvironmentVariable("GAMESPARKS_CONFIG", null);
			Environment.SetEnvironmentVariable("FACEBOOK_USER", null);
			Facebook.Unity.FB.LogOut();
			base.Dispose();
			try { Directory.Delete(m_pathB, true); } catch (IOException) { }
		}
	}
}
