using System;
using System.IO;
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

		[Fact]
		public void TheFilesEventStartsAtBootAndTheAssignedVariantIsKeptAcrossARestart()
		{
			Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", SampleConfig());
			try
			{
				using var servers = Servers.BackendServers.Start();
				string first = RunPlayer("frames 1500", "quit");
				Assert.Contains("event_fetch_status = Success", first);
				Assert.Contains("Loaded all event asset bundles", first);
				Assert.Contains("Finishing AB Test flow with success", first);

				string second = RunPlayer("frames 600", "quit"); // the restart keeps the player in the test and its variant
				Assert.Contains("User is already in an AB test", second);
				Assert.Contains("VariantKey:fast_kala", second);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", null);
			}
		}

		// the player with the servers answering from the sample file
		string PlayWithTheSample(params string[] lines)
		{
			Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", SampleConfig());
			try
			{
				using var servers = Servers.BackendServers.Start();
				return RunPlayer(lines);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", null);
			}
		}

		[Fact]
		public void TheGachaDrawsAVaultOfTheEventLootTableAndWantsTheGemsOfATier()
		{
			string output = PlayWithTheSample("frames 1500", "tap Level_1", "tap PlayButton", "frames 100",
				"tap GachaButton", "frames 30", "tap SmallButton", "frames 60", "tap Chest_Event_1 [25]", "frames 60", "screen",
				"SetPremium 10", "tap GachaButton", "frames 30", "tap MediumButton", "frames 30", "screen", "quit");
			string afterVault = output.Substring(output.IndexOf("tapped Chest_Event_1"));
			Assert.Matches(@"\n(Flower_2|Coin_2|Dragon_Crimson_0|Premium_1_Root) \[", afterVault); // Loot_Event_Gacha's drops
			Assert.Contains("Not Enough Gems", afterVault); // 10 gems for a 25-gem vault
		}

		[Fact]
		public void TheEventsTimedOfferShowsAndBuyingItIsRefusedUnpaid()
		{
			string output = PlayWithTheSample("frames 1500", "tap Level_1", "tap PlayButton", "frames 100",
				"tap EventOfferButton", "frames 30", "screen", "tap BuyButton", "frames 30", "screen", "quit");
			Assert.DoesNotContain("Event offer Key not specified", output);
			Assert.Contains("ModalTimedOffer(Clone)", output);
			Assert.Contains("Price: \"$4.99\"", output);
			Assert.Contains("purchase failed for event_offer_dragon_fest", output);
			Assert.Contains("Purchase Failed", output);
		}

		[Fact]
		public void TheCampEntryOfferShowsAndBuyingItIsRefusedUnpaid()
		{
			string output = PlayWithTheSample("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "screen",
				"tap BuyButton", "frames 30", "screen", "quit");
			Assert.Contains("ModalDialog_CRMOffer(Clone)", output);
			Assert.Contains("Desc: \"Dragon Gem x50\"", output);
			Assert.Contains("purchase failed for crm_offer_camp_gems", output);
			Assert.Contains("Purchase Failed", output);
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
