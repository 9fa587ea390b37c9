using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>Level_1 played to a win: its goals (three Flower_2, a Flower_3) reached by merging what its map holds, then the code's end of a level.</summary>
	public class LevelWinTests : EngineTest
	{
		[Fact]
		public void Level1WonByMergingGivesItsStarsAndUnlocksTheNextLevelKeptAcrossARestart()
		{
			using (Servers.BackendServers.Start())
			{
				var host = Boot();
				Assert.Equal("no active object named Level_Grasslands_3", host.Execute("tap Level_Grasslands_3")); // locked until Level_1 is won
				Enter(host, "Level_1");
				Frames.Run(30);
				host.Execute("tap TomeTipWindow"); // the level's start tip (once only), read and closed; its cinematic plays
				Frames.Run(100);
				host.Execute("tap ToWinGoalStar"); // the to-win panel: what the level's win takes
				Frames.Run(30);
				string toWin = host.Execute("screen");
				Assert.Contains("ICON: Flower_3", toWin); // its goal, one Flower_3
				Assert.Contains("Count: \"1\"\n        Name: \"Tulip\"", toWin);
				host.Execute("tap ToWinGoalStar"); // a second tap hides it
				Frames.Run(30);
				Assert.DoesNotContain("ToWinPanel", host.Execute("screen"));

				Drag(host, At(3, 0), Board.GetCell(2, 0, false, false)); // three Flower_1: a Flower_2 in [2,0]
				Frames.Run(60);
				host.Execute("tap Goal2");
				string progress = host.Execute("screen");
				Assert.Matches("Count: \"[123] / 3 \"", progress); // the goal's progress popup (a test process counts an action once for each engine it started)
				Assert.Contains("Title: \"Quest 2\"", progress); // its info panel
				Assert.Contains("Text: \"Grow 3 Daisies\"", progress);
				host.Execute("tap Goal2");

				Drag(host, At(2, 3), Board.GetCell(2, 2, false, false)); // five Flower_1: two Flower_2
				// The three Flower_2 brought together, one beside another: the Flower_3 the first goal asks, and the level's win.
				for (int i = 0; i < 3 && Objects("Flower_3").Count == 0; i++)
				{
					DrawnObject daisy = Objects("Flower_2").First();
					Drag(host, Objects("Flower_2").Skip(1).OrderBy(f => Touching(f, daisy)).First(), FreeBeside(daisy));
				}
				Assert.Single(Objects("Flower_3"));
				Assert.Equal(LevelStateID.Complete, Game.Instance.CurrentLevel.State);
				Frames.Run(600);
				Assert.Contains("Star2Full", host.Execute("screen"));
				for (int i = 0; i < 20 && SceneManager.GetActiveScene().name != "Scene_WorldMap"; i++)
				{
					host.Execute("tap Win"); // a tap anywhere ends the tally
					Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 60);
				}
				Frames.Run(300);
				string map = host.Execute("screen");
				Assert.Contains("StarCount\n        Label: \"2\"", map);
				Assert.Contains(Level1Stars, map); // its place on the map shows the two stars won of three
				Assert.Contains("Level_Grasslands_3\n        Name: \"Grasslands 3\"", map);
				Assert.Contains("LevelLootChest\n        Count: \"1\"", map); // the HUD's chest counts the level's Gold Chest, brought home
				host.Execute("tap LevelLootChest 2"); // the HUD's (the first is the map's own)
				Frames.Run(30);
				Assert.Contains("ModalLevelLootInfo\n        Header: \"Level Loot\"\n        Count: \"1\"", host.Execute("screen"));
				Assert.Empty(Frames.Exceptions);
				host.Execute("quit");
			}

			string restart = RunPlayer("frames 1500", "screen", "tap CampButton", "tap PlayButton", "frames 300", "tap StarTally", "frames 30", "screen", "quit");
			Assert.Contains("StarCount\n        Label: \"2\"", restart);
			Assert.Contains("Body: \"[63020B]You have earned 2 of ", restart); // the camp's star tally tapped
			Assert.Contains("Name: \"Grasslands 3\"", restart);
			Assert.Contains(Level1Stars, restart);
		}

		const string Level1Stars = "Level_1\n        Name: \"Meadow\"\n        Stars\n          MapLevel_StarPair(Clone)\n            Star_Filled\n"
			+ "          MapLevel_StarPair(Clone)\n            Star_Filled\n          MapLevel_StarPair(Clone)\n            Star_Unfilled\n";

		[Fact]
		public void TheDiscoveryButtonIsBackWhenARestartGoesIntoTheLevel()
		{
			// A Flower_2 made (a new discovery, not yet looked at), then the program quits in the level.
			Assert.Contains("DiscoveryButton", RunPlayer("frames 1500", "tap Level_1", "tap PlayButton", "frames 100", "tap TomeTipWindow", "frames 30",
				"drag Cell_3_0 Cell_2_0", "frames 120", "screen", "quit"));
			string restart = RunPlayer("frames 1500", "screen", "quit");
			Assert.Contains("Headline\n        Label: \"Meadow\"", restart);
			Assert.Contains("DiscoveryButton", restart);
		}

		[Fact]
		public void DeadLandInTheCampIsHealedByAMergeOnItKeptAcrossARestart()
		{
			// The camp's map holds dead land, its column x=6 (a Sprout standing dead on [6,1] and on [6,3]). The camp's panel counts the living land.
			string camp = RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "tap ExitToWorldButton", "frames 300",
				"tap CampButton", "screen", "tap PlayButton", "frames 300",
				"ToggleAlwaysProgressionDupe", "drag Cell_3_1 Cell_6_2", "frames 120", // a Sprout dropped on [6,2] merges with the two dead ones beside it
				"SetPremium 0", "tap ProgressionDupe_Case_1x1(Clone)", "frames 30", "screen", "tap PurchaseButton", "frames 30", "screen", "tap CloseBox",
				"SetPremium 20", "tap ProgressionDupe_Case_1x1(Clone)", "frames 30", "tap PurchaseButton", "frames 30",
				"tap ProgressionDupe_Case_Purchased_1x1(Clone)", "frames 90", "screen", "SpawnObjectType Dragon_Crimson_2 1", "frames 30", "quit");
			Assert.Contains("ItemsCollected: \"34 / 42\"", camp);
			// The Daisy made comes with a glass case holding another: its offer, refused for too few gems, then bought, and broken open.
			Assert.Matches("Name: \"Daisy \\(Lv 2\\)\"\n        Description: \"Get another Daisy \\(Lv 2\\) for Dragon Gems!(.|\n)*Timer: \"59m 5.s\"(.|\n)*Cost: \"4\"", camp);
			Assert.Contains("Header: \"Not Enough Gems\"", camp);
			string broken = camp.Substring(camp.LastIndexOf("tapped ProgressionDupe_Case_Purchased_1x1(Clone)"));
			Assert.Contains("Gems\n        Icon\n        Label: \"16\"", broken);
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(broken, "\nFlower_2 \\[").Count);
			Assert.DoesNotContain("\nProgressionDupe_Case", broken);
			Assert.DoesNotContain("Exception: System", PlayerErrors);
			string restart = RunPlayer("frames 1500", "tap ExitToWorldButton", "frames 300", "tap CampButton", "screen", "tap Slot3", "frames 30", "screen",
				"tap Egg2", "frames 30", "screen", "quit");
			Assert.Contains("ItemsCollected: \"37 / 42\"", restart); // the three cells under the merge healed, and so saved
			Assert.Contains("Body: \"[63020B]You have healed [A804FF]37[-] squares", restart); // the panel's slot tapped tells the same
			Assert.Contains("Rarity2: \"Uncommon\"", restart); // the camp's best dragon, its rarity in words
			Assert.Contains("Header: \"Crimson Dragon\"", restart); // and tapped
		}

		[Fact]
		public void TheCampShowsItsNameAndListsItsQuests()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Enter(host, "CampButton");
			Frames.Run(60);
			Assert.Contains("Headline\n        Label: \"Your Camp\"", host.Execute("screen")); // a new player has no camp name of their own
			host.Execute("tap Goal2");
			string quest = host.Execute("screen");
			Assert.Contains("Title: \"Action Quest 1\"", quest); // the camp's goal chains, their first quests on its first visit
			Assert.Contains("Text: \"Merge Sprouts 3 times\"", quest);
			Assert.Contains("Name: \"Fallen Star \"", quest); // its reward
			Assert.Empty(Frames.Exceptions);
		}

		static Board Board => Singleton<Board>.Instance;
		static DrawnObject At(int x, int y) => Board.GetCell(x, y, false, false).Occupant;
		static Cell CellOf(DrawnObject o) => Board.GetCell(o.X, o.Y);
		static List<DrawnObject> Objects(string prefab) => DrawnObject.GetAllDrawnObjects().Where(o => o.Definition.PrefabName == prefab).ToList();
		static bool Touching(DrawnObject a, DrawnObject b) => Mathf.Abs(CellOf(a).XIndex - CellOf(b).XIndex) + Mathf.Abs(CellOf(a).YIndex - CellOf(b).YIndex) == 1;
		static Cell FreeBeside(DrawnObject o) => new[] { (-1, 0), (1, 0), (0, 1), (0, -1) }
			.Select(d => Board.GetCell(CellOf(o).XIndex + d.Item1, CellOf(o).YIndex + d.Item2, false, false)).First(c => c != null && c.Occupant == null);

		/// <summary>The player's drag line (the finger presses on the object, moves to the cell, lets go there); then the object settles.</summary>
		static void Drag(Player.Host host, DrawnObject o, Cell to)
		{
			Assert.Equal("dragged " + o.Root.name + " to " + to.name, host.Execute("drag " + o.Root.name + " " + to.name));
			Frames.Run(90);
		}
	}
}
