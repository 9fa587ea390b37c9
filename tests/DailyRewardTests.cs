using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	/// <summary>Kala's daily quest, the daily chest, the egg bank and the victory chests, played in the player program.</summary>
	public class DailyRewardTests : EngineTest
	{
		static string[] Objects(string output, string prefab) =>
			Regex.Matches(output, "^" + prefab + @" \[\d+\]$", RegexOptions.Multiline).Select(m => m.Value).Distinct().ToArray();

		static string Screen(string output, int n) => output.Split("\nGame\n")[n];

		[Fact]
		public void KalasQuestIsOpenedFromTheShipFulfilledAndRewarded()
		{
			RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "quit"); // Kala's ship comes on the second visit
			string ship = Objects(RunPlayer("frames 1500", "screen", "quit"), "Kala_Ship").Single();

			string session = RunPlayer("frames 1500", "SpawnFromList Flower_2 1", "frames 60", "tap " + ship, "frames 30", "tap GiveNowButton", "frames 90",
				"tap " + ship, "frames 30", "screen", "SpawnFromList Flower_2 2", "frames 60", "tap " + ship, "frames 30", "tap GiveNowButton", "frames 90",
				"tap " + ship, "frames 30", "screen", "tap CollectRewardButton", "frames 90", "screen", "quit");
			Assert.Contains("Progress: \"1/3\"", Screen(session, 1)); // one Daisy is too few: Kala takes it and waits for the rest
			Assert.DoesNotContain("CollectRewardButton", Screen(session, 1));
			Assert.Contains("Progress: \"Complete!\"", Screen(session, 2));
			Assert.Contains("tapped CollectRewardButton", session);
			string rucksack = Objects(Screen(session, 3), "QuestGiver_Rucksack").Single();

			string after = RunPlayer("frames 1500", "screen", "tap " + rucksack, "frames 120", "screen", "quit"); // the reward is kept in the camp
			Assert.Equal(Objects(Screen(after, 1), "Coin_1").Length + 2, Objects(Screen(after, 2), "Coin_1").Length);
		}

		[Fact]
		public void AQuestSavedWithoutTheFeatureDoesNotComeBackWithItOnLoad()
		{
			Services.LoadCore();
			if (!LootTable.LootTables.ContainsKey("Loot_Chest_Gold")) LootTable.LoadLootTables();
			var saved = new SaveData_DailyQuest { numOfTimesPlayerEnteredCamp = 5, hasFeature = false };
			Assert.False(new BrataRen.MergeDragons.DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"), saved).CanEnable());
		}

		[Fact]
		public void AfterItsRewardKalasShipWaitsForTheNextQuestWhichComesPastTheRefreshTime()
		{
			// the operator's A/B test puts the player in a variant whose refresh time (kala_refresh_time) has passed at once
			string config = Path.Combine(DataPath, "live.json");
			File.WriteAllText(config, "{\"abTests\": [{\"testKey\": \"kala-refresh\", \"testSlug\": \"kala_refresh_test\", \"status\": \"PUBLISHED\", " +
				"\"variants\": [{\"variantKey\": \"now_kala\", \"variantData\": {\"kala_refresh_time\": 0}}]}]}");
			Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", config);
			try
			{
				using var servers = Servers.BackendServers.Start();
				RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "quit");
				string ship = Objects(RunPlayer("frames 1500", "screen", "quit"), "Kala_Ship").Single();

				string session = RunPlayer("frames 1500", "SpawnFromList Flower_2 3", "frames 60", "tap " + ship, "frames 30", "tap GiveNowButton", "frames 90",
					"tap " + ship, "frames 30", "tap CollectRewardButton", "frames 90", "tap " + ship, "frames 30", "screen", "quit");
				Assert.Contains("\"step\":\"collect\"", session);
				Assert.Equal(2, Regex.Matches(session, "\"step\":\"click\"").Count); // no quest till the next: the ship takes no taps
				Assert.DoesNotContain("Modal_DailyQuest.Show", PlayerErrors);

				string next = RunPlayer("frames 1500", "tap " + ship, "frames 30", "screen", "quit");
				Assert.Matches("Progress: \"0/[23]\"", next);
				Assert.Contains("You have helped Kala 1 times", next);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", null);
			}
		}

		[Fact]
		public void ThePlinthGivesOneChestADayKeptAcrossARestart()
		{
			string plinth = Objects(RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "screen", "quit"), "DailyChest_Plinth").Single();
			string first = RunPlayer("frames 1500", "tap " + plinth, "frames 90", "tap " + plinth, "frames 90", "screen", "quit");
			Assert.Equal(2, Objects(first, "Chest_Gold_1").Length); // the camp's own and the day's one

			string next = RunPlayer("frames 1500", "tap " + plinth, "frames 90", "screen", "SpawnNextDailyChest", "tap " + plinth, "frames 90", "screen", "quit");
			Assert.Equal(2, Objects(Screen(next, 1), "Chest_Gold_1").Length); // the day's chest was taken before the restart
			Assert.Equal(3, Objects(Screen(next, 2), "Chest_Gold_1").Length);
		}

		[Fact]
		public void AJeweledEggIsTappedIntoTheEggBankWhichOpensAndGivesItsEgg()
		{
			string egg = Objects(RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "SpawnFromList JeweledEggNormal 1", "frames 60", "screen", "quit"), "JeweledEggNormal").Single();
			Assert.Contains("Status: \"1/6\"", RunPlayer("frames 1500", "tap " + egg, "frames 90", "screen", "quit"));

			// the bank is kept; opened from the HUD, its egg is tapped open, then the bank is broken open for gems
			string bank = RunPlayer("frames 1500", "screen", "tap EggBank", "frames 30", "tap OpenBankButton", "frames 30", "screen", "tap NGUI_EggBank_Egg(Clone) 1",
				"frames 30", "tap OpenBankButton", "frames 30", "tap ConfirmButton", "frames 60", "screen", "quit");
			Assert.Contains("Status: \"1/6\"", Screen(bank, 1));
			Assert.Empty(Objects(Screen(bank, 1), "JeweledEggNormal"));
			Assert.Contains("ICON: JeweledEggNormal", Screen(bank, 2)); // not yet opened: the bank can't be broken open
			Assert.DoesNotContain("ModalDialogConfirmPurchase", Screen(bank, 2));
			Assert.Contains("\"step\":\"get_eggs\"", bank);
			Assert.DoesNotContain("Status: ", Screen(bank, 3));
			string eggBank = Objects(Screen(bank, 3), "EggBank").Single();

			string after = RunPlayer("frames 1500", "screen", "tap " + eggBank, "frames 90", "screen", "quit"); // kept across a restart; its egg drops
			Assert.Equal(Objects(Screen(after, 1), "Dragon_Crimson_0").Length + 1, Objects(Screen(after, 2), "Dragon_Crimson_0").Length);
		}

		// Grasslands_3 won by play: three Flower_1 trios merged into Daisies, the three Daisies brought together into its goal's Tulip
		static readonly string[] s_winGrasslands3 = { "tap PlayButton", "frames 200", "drag Cell_3_4 Cell_2_4", "frames 90", "drag Cell_3_2 Cell_2_2", "frames 90",
			"drag Cell_3_0 Cell_2_0", "frames 90", "drag Cell_2_4 Cell_2_3", "frames 90", "drag Cell_2_0 Cell_2_1", "frames 600", "tap Win", "frames 100" };

		[Fact]
		public void AWonLevelsVictoryChestWaitsInItsSlotAcrossARestartAndIsOpenedForItsLoot()
		{
			// Level_1 won (its play is LevelWinTests'), which opens Grasslands_3, the level whose win unlocks the take-home rewards
			string won = RunPlayer(new[] { "frames 1500", "tap Level_1", "tap PlayButton", "frames 300", "Win", "frames 600", "tap Win", "frames 300", "tap Button", "frames 60" }
				.Concat(s_winGrasslands3).Concat(new[] { "screen", "tap NGUI_BringHomeMenu_Scroll_Item(Clone) 1", "tap DoneButton", "frames 300", "quit" }).ToArray());
			Assert.Matches("NGUI_BringHomeMenu_Scroll_Item\\(Clone\\)\\n(.*\\n){6}\\s+Name: \"(Big )?Bronze Victory Chest\"", won); // the take-home choice, the chest first
			Assert.Contains("tapped DoneButton", won);

			// a second chest won meanwhile waits while the first counts down; either opens early for its row's gems
			string room = RunPlayer(new[] { "frames 1500", "tap Level_Grasslands_3", "screen" }.Concat(s_winGrasslands3).Concat(new[] { "tap NGUI_BringHomeMenu_Scroll_Item(Clone) 1", "tap DoneButton", "frames 300",
				"tap Level_Grasslands_3" }).Concat(s_winGrasslands3).Concat(new[] { "tap NGUI_BringHomeMenu_Scroll_Item(Clone) 2", "tap VictoryChestsButton", "frames 60", "screen",
				"tap Slot3", "frames 30", "screen", // the empty slot: nothing to do
				"tap Slot2", "frames 30", "screen", "SetPremium 5", "tap BuyButton", "frames 30", "screen", "tap CloseBox", "frames 30", "tap ClosePremiumMenuButton",
				"SetPremium 100", "tap VictoryChestsButton", "frames 60", "tap Slot1", "frames 30", "tap BuyButton", "frames 60", "tap VictoryChestsButton", "frames 60", "screen",
				"tap CloseBox", "tap DoneButton", "frames 300", "tap CampButton", "tap PlayButton", "frames 300", "screen", "quit" }).ToArray());
			Assert.Contains("Description: \"Bronze Victory Chest\n3h 0m\"", Screen(room, 1)); // the level panel tells the chest's unlock time
			Assert.Matches("Slot1\\n\\s+State: \"[23]h 5[0-9]m\"\\n(.*\\n){2}\\s+ICON: Chest_Victory_T1", Screen(room, 2)); // the chest (or the big one) kept in its slot, still counting down
			Assert.Matches("Slot2\\n\\s+State: \"Locked\"", Screen(room, 2));
			Assert.Contains("Slot3\n          State: \"Empty slot\"", Screen(room, 2));
			Assert.Contains("ModalDialog_VictoryChestRoom(Clone)", Screen(room, 3)); // a tap on its empty slot leaves the room open
			Assert.Matches("OtherUnlockInProgress: \"Another chest is unlocking.*\n(.*\n)*?\\s+Cost: \"(20|30)\"", Screen(room, 4));
			Assert.Contains("Header: \"Not Enough Gems\"", Screen(room, 5));
			Assert.Matches("Gems\n        Icon\n        Label: \"(80|70)\"", Screen(room, 6)); // the first chest bought open: the next one counts down
			Assert.Matches("Slot1\\n\\s+State: \"Empty slot\"(.*\\n)*\\s+Slot2\\n\\s+State: \"([23]h 59m|[34]h 0m)\"", Screen(room, 6));
			string orb = Objects(Screen(room, 7), "Loot_Orb_1_Root").Single(); // collected, it goes home with the level's rewards and the second choice
			Assert.DoesNotContain("LootOrb", PlayerErrors); // more loot than two levels: its look cycles through the larger orbs' views

			string home = RunPlayer("frames 1500", "SpawnInBubble Flower_2", "frames 300", "tap " + orb, "frames 120", "screen", "quit"); // a bubble with a Daisy inside
			Assert.DoesNotContain("LootOrb", PlayerErrors);
			string chest = Objects(home, "Chest_Victory_T1(_Big)?").Single(), bubble = Objects(home, "Loot_Orb_1_Root").Single();
			string opened = RunPlayer("frames 1500", "screen", "tap " + chest, "frames 120", "tap " + bubble, "frames 120", "screen", "quit");
			Assert.Single(Objects(Screen(opened, 2), "Flower_2").Except(Objects(Screen(opened, 1), "Flower_2")));
			Assert.Empty(Objects(Screen(opened, 2), "Chest_Victory_T1(_Big)?"));
			string[] loot = Objects(Screen(opened, 2), "(Coin_1|Coin_2|Flower_1|Premium_1_Root)").Except(Objects(Screen(opened, 1), "(Coin_1|Coin_2|Flower_1|Premium_1_Root)")).ToArray();
			Assert.NotEmpty(loot); // its loot table's drops
		}
	}
}
