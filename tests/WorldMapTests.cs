using System.Linq;
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The world map's HUD as a finger uses it: rate, rewarded video, star count, the gem menu, settings and language.</summary>
	public class WorldMapTests : EngineTest
	{
		/// <summary>A new engine on this test's persistentDataPath, booted to the world map.</summary>
		static new Player.Host Boot()
		{
			var host = EngineTest.Boot();
			Frames.Run(30);
			return host;
		}

		[Fact]
		public void RateAsksLaterThenTheHudButtonRatesWithNoStore()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Assert.Equal("ok", host.Execute("ShowRatingDialog"));
			Assert.Contains("Header: \"Enjoying Merge Dragons?\"", host.Execute("screen"));
			Assert.Equal("tapped RemindMeButton", host.Execute("tap RemindMeButton"));
			host.Execute("quit");

			host = Boot(); // the answer is kept: the HUD offers the rate button
			Assert.Equal("tapped RateButton", host.Execute("tap RateButton"));
			Assert.Equal("tapped YesButton", host.Execute("tap YesButton"));
			Frames.Run(30);
			Assert.True(UniRate.Instance.ratedThisVersion);
			Assert.Contains("Header: \"Thank You!\"", host.Execute("screen"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void StarCountShowsTheStarsEarned()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Assert.Equal("tapped StarCount", host.Execute("tap StarCount"));
			Frames.Run(10);
			Assert.Contains("Body: \"[63020B]You have earned 0 of ", host.Execute("screen"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void RewardedVideoIsOfferedUnderFullChalicesAndNoVideoIsReadyAndOutOfChalicesTheCampIs()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			host.Execute("SetEnergy 5");
			host.Execute("tap CampButton");
			host.Execute("tap PlayButton");
			Frames.Run(300);
			host.Execute("tap ExitToWorldButton");
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap && WorldMap_UIEventHandler.Exists, 1500));
			Frames.Run(30);

			Assert.Equal("tapped RewardedVideoButton", host.Execute("tap RewardedVideoButton"));
			Frames.Run(10);
			Assert.Contains("ModalEarnChaliceWithVideo(Clone)", host.Execute("screen"));
			Assert.Equal("tapped WatchButton", host.Execute("tap WatchButton"));
			Frames.Run(30);
			Assert.Equal(5, Currencies.GetCurrencyAmount(CurrencyID.Energy)); // no video watched, no chalice earned
			Assert.Equal(0, Game.Instance.player.rvChaliceWatchCount);

			host.Execute("SetEnergy 0"); // no chalices and no refill: the camp is offered
			host.Execute("tap Level_1");
			host.Execute("tap PlayButton");
			host.Execute("tap CloseBox");
			Assert.Matches("(?s)Header: \"Out of Chalices\".*ICON: Tutorial_GoToCamp", host.Execute("screen")); // its icon, the row's view
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void TheLevelPanelOffersAVideoWithTooFewChalicesAndNoVideoIsReady()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			host.Execute("SetEnergy 0");
			host.Execute("tap Level_1");
			Frames.Run(30);
			Assert.True(WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.rewardedVideoButton.activeInHierarchy); // the panel's own button
			Assert.Equal("tapped RewardedVideoButton", host.Execute("tap RewardedVideoButton"));
			Frames.Run(10);
			Assert.Contains("ModalEarnChaliceWithVideo(Clone)", host.Execute("screen"));
			host.Execute("tap WatchButton");
			Frames.Run(30);
			Assert.Equal(0, Currencies.GetCurrencyAmount(CurrencyID.Energy)); // no video ready, no chalice
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void NotEnoughGemsForChalicesLeadsToTheGemMenu()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			host.Execute("SetEnergy 0");
			host.Execute("SetPremium 0");
			host.Execute("tap Level_1");
			Frames.Run(30);
			host.Execute("tap PlayButton");
			Frames.Run(10);
			Assert.Contains("Header: \"Not Enough Chalices\"", host.Execute("screen"));
			host.Execute("tap ConfirmButton");
			Frames.Run(10);
			Assert.Contains("Label: \"Get Gems\"", host.Execute("screen"));
			host.Execute("tap Button"); // the dialog's button
			Frames.Run(30);
			Assert.True(WorldMap_UIEventHandler.Instance.PremiumMenu_Menu.activeSelf);
			Assert.Contains("NGUI_PremiumMenu_Scroll_Item(Clone)", host.Execute("screen"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void SettingsSwitchesAreKeptAfterARestart()
		{
			System.Environment.SetEnvironmentVariable("PUSH_NOTIFICATIONS", "granted"); // the device grants notifications
			try
			{
				using var servers = Servers.BackendServers.Start();
				var host = Boot();
				Assert.Equal("tapped SettingsButton", host.Execute("tap SettingsButton"));
				Frames.Run(10);
				host.Execute("tap Sound");
				host.Execute("tap Music");
				host.Execute("tap Notifications");
				host.Execute("tap CampAutonomy");
				host.Execute("tap PreferMerge5");
				Assert.Matches("CampAutonomy\n +Label: \"Camp Autonomy\"\n +Off\n", host.Execute("screen"));
				Assert.Equal("tapped BatteryButton", host.Execute("tap BatteryButton")); // the battery screen: low power by default
				Assert.Matches("Battery: \"\\|{12}\"\n +FPS: \"\\|{6}\"\n", host.Execute("screen"));
				host.Execute("tap PerformanceToggle");
				host.Execute("tap OkayButton");
				Assert.Equal(60, Application.targetFrameRate);
				host.Execute("tap DoneButton");
				Frames.Run(60);
				host.Execute("quit");

				Modal_Battery.IsHighPerformance = false; // as a new process starts
				host = Boot();
				Assert.Equal(60, Application.targetFrameRate);
				Assert.False(Singleton<AudioManager>.Instance.IsSoundOn);
				Assert.False(Singleton<MusicManager>.Instance.IsMusicOn);
				host.Execute("tap SettingsButton");
				Frames.Run(10);
				string screen = host.Execute("screen");
				Assert.Matches("Sound\n +Label: \"Sound\"\n +Off\n +Music\n +Label: \"Music\"\n +Off\n +Notifications\n +Label: \"Notifications\"\n +On\n", screen);
				Assert.Matches("CampAutonomy\n +Label: \"Camp Autonomy\"\n +Off\n(.*\n)+ +PreferMerge5\n +Label: \"Prefer Merge 5\"\n +On\n", screen);
				Assert.Empty(Frames.Exceptions);
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("PUSH_NOTIFICATIONS", null);
				Game.CampAutonomyOn = true;
				Game.PreferDragonMerge5 = false;
			}
		}

		[Fact]
		public void ChildModeIsTurnedOnWithTheCodeItsScreenShows()
		{
			try
			{
				using var servers = Servers.BackendServers.Start();
				var host = Boot();
				host.Execute("tap SettingsButton");
				Frames.Run(10);
				Assert.Equal("tapped NoPurchaseMode", host.Execute("tap NoPurchaseMode"));
				Assert.Contains("CurrentSetting: \"Current setting: - Off -\"", host.Execute("screen"));
				host.Execute("tap ToggleButton");
				string code = System.Text.RegularExpressions.Regex.Match(host.Execute("screen"), "Code: \"((?:\\w+ ){3}\\w+)\"").Groups[1].Value;
				host.Execute("type CodeInput " + string.Concat(code.Split(' ').Select(word => Enumerable.Range(0, 10).Single(d => ScriptLocalization.Get("Script/Number_" + d) == word))));
				host.Execute("tap EnterCodeButton");
				Frames.Run(10);
				Assert.Contains("Header: \"No Purchase Mode On\"", host.Execute("screen"));
				Assert.False(Game.CanMakePurchase());
				Assert.Empty(Frames.Exceptions);
			}
			finally
			{
				Game.NoPurchaseModeOn = false;
			}
		}

		[Fact]
		public void ChoosingGermanChangesTheTextsAndIsKept()
		{
			try
			{
				using var servers = Servers.BackendServers.Start();
				var host = Boot();
				host.Execute("tap SettingsButton");
				Frames.Run(10);
				host.Execute("tap LanguageButton");
				Frames.Run(10);
				Assert.Contains("Label: \"Deutsch\"", host.Execute("screen"));
				Assert.Equal("tapped LanguageSelectorItem(Clone)", host.Execute("tap LanguageSelectorItem(Clone) 2")); // Deutsch
				host.Execute("tap SaveButton");
				Frames.Run(60);
				Assert.Contains("Header: \"Einstellungen\"", host.Execute("screen")); // the settings screen comes back in German
				host.Execute("quit");

				LocalizationManager.CurrentLanguageCode = "en";
				host = Boot();
				host.Execute("tap SettingsButton");
				Frames.Run(10);
				string screen = host.Execute("screen");
				Assert.Contains("Label: \"Sprache\"", screen);
				Assert.Contains("Language: \"Deutsch\"", screen);
				Assert.Empty(Frames.Exceptions);
			}
			finally
			{
				LocalizationManager.CurrentLanguageCode = "en";
			}
		}

		[Fact]
		public void PauseSchedulesTheNotificationsOnlyWithTheSwitchOnAndResumeCancelsThem()
		{
			System.Environment.SetEnvironmentVariable("PUSH_NOTIFICATIONS", "granted"); // the device grants notifications
			try
			{
				string session = RunPlayer("frames 1500", "pause", "resume",
					"tap SettingsButton", "frames 10", "tap Notifications", "tap DoneButton", "frames 30", "pause", "resume", "quit");
				int first = session.IndexOf("paused"), switchedOn = session.IndexOf("tapped Notifications");
				Assert.True(first > 0 && switchedOn > first);
				Assert.DoesNotContain("[Notifications] #", session.Substring(0, switchedOn)); // off by default: nothing scheduled
				string second = session.Substring(switchedOn);
				Assert.Contains("[Notifications] #1001 in 23:59:59", second);
				Assert.Contains("MergeDragons! - Your dragons miss you!", second);
				Assert.True(second.IndexOf("[Notifications] cancel all") > second.IndexOf("[Notifications] #1002"));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("PUSH_NOTIFICATIONS", null);
			}
		}

		[Fact]
		public void TowersStandTillLevel1IsWonThenTheCampTowerFallsToThreeTaps()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Assert.Contains("ZomblinTowers\n      CampTower\n      RewardsTower\n      StarTower\n      KalaTower1", host.Execute("screen"));
			Assert.Equal("tapped CampTower", host.Execute("tap CampTower"));
			Assert.Equal(0, Object.FindObjectOfType<Component_ZomblinTower>().tapCount); // not active before its level is won

			WinLevel(host, "Level_1");
			Assert.Contains("ZomblinTowerArrow(Clone)", host.Execute("screen"));
			Assert.False(WorldMapManager.Instance.isWorldMapV2CampUnlocked);
			for (int i = 0; i < 3; i++) { host.Execute("tap CampTower"); Frames.Run(30); }
			Assert.True(Frames.RunUntil(() => WorldMap_UIEventHandler.Instance.victoryPopup.gameObject.activeSelf, 400));
			string map = host.Execute("screen");
			Assert.DoesNotContain("CampTower", map);
			Assert.Contains("Title: \"Camp Unlocked!\"", map);
			Assert.Contains("Header: \"Tower Down!\"", map); // Peppe's word on the camp's first tower
			Assert.True(WorldMapManager.Instance.isWorldMapV2CampUnlocked);
			Assert.True(Frames.RunUntil(() => !WorldMap_UIEventHandler.Instance.victoryPopup.gameObject.activeSelf, 150)); // its header's animation over, it closes
			Assert.Empty(Frames.Exceptions);
			host.Execute("quit");

			host = Boot(); // the won level's tower stays down
			Assert.Contains("ZomblinTowers\n      RewardsTower", host.Execute("screen"));
		}

		[Fact]
		public void TheRewardsTowerFallsAfterGrasslands3AndItsChestGoesToTheHud()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			WinLevel(host, "Level_1");
			WinLevel(host, "Level_Grasslands_3"); // its tip's cinematic shoots the pulse at the rewards tower
			Assert.True(Object.FindObjectsOfType<Component_ZomblinTower>().Single(t => t.type == "levelrewards").isActive);
			for (int i = 0; i < 3; i++) { host.Execute("tap RewardsTower"); Frames.Run(30); }
			Frames.Run(150);
			string map = host.Execute("screen");
			Assert.DoesNotContain("RewardsTower", map);
			Assert.Contains("      LevelLootChest\n        Count: \"2\"\n      VictoryPopup\n        Title: \"Level Rewards Unlocked!\"", map);
			Frames.Run(120);
			host.Execute("tap VictoryPopup"); // its bullets shown, a tap closes it
			Assert.DoesNotContain("VictoryPopup", host.Execute("screen"));
			Assert.Contains("Treasure_Chest", GGSaveLoad.LoadBringHomeData().m_drawnObjectsData.Select(o => o.m_prefabName));
			host.Execute("tap Level_Grasslands_3"); // its panel now shows the level's reward eggs
			Frames.Run(30);
			Assert.Equal("tapped Egg2", host.Execute("tap Egg2"));
			Frames.Run(10);
			Assert.Contains("Header: \"Crimson Dragon Egg\"", host.Execute("screen"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void TheStarTowerFallsAfterGrasslands8AndUnlocksTheLevelQuests()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			foreach (string level in new[] { "Level_1", "Level_Grasslands_3", "Level_Grasslands_8" }) WinLevel(host, level);
			for (int i = 0; i < 3; i++) { host.Execute("tap StarTower"); Frames.Run(30); }
			Frames.Run(150);
			string map = host.Execute("screen");
			Assert.DoesNotContain("StarTower", map);
			Assert.Contains("Title: \"Level Quests Unlocked!\"", map);
			Assert.True(WorldMapManager.Instance.AreAllTowersDestroyed("star"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void TheThreeKalaTowersFallAfterTheOutskirtsAndKalasShipIsRescued()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			foreach (string level in new[] { "Level_1", "Level_Grasslands_3", "Level_Grasslands_8", "Level_Outskirts_1", "Level_Outskirts_2", "Level_Outskirts_3" })
				WinLevel(host, level);
			for (int k = 1; k <= 3; k++)
				for (int i = 0; i < 3; i++) { host.Execute("tap KalaTower" + k); Frames.Run(30); }
			Frames.Run(120);
			string rescue = host.Execute("screen");
			Assert.Contains("KalaRescueFX(Clone)", rescue);
			Assert.DoesNotContain("KalasShip", rescue);
			Frames.Run(150);
			Assert.Contains("Title: \"Kala Rescued!\"\n        Bullets\n          Description: \"Kala brings daily quests to your camp.\"", host.Execute("screen"));
			Assert.True(WorldMapManager.IsKalaRescued());
			Assert.Empty(Frames.Exceptions);
			host.Execute("quit");

			host = Boot(); // the towers stay down
			Assert.DoesNotContain("KalaTower", host.Execute("screen"));
		}

		/// <summary>The level played from the map and won (the Win command), its tally tapped through, back on the map.</summary>
		static void WinLevel(Player.Host host, string level)
		{
			Enter(host, level);
			Frames.Run(300);
			host.Execute("tap Goal3");
			Assert.Contains("Title: \"Quest 3\"", host.Execute("screen")); // each level's third goal slot opens its quest
			host.Execute("tap Goal3");
			host.Execute("Win");
			Frames.Run(600);
			for (int i = 0; i < 20 && SceneManager.GetActiveScene().name != "Scene_WorldMap"; i++)
			{
				host.Execute("tap Win");
				host.Execute("tap DoneButton"); // from Grasslands_3's win on, the take-home menu's choice ends the level
				Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 60);
			}
			Frames.Run(300);
		}
	}
}
