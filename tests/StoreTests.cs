using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The camp's energy, shops and purchases, as a player reaches them from the start.</summary>
	public class StoreTests : EngineTest
	{
		[Fact]
		public void EnergyComesBackOverFramesAndWhileTheGameIsClosed()
		{
			string session = RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300",
				"SetEnergy 5", "SetEnergySecsLeft 0", "frames 30", "screen", "SetEnergySecsLeft 1", "quit");
			Assert.Matches("Energy\\s+Icon\\s+Label: \"6\"\\s+Countdown: \"[12]:[0-9]{2}\"", session);

			Thread.Sleep(1100); // the next appointment comes due while the game is closed
			using var servers = Servers.BackendServers.Start();
			new Player.Host().Start();
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel, 3000), "the second start did not go back into the camp");
			Frames.Run(30);
			Assert.Equal(7, Currencies.GetCurrencyAmount(CurrencyID.Energy));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void TheTimedShopListsItsItemsAndSellsOne()
		{
			using var servers = Servers.BackendServers.Start();
			var host = EnterCamp(2); // Kala's ship, and her shop, come on the second visit
			host.Execute("SetPremium 50");
			host.Execute("tap ShopButton");
			Assert.Equal("tapped SmartTab", host.Execute("tap SmartTab"));
			Frames.Run(30);
			string shop = Player.Host.Screen();
			Assert.Contains("Name: \"Daisy\"", shop);
			Assert.Contains("Name: \"Coin Stack\"", shop);
			int flowers = DrawnObject.GetAllDrawnObjects().Count(o => o.Definition.PrefabName == "Flower_2");

			host.Execute("tap NGUI_TimedShopMenu_Scroll_Item(Clone)"); // the first: the Daisy, 5 gems
			Assert.Equal("tapped ConfirmButton", host.Execute("tap ConfirmButton"));
			Frames.Run(90);

			Assert.Equal(45, Currencies.GetCurrencyAmount(CurrencyID.Premium));
			Assert.Equal(flowers + 1, DrawnObject.GetAllDrawnObjects().Count(o => o.Definition.PrefabName == "Flower_2"));
			Assert.Equal(1, ShopSaveManager.SmartTimedShopEntries[0].m_timesPurchased);
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void TheBuildTabSellsAHomeForCoinsAndRefusesWithTooFew()
		{
			using var servers = Servers.BackendServers.Start();
			var host = EnterCamp(1);
			host.Execute("SetCoins 60");
			host.Execute("tap ShopButton");
			Assert.Equal("tapped BuildTab", host.Execute("tap BuildTab"));
			Frames.Run(30);
			Assert.Matches("NGUI_BuildMenu_Scroll_Item\\(Clone\\)[\\s\\S]*Name: \"Dragon Home\"\\s+Unlocked\\s+Cost: \"50\"", Player.Host.Screen());
			int homes = Homes();

			host.Execute("tap NGUI_BuildMenu_Scroll_Item(Clone)");
			Frames.Run(60);
			Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
			Assert.Equal(homes + 1, Homes());

			// 10 coins: the item is off and a tap buys nothing
			Assert.False(Component_NGUI_BuildMenu.NGUI_MenuItems[0].m_button.isEnabled);
			host.Execute("tap NGUI_BuildMenu_Scroll_Item(Clone)");
			Frames.Run(30);
			Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
			Assert.Equal(homes + 1, Homes());
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void AChestLockedByStarsShowsLockedAndUnlocksOnceTheyAreEarned()
		{
			using var servers = Servers.BackendServers.Start();
			var host = EnterCamp(1);
			host.Execute("SetPremium 30");
			host.Execute("tap ShopButton");
			Assert.Equal("tapped ChestTab", host.Execute("tap ChestTab"));
			Frames.Run(30);
			Assert.Matches("Name: \"Gold Chest\"[^\\n]*\\n[^\\n]*\\n[^\\n]*\\n\\s+Locked\\s+StarCount: \"0/3\"", Player.Host.Screen());
			host.Execute("tap NGUI_ShopMenu_Scroll_Item(Clone)"); // locked: nothing
			Assert.False(ShopSaveManager.DidPlayerActivateUnlock("shop_chest_gold"));

			host.Execute("SetStars 3");
			host.Execute("tap EggTab");
			host.Execute("tap ChestTab");
			Frames.Run(30);
			Assert.Contains("StarCount: \"3/3\"", Player.Host.Screen());
			host.Execute("tap NGUI_ShopMenu_Scroll_Item(Clone)"); // tap to unlock
			Frames.Run(30);
			Assert.True(ShopSaveManager.DidPlayerActivateUnlock("shop_chest_gold"));
			Assert.Matches("Name: \"Gold Chest\"[^\\n]*\\n[^\\n]*\\n[^\\n]*\\n\\s+Unlocked\\s+Cost: \"10\"", Player.Host.Screen());

			host.Execute("tap NGUI_ShopMenu_Scroll_Item(Clone)");
			Assert.Equal("tapped ConfirmButton", host.Execute("tap ConfirmButton"));
			Frames.Run(60);
			Assert.Equal(20, Currencies.GetCurrencyAmount(CurrencyID.Premium));
			Assert.Empty(Frames.Exceptions);
			LevelDataManager.TotalLevelStarsEarned = 0;

			// the unlock is kept with the player's data across a quit and a restart
			host.Execute("quit");
			Frames.Reset();
			ShopSaveManager.PlayerActivatedUnlocks = new System.Collections.Generic.List<string>();
			new Player.Host().Start();
			Assert.True(Frames.RunUntil(() => ShopSaveManager.DidPlayerActivateUnlock("shop_chest_gold"), 3000), "the unlock was not kept");
		}

		[Fact]
		public void AGemPackIsRefusedUnpaidAndAPaidOneIsGrantedOnlyOnAVerifiedReceipt()
		{
			var requests = new StringWriter();
			using var servers = Servers.BackendServers.Start(TextWriter.Synchronized(requests));
			var host = EnterCamp(1);
			int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
			host.Execute("tap ShopButton");
			host.Execute("tap GemsTab");
			Frames.Run(30);
			Assert.Contains("Cost: \"$0.99\"", Player.Host.Screen());

			// the store takes no payment: refused, no receipt to verify
			host.Execute("tap BuyButton");
			Frames.Run(30);
			Assert.Contains("Header: \"Purchase Failed\"", Player.Host.Screen());
			Assert.DoesNotContain("POST /android", requests.ToString());
			host.Execute("tap Button");
			Frames.Run(30);

			// this test's own call: the store answers paid; the receipt server refuses the receipt, so nothing is granted
			UnityEngine.Purchasing.Store.PayNextPurchase();
			host.Execute("tap BuyButton");
			Assert.True(Frames.RunUntil(() => { Thread.Sleep(5); return Player.Host.Screen().Contains("Purchase Failed"); }, 600), "no answer to the paid purchase");
			Assert.Contains("GG POST /android", requests.ToString());
			Assert.Contains("INVALID_RECEIPT", requests.ToString());
			Assert.Equal(gems, Currencies.GetCurrencyAmount(CurrencyID.Premium));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void TheDailyPassIsOfferedAndRefusedUnpaid()
		{
			using var servers = Servers.BackendServers.Start();
			var host = EnterCamp(1);
			int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
			host.Execute("tap ShopButton");
			host.Execute("tap GemsTab");
			Frames.Run(30);
			Assert.Equal("tapped BuyButton", host.Execute("tap BuyButton 2")); // the second pack: 20 gems a day, $4.99
			Frames.Run(30);
			Assert.Contains("Body: \"Get 20 Dragon Gems every day for 30 days!\"", Player.Host.Screen());

			host.Execute("tap OkayButton");
			Frames.Run(30);
			Assert.Contains("Header: \"Purchase Failed\"", Player.Host.Screen());
			Assert.DoesNotContain("DailyPassConfirm", Player.Host.Screen());
			Assert.Null(DailyPass.Instance);
			Assert.Equal(gems, Currencies.GetCurrencyAmount(CurrencyID.Premium));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void ThePremiumLandIsOfferedOnItsFogAndRefusedUnpaid()
		{
			using var servers = Servers.BackendServers.Start();
			var host = EnterCamp(1);
			host.Execute("tap FloatingTextPro_Fog_Goal(Clone)"); // the golden fog's goal: too little dragon power
			Frames.Run(10);
			Assert.Contains("Description: \"Grow your dragon power to claim the golden land.\"", Player.Host.Screen());
			Assert.False(InLevel_UIEventHandler.Instance.FogGoals_PremiumLand_InfoPanel.GetComponent<Component_NGUI_PremiumLand>().PurchaseButton.isEnabled);
			host.Execute("tap HideButton");

			host.Execute("SetDragonPower 10");
			host.Execute("tap FloatingTextPro_Fog_Goal(Clone)");
			Frames.Run(10);
			Assert.Contains("Description: \"Claim the golden land now!\"", Player.Host.Screen());
			Assert.Equal("tapped PurchaseButton", host.Execute("tap PurchaseButton"));
			Frames.Run(30);
			Assert.Contains("Header: \"Purchase Failed\"", Player.Host.Screen());
			Assert.False(ShopSaveManager.DidPurchasePremiumLand);
			Assert.Equal(2, DrawnObject.GetAllDrawnObjects().Count(o => o.Definition.PrefabName == "Fog_Gold")); // still fogged
			Assert.Empty(Frames.Exceptions);
			host.Execute("SetDragonPower 0");
		}

		static int Homes() => DrawnObject.GetAllDrawnObjects().Count(o => o.Definition.PrefabName == "Home_1" && Singleton<Board>.Instance.GetCell(o.X, o.Y)?.Occupant == o);

		/// <summary>Boots and goes into the camp that many times (back to the world map between).</summary>
		static Player.Host EnterCamp(int visits)
		{
			var host = new Player.Host();
			host.Start();
			for (int i = 0; i < visits; i++)
			{
				Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 3000), "not at the world map");
				host.Execute("tap CampButton");
				host.Execute("tap PlayButton");
				Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel && Game.InAHomeArea, 3000), "the camp did not load");
				Frames.Run(30);
				if (i < visits - 1) host.Execute("tap ExitToWorldButton");
			}
			return host;
		}
	}
}
