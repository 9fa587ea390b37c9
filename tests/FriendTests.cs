using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
	/// <summary>Two players (two data folders) and the friends server: friendship, gifts, reports and bans, through the player's lines.</summary>
	public class FriendTests : EngineTest
	{
		readonly string m_pathB = Path.Combine(Path.GetTempPath(), "md-tests-" + Guid.NewGuid().ToString("N"));

		/// <summary>A session of the player program on a data folder, started in the camp with the dragon power the friend hub
		/// asks for; the lines are typed a moment apart, as a user does, so that the servers' answers arrive in between.</summary>
		string Session(string dataPath, params string[] lines)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
			};
			start.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
			using var process = Process.Start(start);
			var output = process.StandardOutput.ReadToEndAsync();
			var errors = process.StandardError.ReadToEndAsync();
			bool inCamp = File.Exists(Path.Combine(dataPath, "PlayerPrefs.json"));
			foreach (string line in inCamp ? new[] { "SetDragonPower 10", "frames 1500" } : new[] { "SetDragonPower 10", "frames 1500", "tap CampButton", "tap PlayButton" })
				process.StandardInput.WriteLine(line);
			Thread.Sleep(3000);
			foreach (string line in lines)
			{
				process.StandardInput.WriteLine(line);
				Thread.Sleep(line.StartsWith("tap") || line.StartsWith("type") ? 1500 : 200);
			}
			process.StandardInput.WriteLine("quit");
			Assert.True(process.WaitForExit(60000));
			errors.Wait();
			return output.Result;
		}

		/// <summary>A first start: the camp's profile is named in the friend hub; answers the player's tag.</summary>
		string NewPlayer(string dataPath, params string[] more)
		{
			Directory.CreateDirectory(dataPath);
			string[] lines = { "tap FriendHubButton", "type CampNameInput " + (dataPath == DataPath ? "Alpha" : "Beta"), "tap SaveButton", "tap Button",
				"tap FriendHubButton", "tap FindFriendsTabButton", "screen" };
			string session = Session(dataPath, [.. lines, .. more]);
			return Regex.Match(session, "MyTag: \"(\\w+)\"").Groups[1].Value;
		}

		[Fact]
		public void FriendsFindEachOtherByTagAndSendGifts()
		{
			using var servers = Servers.BackendServers.Start();
			string tagA = NewPlayer(DataPath);
			Assert.Matches("^[0-9A-F]{8}$", tagA);
			string search = Session(m_pathB, "tap FriendHubButton", "type CampNameInput Beta", "tap SaveButton", "tap Button", "tap FriendHubButton",
				"tap FindFriendsTabButton", "type TagInput NOSUCHTAG", "tap SearchButton", "screen", "type TagInput " + tagA, "tap SearchButton", "tap AddButton", "screen");
			Assert.Contains("NotFound: \"No camp has that tag.\"", search);
			Assert.Contains("Added: \"Request sent\"", search);

			string accept = Session(DataPath, "tap FriendHubButton", "tap InboxTabButton", "tap AcceptFriendButton", "tap FriendsTabButton", "tap GiftButton", "screen");
			Assert.Contains("Name: \"Beta\"", accept);
			Assert.Contains("Sent: \"Sent!\"", accept);

			string collect = Session(m_pathB, "tap FriendHubButton", "screen", "tap InboxTabButton", "tap CollectButton", "frames 100", "screen");
			Assert.Contains("Name: \"Alpha\"", collect);
			Assert.Contains("Loot_Orb_1_Root", collect); // the friend's gift drops into the camp
		}

		[Fact]
		public void AReportReachesTheServerAndABanIsShownOnTheNextStart()
		{
			string bans = Path.Combine(DataPath, "bans.json");
			Environment.SetEnvironmentVariable("GG_BANS_FILE", bans);
			using var servers = Servers.BackendServers.Start();
			string tagA = NewPlayer(DataPath);
			NewPlayer(m_pathB, "type TagInput " + tagA, "tap SearchButton", "tap AddButton");
			// a friend is reported from the friend list (the player's own profile, Kala's camp, then the friend)
			Session(DataPath, "tap FriendHubButton", "tap InboxTabButton", "tap AcceptFriendButton", "tap FriendsTabButton", "tap ReportButton 3",
				"tap ReportUserButton", "type DetailInput rude messages", "tap SendReportButton");
			var report = Assert.Single(servers.Reports);
			Assert.Equal("rude messages", report["reportingReason"].GetValue<string>());

			// the operator bans the reported player for harassment; on its next start the player is told why
			File.WriteAllText(bans, "{ \"" + report["reportedUserId"].GetValue<string>() + "\": { \"state\": \"BANNED\", \"reasonId\": \"Dialogs/Report_Option5\", \"incidentTag\": \"incident-1\" } }");
			Assert.Contains("Reason: \"Harassment\"", Session(m_pathB, "screen"));
		}

		public override void Dispose()
		{
			Environment.SetEnvironmentVariable("GG_BANS_FILE", null);
			base.Dispose();
			try { Directory.Delete(m_pathB, true); } catch (IOException) { }
		}
	}
}
