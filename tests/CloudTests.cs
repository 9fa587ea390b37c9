using System;
using System.IO;
using System.Text.RegularExpressions;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The game backend on the first commit's setting (GameSparks), with its server stand-in.</summary>
	public class CloudTests : EngineTest
	{
		[Fact]
		public void AFirstStartSignsANewPlayerInAndARestartIsStillSignedInAndGetsItsSegments()
		{
			Environment.SetEnvironmentVariable("GAMESPARKS_CONFIG", SampleConfig());
			try
			{
				using var servers = Servers.BackendServers.Start();
				string first = RunPlayer("frames 1500", "quit");
				Assert.Matches(@"Saving GameSparks Player ID to the local database\. Player ID is: \w+", first);

				// the device's session is kept: the boot's early request for the player's segments is answered
				string restart = RunPlayer("frames 1500", "quit");
				Assert.Contains("Already authenticated with GameSparks", restart);
				Assert.Contains("Segments: all_players", restart);
				Assert.DoesNotContain("NOTAUTHORIZED", restart);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAMESPARKS_CONFIG", null);
			}
		}
	
		[Fact]
		public void ASecondDeviceOfTheSameFacebookUserChoosesTheCloudAndGetsTheFirstOnesCoins()
		{
			using var servers = Servers.BackendServers.Start();
			Environment.SetEnvironmentVariable("FACEBOOK_USER", "alice");
			string secondDevice = Path.Combine(Path.GetTempPath(), "md-tests-" + Guid.NewGuid().ToString("N"));
			try
			{
				// the first device connects in the cloud settings, gets coins and saves in the camp; its next start uploads what is pending
				string first = RunPlayer("frames 1500", "tap CloudButton", "frames 30", "tap ConnectFacebookButton", "frames 200",
					"SetCoins 777", "tap CampButton", "tap PlayButton", "frames 300", "quit");
				Assert.Contains("[CloudSave] No mismatch", first);
				Assert.Contains("[CloudSave] Save is uploaded.", RunPlayer("frames 1500", "quit"));

				// a second device (data folder) of the same user connects, finds the cloud save and retrieves it
				Frames.PersistentDataPath = secondDevice;
				var host = new Player.Host();
				host.Start();
				Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap && GameSparks.Core.GS.Authenticated, 3000));
				Frames.Run(30);
				foreach (string tap in new[] { "CloudButton", "ConnectFacebookButton", "Button", "Button", "RetrieveButton", "GreenButton", "GreenButton" })
				{
					Assert.Equal("tapped " + tap, host.Execute("tap " + tap));
					Frames.Run(tap == "ConnectFacebookButton" ? 200 : 30);
				}
				Frames.Run(300);
				Assert.True(Game.Instance.CloudSaveManager.isActive);
				host.Execute("quit");
				Currencies.CurrencyAmounts[CurrencyID.Emblems] = 0;
				new Player.Host().Start(); // the second device's next start: the first one's camp and coins
				Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel, 3000));
				Assert.Equal(777, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
			}
			finally
			{
				Environment.SetEnvironmentVariable("FACEBOOK_USER", null);
				Facebook.Unity.FB.LogOut();
				Frames.Reset();
				try { Directory.Delete(secondDevice, true); } catch (IOException) { }
			}
		}

		[Fact]
		public void APlayerWhoReconnectsAndChoosesTheCloudGetsItsOwnCloudSaveBack()
		{
			using var servers = Servers.BackendServers.Start();
			Environment.SetEnvironmentVariable("FACEBOOK_USER", "carol");
			try
			{
				string output = RunPlayer("frames 1500", "tap CloudButton", "frames 30", "tap ConnectFacebookButton", "frames 200", "tap Button",
					"SetCoins 555", "tap CampButton", "tap PlayButton", "frames 300", "tap ExitToWorldButton", "frames 100", // 555 coins in the cloud
					"tap CloudButton", "frames 30", "tap DisconnectFacebookButton", "frames 200", "tap Button", "SetCoins 111",
					"tap CloudButton", "frames 30", "tap ConnectFacebookButton", "frames 200", // its own account holds the cloud save
					"tap Button", "frames 30", "tap RetrieveButton", "frames 30", "tap GreenButton", "frames 30", "tap GreenButton", "frames 300", "quit");
				Assert.Contains("[CloudSave] Mismatch!", output);
				Assert.Contains("\"type\":\"retrieve_success\"", output);
				Boot();
				Assert.Equal(555, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
			}
			finally
			{
				Environment.SetEnvironmentVariable("FACEBOOK_USER", null);
				Facebook.Unity.FB.LogOut();
			}
		}
	
		// the operator's codes and gifts: the sample file the README shows
		internal static string SampleConfig()
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "stubs", "Servers", "gamesparks.sample.json"))) dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "stubs", "Servers", "gamesparks.sample.json");
		}

		static string Redeem(Player.Host host, string code)
		{
			WorldMap_UIEventHandler.Instance.ShowCRMCodeRedeemPopup(); // the settings screen's redeem button
			Frames.Run(30);
			Assert.Equal("typed into CodeInput", host.Execute("type CodeInput " + code));
			Assert.Equal("tapped OKButton", host.Execute("tap OKButton"));
			UILabel status = WorldMap_UIEventHandler.Instance.CRMCodeRedeemPopup.StatusLabel;
			Assert.True(Frames.RunUntil(() => status.gameObject.activeSelf, 300));
			Assert.Equal("tapped CloseButton", host.Execute("tap CloseButton"));
			Frames.Run(30);
			return status.text;
		}

		[Fact]
		public void ACodeFromTheCodesFileGrantsItsRewardOnceAndAnUnknownCodeIsRefused()
		{
			Environment.SetEnvironmentVariable("GAMESPARKS_CONFIG", SampleConfig());
			try
			{
				using var servers = Servers.BackendServers.Start();
				var host = new Player.Host();
				host.Start();
				Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap && GameSparks.Core.GS.Authenticated, 3000));
				Frames.Run(60);
				int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);

				Assert.Equal("Success!", Redeem(host, "GEMS0050"));
				Assert.Equal(gems + 50, Currencies.GetCurrencyAmount(CurrencyID.Premium));
				Assert.Equal("Purchase Failed", Redeem(host, "GEMS0050"));
				Assert.Equal("Purchase Failed", Redeem(host, "NOSUCH99"));
				Assert.Equal(gems + 50, Currencies.GetCurrencyAmount(CurrencyID.Premium));
				Assert.Empty(Frames.Exceptions);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAMESPARKS_CONFIG", null);
			}
		}
	
		[Fact]
		public void TheCrmsGiftIsCollectedOnEnteringTheCampAndOnlyOnce()
		{
			Environment.SetEnvironmentVariable("GAMESPARKS_CONFIG", SampleConfig());
			try
			{
				using var servers = Servers.BackendServers.Start();
				string first = RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "screen", "quit");
				Match collected = Regex.Match(first, @"""redeemed_gift_id"":""welcome-gems"",""amount"":""10"".*?""gem_amount"":""(\d+)""");
				Assert.True(collected.Success, "the gift was not collected");
				Assert.Contains("Header: \"10 Gems!\"", first); // the gift's popup

				new Player.Host().Start(); // back into the camp: the gift is not given again
				Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel, 3000));
				Frames.Run(300);
				Assert.Equal(int.Parse(collected.Groups[1].Value), Currencies.GetCurrencyAmount(CurrencyID.Premium));
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAMESPARKS_CONFIG", null);
			}
		}
	
		[Fact]
		public void WhenTheDatabaseCannotOpenTheGameBootsAndKeepsItsBinarySaves()
		{
			Directory.CreateDirectory(Path.Combine(DataPath, "md_db.db")); // a database file that can't be opened (nor is a file)
			using var servers = Servers.BackendServers.Start();
			string first = RunPlayer("frames 1500", "SetCoins 555", "tap CampButton", "tap PlayButton", "frames 300", "quit");
			Assert.Contains("new_save_system_enabled = False", first);
			Assert.Contains("tapped PlayButton", first);
			Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "_playerData.txt")));

			Currencies.CurrencyAmounts[CurrencyID.Emblems] = 0;
			new Player.Host().Start();
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel, 3000), "the second start did not go back into the camp");
			Assert.Equal(555, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
			Assert.False(BrataRen.MergeDragons.GGSyncManager.IsEnabled);
		}
	}
}
