using System;
using System.IO;
using System.Text.RegularExpressions;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The game backend on the first commit's setting (GameSparks), with its server stand-in.</summary>
	public class CloudTests : EngineTest
	{
		[Fact]
		public void AFirstStartSignsANewPlayerInAndARestartTheSamePlayer()
		{
			using var servers = Servers.BackendServers.Start();
			string first = RunPlayer("frames 1500", "quit");
			Match signedIn = Regex.Match(first, @"Saving GameSparks Player ID to the local database\. Player ID is: (\w+)");
			Assert.True(signedIn.Success, "the first start signed no new player in");

			new Player.Host().Start();
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap && GameSparks.Core.GS.Authenticated, 3000));
			Assert.Equal(signedIn.Groups[1].Value, LorraVex.GetGameBackendService().GetModule<AuthenticationGBSModule>().PlayerId);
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
				Facebook.Unity.AccessToken.CurrentAccessToken = null;
				Frames.Reset();
				try { Directory.Delete(secondDevice, true); } catch (IOException) { }
			}
		}
	}
}
