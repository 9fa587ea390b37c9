using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The camp's dragons, as a player meets them: they harvest, tire and sleep in the camp's home; the Dragon Book button that dragon power brings.</summary>
	public class DragonTests : EngineTest
	{
		[Fact]
		public void WithDragonPowerTheCampLoadsAndShowsTheDragonBookButton()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Assert.Equal("ok", host.Execute("SetDragonPower 10"));
			EnterCamp(host);

			Assert.Equal(LevelStateID.Playing, Game.Instance.CurrentLevel.State);
			Assert.True(InLevel_UIEventHandler.Instance.Obj_DragonBookButton.activeSelf);
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void DragonsHarvestUntilTiredThenSleepInTheHomeUnderItsSleepMeter()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			EnterCamp(host);
			int coins = Count("Coin_1");

			SpawnDragonsAndLetThemTire(host);

			Assert.Equal(coins + 2 * 3, Count("Coin_1")); // each harvest of a flower drops a coin; a baby dragon has 3 work in it
			Component_MonsterHome home = Component_MonsterHome.GetAllMonsterHomes().Single();
			Assert.Equal(2, home.Sleepers.Count);
			Assert.Contains("NGUI_InWorld_ProgressMeter_Sleep(Clone)", Player.Host.Screen());
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void SleepersWakeForGemsNotForTooFewNorForAVideoNoAdAnswers()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			EnterCamp(host);
			SpawnDragonsAndLetThemTire(host);
			Component_MonsterHome home = Component_MonsterHome.GetAllMonsterHomes().Single();

			Assert.Equal("tapped WatchVideoButton", host.Execute("tap WatchVideoButton"));
			Assert.Equal("tapped WatchButton", host.Execute("tap WatchButton"));
			Frames.Run(60);
			Assert.Equal(2, home.Sleepers.Count);

			host.Execute("SetPremium 3");
			host.Execute("tap SpeedUpButton");
			Assert.Contains("Cost: \"7\"", Player.Host.Screen());
			host.Execute("tap ConfirmButton");
			Assert.Contains("Header: \"Not Enough Gems\"", Player.Host.Screen());
			host.Execute("tap CloseBox");
			Frames.Run(30);
			Assert.Equal(2, home.Sleepers.Count);
			Assert.Equal(3, Currencies.GetCurrencyAmount(CurrencyID.Premium));

			host.Execute("SetPremium 20");
			host.Execute("tap SpeedUpButton");
			host.Execute("tap ConfirmButton");
			Frames.Run(60);
			Assert.Empty(home.Sleepers);
			Assert.Equal(2, Monster.ActiveMonsters.Count);
			Assert.Equal(13, Currencies.GetCurrencyAmount(CurrencyID.Premium));
			Assert.DoesNotContain("NGUI_InWorld_ProgressMeter_Sleep", Player.Host.Screen());
			Assert.Empty(Frames.Exceptions);
		}

		/// <summary>Two baby dragons join the camp and work until both are asleep in its home.</summary>
		static void SpawnDragonsAndLetThemTire(Player.Host host)
		{
			Assert.Equal("ok", host.Execute("SpawnObjectType Dragon_Crimson_1 2"));
			Assert.True(Frames.RunUntil(() => Monster.Monsters.Count() == 2 && Monster.Monsters.All(m => m.HomeCurrentlyInside != null), 3000), "the dragons did not go to sleep");
			Frames.Run(30);
		}

		static int Count(string prefab) => DrawnObject.GetAllDrawnObjects().Count(o => o.Definition.PrefabName == prefab);

		static Player.Host Boot()
		{
			var host = new Player.Host();
			host.Start();
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 3000), "the boot did not reach the world map");
			return host;
		}

		static void EnterCamp(Player.Host host)
		{
			host.Execute("tap CampButton");
			host.Execute("tap PlayButton");
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel && Game.InAHomeArea, 3000), "the camp did not load");
			Frames.Run(30);
		}
	}
}
