using System;
using System.IO;
using System.Text.RegularExpressions;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Live events, offers and A/B tests, as the servers' configuration file (GG_LIVE_CONFIG) sets them.</summary>
	public class LiveOpsTests : EngineTest
	{
		// the operator's tests and experiments: the sample file the README shows
		static string SampleConfig()
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "stubs", "Servers", "live.sample.json"))) dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "stubs", "Servers", "live.sample.json");
		}

		// the run, with the servers answering from the sample file
		static void WithTheSample(Action run)
		{
			Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", SampleConfig());
			try
			{
				using var servers = Servers.BackendServers.Start();
				run();
			}
			finally
			{
				Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", null);
			}
		}

		[Fact]
		public void TheFilesEventStartsAtBootAndTheAssignedVariantIsKeptAcrossARestart()
		{
			WithTheSample(() =>
			{
				string first = RunPlayer("frames 1500", "quit");
				Assert.Contains("event_fetch_status = Success", first);
				Assert.Contains("Loaded all event asset bundles", first);
				Assert.Contains("Finishing AB Test flow with success", first);

				string second = RunPlayer("frames 600", "quit"); // the restart keeps the player in the test and its variant
				Assert.Contains("User is already in an AB test", second);
				Assert.Contains("VariantKey:fast_kala", second);
			});
		}

		[Fact]
		public void TheEventsHudButtonOpensItsEntryDialogInTheCampAndOnTheMap()
		{
			WithTheSample(() =>
			{
				string output = RunPlayer("frames 1500", "tap EventButton", // a new player (dragon power 0) has no event button
					"SetDragonPower 7", "tap CampButton", "tap PlayButton", "frames 300", "tap CloseBox", "frames 60", // the camp entry offer, closed
					"tap CloseBox", "frames 30", // the event's first promo, closed
					"tap EventButton", "frames 30", "screen", "tap EnterEventButton", "frames 30", // the event asks 8: its button only closes
					"tap ExitToWorldButton", "frames 300", "tap EventButton", "frames 30", "screen", "quit");
				Assert.Contains("no active object named EventButton", output);
				Assert.Equal(2, Regex.Matches(output, "tapped EventButton").Count);
				Assert.Equal(2, Regex.Matches(output, @"ModalDialog_LiveEvent\(Clone\)\s+Title: ""Dragon Fest""").Count);
				Assert.Contains("Label: \"Reach 8 dragon power to play.\"", output);
				Assert.Contains("EnterEventButton\n          Label: \"Okay\"", output);
				Assert.DoesNotContain("level = DragonFest", output);
			});
		}

		[Fact]
		public void MergesInTheEventLevelEarnItsCurrencyWhoseTierRewardIsClaimedInTheCampAndKeptAcrossARestart()
		{
			WithTheSample(() =>
			{
				string play = RunPlayer([.. IntoTheEventLevel,
					"drag Cell_3_4 Cell_2_4", "frames 60", "drag Cell_3_2 Cell_2_2", "frames 100", "screen", "tap Button", "frames 100", // 2 a match: tier 1 at 4
					"drag Cell_3_0 Cell_2_0", "frames 100", "tap ExitButton", "frames 30", "tap CampButton", "frames 400",
					"tap Loot_Orb_1_Root(Clone)", "frames 200", "quit"]);
				Assert.Contains("You won 1 Coin! It waits for you in your camp.", play);
				Assert.Contains("\"payload\":\"Coin_1\",\"step\":\"claimed\"", play);

				string again = RunPlayer("frames 1500", "tap EventButton", "frames 30", "tap EnterEventButton", "frames 300", "screen", "quit");
				Assert.Contains("Progress: \"2/6\"", again); // 6 earned: 2 of tier 2's 6
				Assert.Equal(3, Regex.Matches(again, @"^Flower_2 \[", RegexOptions.Multiline).Count);
			});
		}

		[Fact]
		public void TheLastTiersRewardIsReachedAtExactlyItsPoints()
		{
			var sample = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(SampleConfig()));
			string data = sample["experiments"]["md_event_dragon_fest"]["variants"][0]["data"].ToJsonString(); // the event as the server sends it
			var dragonFest = new GGEventDefinition(Newtonsoft.Json.JsonConvert.DeserializeObject<GGLiveEventResponse>(data)); // tiers at 4, 10 and 20 points
			Assert.Equal(2, dragonFest.GetEventProgress(19).level);
			Assert.Equal(dragonFest.GetMaxLevel(), dragonFest.GetEventProgress(20).level); // 10 matches of 2: the egg
		}

		// into the event's level from the camp, past the camp entry offer and through the event's promo
		static readonly string[] IntoTheEventLevel = { "frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "tap CloseBox", "frames 30",
			"SpawnObjectType Dragon_Crimson_2 3", "frames 100", "tap EnterEventButton", "frames 300" }; // the camp's dragon power past 8: the promo shows

		[Fact]
		public void TheGachaDrawsAVaultOfTheEventLootTableAndWantsTheGemsOfATier()
		{
			WithTheSample(() =>
			{
				string output = RunPlayer([.. IntoTheEventLevel,
					"tap GachaButton", "frames 30", "tap SmallButton", "frames 60", "tap Chest_Event_1 [43]", "frames 60", "screen",
					"SetPremium 10", "tap GachaButton", "frames 30", "tap MediumButton", "frames 30", "screen", "quit"]);
				string afterVault = output.Substring(output.IndexOf("tapped Chest_Event_1"));
				Assert.Matches(@"\n(Flower_2|Coin_2|Dragon_Crimson_0|Premium_1_Root) \[", afterVault); // Loot_Event_Gacha's drops
				Assert.Contains("Not Enough Gems", afterVault); // 10 gems for a 25-gem vault
			});
		}

		[Fact]
		public void TheEventsTimedOfferShowsAndBuyingItIsRefusedUnpaid()
		{
			WithTheSample(() =>
			{
				string output = RunPlayer([.. IntoTheEventLevel, "tap EventOfferButton", "frames 30", "screen", "tap BuyButton", "frames 30", "screen", "quit"]);
				Assert.DoesNotContain("Event offer Key not specified", output);
				Assert.Contains("Price: \"$4.99\"", output);
				Assert.Contains("purchase failed for event_offer_dragon_fest", output);
				Assert.Contains("Purchase Failed", output);
			});
		}

		[Fact]
		public void TheCampEntryOfferShowsIsRefusedUnpaidAndIsKeptAcrossARestart()
		{
			WithTheSample(() =>
			{
				string output = RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "screen", "tap BuyButton", "frames 30", "screen", "quit");
				Assert.Contains("Desc: \"Dragon Gem x50\"", output);
				Assert.Contains("purchase failed for crm_offer_camp_gems", output);
				Assert.Contains("Purchase Failed", output);

				string again = RunPlayer("frames 600", "tap CRMOfferButton", "frames 10", "screen", "quit"); // its button on the map
				Assert.Contains("ModalDialog_CRMOffer(Clone)", again);
			});
		}

		[Fact]
		public void WithoutTheFileNoEventOrTestIsAssigned()
		{
			using var servers = Servers.BackendServers.Start();
			string output = RunPlayer("frames 1500", "quit");
			Assert.Contains("event_fetch_status = Error", output);
			Assert.DoesNotContain("event_fetch_status = Success", output);
			Assert.Contains("Finishing AB Test flow with error", output);
		}
	}
}
