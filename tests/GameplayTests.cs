using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The board's jobs in Level_1 (Flower_1 in cells [0,0], [1,0] and [3,0], five more two rows up, a gold chest in [4,4]) and the camp, done as a finger does them.</summary>
	public class GameplayTests : EngineTest
	{
		readonly Player.Host host = new Player.Host();

		[Fact]
		public void ThreeTouchingFlowersMergeIntoTheNextOfTheirChain()
		{
			using var servers = Servers.BackendServers.Start();
			EnterLevel1();
			Cell between = Board.GetCell(2, 0, false, false);

			Drag(Objects("Flower_1").Single(f => CellOf(f).XIndex == 3 && CellOf(f).YIndex == 0), between);

			Assert.DoesNotContain(Objects("Flower_1"), f => CellOf(f).YIndex == 0);
			Assert.Single(Objects("Flower_2"), f => CellOf(f) == between);
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void AnObjectDraggedToAFreeCellStaysThere()
		{
			using var servers = Servers.BackendServers.Start();
			EnterLevel1();
			DrawnObject flower = Objects("Flower_1").Single(f => CellOf(f).XIndex == 3 && CellOf(f).YIndex == 0);
			Cell free = Board.GetCell(1, 4, false, false);

			Drag(flower, free);

			Assert.Equal(flower, free.Occupant);
			Assert.Equal(free, CellOf(flower));
			Assert.Null(Board.GetCell(3, 0, false, false).Occupant);
			Assert.Equal(8, Objects("Flower_1").Count);
		}

		[Fact]
		public void AnObjectDroppedOnAnotherPushesItOutAndMergesStillForm()
		{
			using var servers = Servers.BackendServers.Start();
			EnterLevel1();
			DrawnObject flower = Objects("Flower_1").Single(f => CellOf(f).XIndex == 4 && CellOf(f).YIndex == 2), chest = Objects("Chest_Gold_1").Single();
			Cell chestCell = CellOf(chest);

			Drag(flower, chestCell);

			Assert.Same(flower, chestCell.Occupant);
			Assert.NotSame(chestCell, CellOf(chest)); // pushed out to a free cell
			Assert.All(DrawnObject.GetAllDrawnObjects(), o => Assert.Same(o, CellOf(o).Occupant));
			Drag(Objects("Flower_1").Single(f => CellOf(f).XIndex == 3 && CellOf(f).YIndex == 0), Board.GetCell(2, 0, false, false));
			Assert.Single(Objects("Flower_2"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void EachTapOnAChestDropsItsLootAndItGoesWithItsLastTap()
		{
			using var servers = Servers.BackendServers.Start();
			EnterLevel1();
			DrawnObject chest = Objects("Chest_Gold_1").Single();
			OnTapBehaviorDefinition tap = chest.Definition.TapBehavior;
			List<DrawnObject> before = DrawnObject.GetAllDrawnObjects().ToList();
			int taps = chest.m_tapsLeft;
			Vector3 at = Screen(chest.Root.transform.position);

			for (int i = 1; i <= taps; i++)
			{
				Frames.Tap(at);
				Frames.Run(60);
				Assert.InRange(DrawnObject.GetAllDrawnObjects().Except(before).Count(), i * tap.CreationCount_Range.Min, i * tap.CreationCount_Range.Max);
			}

			Frames.Run(90); // the last drops land
			List<DrawnObject> dropped = DrawnObject.GetAllDrawnObjects().Except(before).ToList();
			Assert.All(dropped, d => Assert.Contains(d.Definition.PrefabName, tap.CreateOnTap.GetAllLoots()));
			Assert.All(dropped, d => Assert.Equal(d, CellOf(d).Occupant));
			Assert.Empty(Objects("Chest_Gold_1"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void ACoinTappedWithFullCoinsWaitsForRoomAndOneOnItsWayToTheBarIsNotSavedAgain()
		{
			using var servers = Servers.BackendServers.Start();
			EnterLevel1();
			host.Execute("SpawnFromList Coin_1 1");
			Frames.Run(90);
			DrawnObject coin = Objects("Coin_1").Single();
			host.Execute("SetCoins " + Currencies.CurrencyCaps[CurrencyID.Emblems]);
			Frames.Tap(Screen(coin.Root.transform.position));
			Frames.Run(30);
			Assert.Same(coin, Objects("Coin_1").Single()); // no room: the coin stays

			host.Execute("SetCoins 100");
			Frames.Tap(Screen(coin.Root.transform.position));
			Frames.Run(2);
			Assert.True(Currencies.Emblems > 100); // credited at the tap
			Assert.DoesNotContain(DrawnObject.GetSaveDataForAllDrawnObjects(), d => d.m_guid == coin.GUID); // on its way to the bar, not kept in the level
			Frames.Run(120);
			Assert.Empty(Objects("Coin_1"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void ALootOrbLoadedFromTheLevelsSaveCanStillBeDragged()
		{
			RunPlayer("frames 1500", "tap Level_1", "tap PlayButton", "frames 300", "tap TomeTipWindow", "frames 100", "SpawnFromList Loot_Orb_1_Root 1", "frames 120", "quit");
			using var servers = Servers.BackendServers.Start();
			host.Start(); // back into Level_1, which the quit saved with the orb
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.InLevel, 3000));
			Frames.Run(60);
			DrawnObject orb = Objects("Loot_Orb_1_Root").Single();
			Vector3 before = orb.Root.transform.position;

			Assert.Equal("dragged " + orb.Root.name + " to Cell_1_4", host.Execute("drag " + orb.Root.name + " Cell_1_4"));
			Frames.Run(90);
			Assert.NotEqual(before, orb.Root.transform.position);
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void ATapOnADragonOffTheGridSelectsIt()
		{
			using var servers = Servers.BackendServers.Start();
			host.Start();
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 3000), "the boot did not reach the world map");
			host.Execute("tap CampButton");
			host.Execute("tap PlayButton");
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_Level" && Game.GameState == GameStateID.InLevel, 3000), "the camp did not load");
			host.Execute("SpawnObjectType Dragon_Crimson_1 1");
			DrawnObject dragon = null;
			// landed (or resting at its work) where the finger meets it first, not under the camp's home or another dragon
			Assert.True(Frames.RunUntil(() => (dragon = Objects("Dragon_Crimson_1").SingleOrDefault()) != null && dragon.State == MatchStateID.Idle
				&& Globals.GetObjectUnderScreenPoint((int)Screen(dragon.Root.transform.position).x, (int)Screen(dragon.Root.transform.position).y) == dragon, 900));
			Assert.NotSame(dragon, CellOf(dragon)?.Occupant); // it stands on no cell

			Assert.Equal("tapped " + dragon.Root.name, host.Execute("tap " + dragon.Root.name));

			Assert.True(dragon.Selected);
			Assert.Empty(Frames.Exceptions);
		}

		static Board Board => Singleton<Board>.Instance;
		static Cell CellOf(DrawnObject o) => Board.GetCell(o.X, o.Y);
		static List<DrawnObject> Objects(string prefab) => DrawnObject.GetAllDrawnObjects().Where(o => o.Definition.PrefabName == prefab).ToList();
		static Vector3 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

		void EnterLevel1()
		{
			host.Start();
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 3000), "the boot did not reach the world map");
			host.Execute("tap Level_1");
			Assert.Equal("tapped PlayButton", host.Execute("tap PlayButton"));
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_Level" && Game.GameState == GameStateID.InLevel, 3000), "Level_1 did not load");
			Frames.Run(30);
			host.Execute("tap TomeTipWindow"); // the level's start tip (once only), read and closed; its cinematic plays
			Frames.Run(100);
		}

		/// <summary>The player's drag line (the finger presses on the object, moves to the cell, lets go there); then the object settles.</summary>
		void Drag(DrawnObject o, Cell to)
		{
			Assert.Equal("dragged " + o.Root.name + " to " + to.name, host.Execute("drag " + o.Root.name + " " + to.name));
			Frames.Run(90);
		}
	}
}
