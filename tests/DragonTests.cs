using System.Collections.Generic;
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
		public void WithDragonPowerTheCampLoadsAndItsDragonBookListsTheDragonsOwned()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Assert.Equal("ok", host.Execute("SetDragonPower 10"));
			EnterCamp(host);
			Assert.Equal(LevelStateID.Playing, Game.Instance.CurrentLevel.State);
			host.Execute("SpawnObjectType Dragon_Crimson_1 1");
			Frames.Run(30);
			host.Execute("tap ExitToWorldButton"); // a second visit counts the dragon once
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap && WorldMap_UIEventHandler.Exists, 3000));
			EnterCamp(host);

			Assert.Equal("tapped DragonBookButton", host.Execute("tap DragonBookButton"));
			Frames.Run(30);
			string screen = Player.Host.Screen();
			Assert.Contains("DragonPower: \"Total Dragon Power: 11\"", screen); // the 10 set, and the baby dragon's 1
			Assert.Contains("Breed: \"Crimson\"", screen);
			Assert.Contains("Name: \"Crimson Dragon Egg\"", screen); // the camp's egg
			Assert.Contains("Name: \"Tap to set name\"", screen); // the dragon, not named yet
			Assert.Equal(2, screen.Split("DragonBookItem(Clone)").Length - 1);
			Assert.Matches(@"DragonBookTab\(Clone\)\s+Undiscovered\s+Event\s", screen); // the event's breed (_Data_Breeds_Event), none owned yet
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void ADragonRenamedInTheBookKeepsItsNameAfterARestartAndAnEmptyNameNamesNobody()
		{
			string session = RunPlayer("frames 1500", "SetDragonPower 10", "tap CampButton", "tap PlayButton", "frames 300",
				"SpawnObjectType Dragon_Crimson_2 2", "frames 30", "tap DragonBookButton", "frames 30",
				"tap RenameButton", "type NameInput Pip", "tap OkayButton", "frames 30",
				"tap RenameButton 2", "type NameInput", "tap OkayButton", "frames 30", "screen", "quit");
			Assert.Contains("Name: \"\"Pip\"\"", session); // the game puts a name in quotes

			using var servers = Servers.BackendServers.Start();
			var host = new Player.Host();
			host.Start(); // back into the camp, with dragon power enough for the book
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel && Game.InAHomeArea, 3000), "the second start did not go back into the camp");
			Frames.Run(30);
			Assert.Equal(new[] { "", "\"Pip\"" }, Monster.Monsters.Select(m => m.FirstName).OrderBy(n => n).ToArray());
			host.Execute("tap DragonBookButton");
			Frames.Run(30);
			Assert.Contains("Name: \"\"Pip\"\"", Player.Host.Screen());
			Assert.Contains("Name: \"Tap to set name\"", Player.Host.Screen());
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
			string screen = Player.Host.Screen();
			Assert.Contains("NGUI_InWorld_ProgressMeter_Sleep(Clone)", screen);
			Assert.Contains("Header: \"All Asleep!\"", screen); // two asleep: the all-asleep tip
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void OnceALevelIsWonTheCampsInfoBarNamesTheSelectedObjectAndItsButtonsSellOpenAndExplainIt()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Assert.Equal("ok", host.Execute("WinNextLevel")); // the info bar shows from the first win on
			Assert.True(Frames.RunUntil(() => Game.GameState != GameStateID.WorldMap, 300), "the map did not reload");
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap, 3000), "the map did not reload");
			EnterCamp(host);

			int objects = DrawnObject.GetAllDrawnObjects().Count();
			host.Execute("tap " + Named("Chest_Gold_1"));
			host.Execute("tap Action"); // opens the chest as a tap does
			Assert.True(DrawnObject.GetAllDrawnObjects().Count() > objects);
			int flowers = Count("Flower_1");
			host.Execute("tap " + Named("Flower_1"));
			host.Execute("tap ChainInfo");
			Frames.Run(30);
			Assert.Contains("Chain: \"Flowers\"", Player.Host.Screen());
			host.Execute("tap CloseBox");
			Frames.Run(30);
			Assert.Contains("Label: \"Sell\"", Player.Host.Screen());
			host.Execute("tap Sell");
			Frames.Run(30);
			Assert.Equal((95 + 1, flowers - 1), (Currencies.GetCurrencyAmount(CurrencyID.Emblems), Count("Flower_1")));

			host.Execute("SpawnObjectType Dragon_Crimson_1 1");
			Frames.Run(30);
			host.Execute("tap " + Monster.Monsters.Single().Root.name);
			Assert.Contains("ObjectInfoBar\n        Name: \"Baby Crimson Dragon\"", Player.Host.Screen());
			host.Execute("tap DragonPower");
			Assert.Contains("Header: \"Dragon Power: 1\"", Player.Host.Screen());
			host.Execute("tap CloseBox");
			Frames.Run(30);
			host.Execute("tap ChainInfoDragons");
			Frames.Run(30);
			Assert.Contains("Chain: \"Crimson Dragons\"", Player.Host.Screen());
			host.Execute("tap CloseBox");
			Frames.Run(30);
			host.Execute("tap " + Component_MonsterHome.GetAllMonsterHomes().Single().m_drawnObject.Root.name);
			Assert.Contains("ObjectInfoBar\n        Name: \"Dragon Home\"", Player.Host.Screen());

			host.Execute("tap ObjectInfoBarShowHide");
			Frames.Run(30);
			Assert.DoesNotContain("ObjectInfoBar\n", Player.Host.Screen());
			host.Execute("tap ObjectInfoBarShowHide");
			Frames.Run(30);
			Assert.Contains("ObjectInfoBar\n", Player.Host.Screen());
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
			Assert.True(Frames.RunUntil(() => Dragons().Count() == 2 && Dragons().All(m => m.HomeCurrentlyInside != null), 3000), "the dragons did not go to sleep");
			Frames.Run(30);
		}

		static IEnumerable<Monster> Dragons() => Monster.Monsters.Where(m => !m.IsIcon); // not the tip's speaker

		static int Count(string prefab) => DrawnObject.GetAllDrawnObjects().Count(o => o.Definition.PrefabName == prefab);

		static string Named(string prefab) => DrawnObject.GetAllDrawnObjects().First(o => o.Definition.PrefabName == prefab).Root.name;

		[Fact]
		public void ADragonThatSwoopsOntoDeadLandLivesAgainWhenTheLandIsHealed()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			EnterCamp(host);
			host.Execute("SpawnObjectType Dragon_Crimson_1 1");
			DrawnObject dragon = null;
			Assert.True(Frames.RunUntil(() => (dragon = DrawnObject.GetAllDrawnObjects().SingleOrDefault(o => o.Definition.PrefabName == "Dragon_Crimson_1")) != null && dragon.State == MatchStateID.Idle, 900));
			Cell dead = Board.Instance.GetCell(6, 3, false, false);
			Assert.True(dead.Dead);

			dragon.SwoopOffGridTo(dead.transform.position.x, dead.transform.position.y); // as a new dragon swoops off from its merge
			Frames.Run(90);
			Assert.True(dragon.Dead); // dead land takes what lands on it
			host.Execute("HealAllLand");
			Frames.Run(120);
			Assert.False(dragon.Dead);
			Assert.Empty(Frames.Exceptions);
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
