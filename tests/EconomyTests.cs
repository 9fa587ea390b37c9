using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class EconomyTests : EngineTest
	{
		// the wallet is the game's static state: put back as it was
		readonly System.Collections.Generic.Dictionary<CurrencyID, int> m_caps = new(Currencies.CurrencyCaps.m_dictionary), m_amounts = new(Currencies.CurrencyAmounts.m_dictionary);
		public override void Dispose()
		{
			Currencies.CurrencyCaps.m_dictionary = m_caps;
			Currencies.CurrencyAmounts.m_dictionary = m_amounts;
			base.Dispose();
		}

		static void Wallet(CurrencyID currency, int amount, int cap)
		{
			Currencies.CurrencyCaps[currency] = cap;
			Currencies.CurrencyAmounts[currency] = amount;
		}

		[Fact]
		public void CurrenciesCreditUpToTheCapAndChargeDownToZero()
		{
			Services.LoadCore();
			Wallet(CurrencyID.Emblems, 90, 100);
			Assert.Equal(5, Currencies.Credit(CurrencyID.Emblems, 15)); // 5 spill over the cap
			Assert.Equal(100, Currencies.Emblems);
			Assert.True(Currencies.IsFull(CurrencyID.Emblems));
			Assert.Equal(7, Currencies.Credit(CurrencyID.Emblems, 7)); // full: all of it spills

			Currencies.Charge(CurrencyID.Emblems, 30);
			Assert.Equal(70, Currencies.Emblems);
			Assert.True(Currencies.CanAfford(CurrencyID.Emblems, 70));
			Assert.False(Currencies.CanAfford(CurrencyID.Emblems, 71)); // not enough
			Currencies.Charge(CurrencyID.Emblems, 500);
			Assert.Equal(0, Currencies.Emblems);

			// gems have no cap: it rises with them
			Wallet(CurrencyID.Premium, 90, 100);
			Assert.Equal(0, Currencies.Credit(CurrencyID.Premium, 50));
			Assert.Equal((140, 140), (Currencies.Premium, Currencies.CurrencyCaps[CurrencyID.Premium]));
		}

		[Fact]
		public void TheHudsBarsShowTheirAmountsAndTheChalicesRefillForGemsOnlyWithEnough()
		{
			var host = Boot();
			Enter(host, "Level_1");
			host.Execute("SetCoins 40");
			host.Execute("SetStone 25");
			host.Execute("tap Coins");
			Frames.Run(30);
			Assert.Matches("ModalCoins\\(Clone\\)\\n(.*\\n){3}\\s+Amount: \"40 / 500\"", host.Execute("screen"));
			host.Execute("tap Stone");
			Frames.Run(30);
			Assert.Matches("ModalStone\\(Clone\\)\\n(.*\\n){3}\\s+Amount: \"25 / 200\"", host.Execute("screen"));

			host.Execute("SetEnergy 5");
			host.Execute("SetPremium 0");
			host.Execute("tap Energy");
			Frames.Run(30);
			Assert.Matches("ModalEnergy\\(Clone\\)\\n(.*\\n){2}\\s+Count: \"5\"\\n\\s+Countdown: \"[12]m [0-9]+s\"", host.Execute("screen"));
			host.Execute("tap RefillButton");
			Frames.Run(30);
			host.Execute("tap ConfirmButton");
			Frames.Run(30);
			Assert.Contains("Header: \"Not Enough Gems\"", host.Execute("screen"));
			Assert.Equal(5, Currencies.Energy);

			host.Execute("SetPremium 500");
			host.Execute("tap Energy");
			Frames.Run(30);
			host.Execute("tap RefillButton");
			Frames.Run(30);
			int cost = Currencies.CostToRefillEnergy; // the chalices missing
			host.Execute("tap ConfirmButton");
			Frames.Run(30);
			Assert.True(Currencies.IsFull(CurrencyID.Energy));
			Assert.Equal(500 - cost, Currencies.Premium);
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void LootTablesDropTheirItemsAtTheirChances()
		{
			Services.LoadCore();
			if (!LootTable.LootTables.ContainsKey("Loot_Chest_Gold")) LootTable.LoadLootTables();
			var drops = new System.Collections.Generic.Dictionary<string, int> { { "Coin_1", 0 }, { "Coin_2", 0 }, { "Flower_1", 0 }, { "Premium_1_Root", 0 } };
			for (int i = 0; i < 4000; i++) drops[LootTable.LootTables["Loot_Chest_Gold"].DropPrefab()]++; // an unknown drop throws
			// Coin_2 at 0.3, else Flower_1 at 0.3, else Premium at 0.05, else the default Coin_1
			Assert.InRange(drops["Coin_2"], 1050, 1350);
			Assert.InRange(drops["Flower_1"], 700, 980);
			Assert.InRange(drops["Premium_1_Root"], 50, 160);
			Assert.InRange(drops["Coin_1"], 1700, 2020);

			Assert.Equal("Coin_1", LootTable.LootTables["Loot_COINS_1"].DropPrefab()); // a table of one item
			Assert.Equal("Flower_2", LootTable.GetLoot_CreateIfNecessary("Flower_2").DropPrefab()); // a prefab is its own loot
		}
	}
}
