using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The camp's shop, as a finger uses it: the HUD's shop button, the egg tab, the egg (5 gems), the purchase confirmation.</summary>
	public class ShopTests : EngineTest
	{
		const string Egg = "Dragon_Crimson_0";

		[Fact]
		public void BuyingTheEggChargesItsPriceAndPutsAnEggOnTheBoard()
		{
			using var servers = Servers.BackendServers.Start();
			var host = EnterCampShop(20);
			int eggs = EggsOnBoard();

			Assert.Equal("tapped NGUI_ShopMenu_Scroll_Item(Clone)", host.Execute("tap NGUI_ShopMenu_Scroll_Item(Clone)"));
			Assert.Equal("tapped ConfirmButton", host.Execute("tap ConfirmButton"));
			Frames.Run(90);

			Assert.Equal(15, Currencies.GetCurrencyAmount(CurrencyID.Premium));
			Assert.Equal(eggs + 1, EggsOnBoard());
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void WithTooFewGemsTheGameSaysSoAndNothingIsBought()
		{
			using var servers = Servers.BackendServers.Start();
			var host = EnterCampShop(3);
			int eggs = EggsOnBoard();

			host.Execute("tap NGUI_ShopMenu_Scroll_Item(Clone)");
			Frames.Run(30);

			Assert.Contains("Header: \"Not Enough Gems\"", Player.Host.Screen());
			Assert.Equal("no active object named ConfirmButton", host.Execute("tap ConfirmButton"));
			host.Execute("tap Button"); // the dialog's button: on to the gem menu, in place of the shop
			Frames.Run(60);
			Assert.True(InLevel_UIEventHandler.Instance.PremiumMenu_Menu.activeSelf);
			Assert.False(InLevel_UIEventHandler.Instance.UberShop.gameObject.activeSelf);
			Assert.Equal(3, Currencies.GetCurrencyAmount(CurrencyID.Premium));
			Assert.Equal(eggs, EggsOnBoard());
			Assert.Empty(Frames.Exceptions);
		}

		static int EggsOnBoard() => DrawnObject.GetAllDrawnObjects()
			.Count(o => o.Definition.PrefabName == Egg && Singleton<Board>.Instance.GetCell(o.X, o.Y)?.Occupant == o);

		/// <summary>Boots, goes into the camp with that many gems, opens the shop from the HUD and its egg tab.</summary>
		static Player.Host EnterCampShop(int gems)
		{
			var host = new Player.Host();
			host.Start();
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 3000), "the boot did not reach the world map");
			host.Execute("tap CampButton");
			host.Execute("tap PlayButton");
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel && Game.InAHomeArea, 3000), "the camp did not load");
			Frames.Run(30);
			Assert.Equal("ok", host.Execute("SetPremium " + gems));
			Assert.Equal("tapped ShopButton", host.Execute("tap ShopButton"));
			Assert.Equal("tapped EggTab", host.Execute("tap EggTab"));
			Frames.Run(30);
			return host;
		}
	}
}
