using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>Kala's daily quest, the daily chest, the egg bank and the victory chests, played through the host's lines.</summary>
	public class DailyRewardTests : EngineTest
	{
		Player.Host StartInCamp(Servers.BackendServers servers)
		{
			var host = new Player.Host();
			host.Start();
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_Level" && Game.GameState == GameStateID.InLevel, 3000), "the start did not go into the camp");
			Frames.Run(100);
			return host;
		}

		[Fact]
		public void KalasQuestIsOpenedFromTheShipFulfilledAndRewarded()
		{
			RunPlayer("frames 1500", "tap CampButton", "tap PlayButton", "frames 300", "quit"); // the ship comes on the second visit
			using var servers = Servers.BackendServers.Start();
			var host = StartInCamp(servers);
			DailyQuestManager quests = Game.Instance.DailyQuestManager;
			string ship = quests.GetShip().Root.name;

			Assert.Equal("ok", host.Execute("SpawnFromList Flower_2 1"));
			Frames.Run(60);
			Assert.Equal("tapped " + ship, host.Execute("tap " + ship));
			Frames.Run(30);
			Assert.Contains("Progress: \"0/3\"", host.Execute("screen"));
			host.Execute("tap GiveNowButton"); // one Daisy is too few: the quest takes it and waits for more
			Frames.Run(90);
			Assert.Equal(1, quests.GetCollectedItemCount());
			Assert.False(quests.ShouldShowCompleteQuestButton());

			host.Execute("SpawnFromList Flower_2 2");
			Frames.Run(60);
			host.Execute("tap " + ship);
			Frames.Run(30);
			host.Execute("tap GiveNowButton");
			Frames.Run(90);
			host.Execute("tap " + ship);
			Frames.Run(30);
			Assert.Contains("Progress: \"Complete!\"", host.Execute("screen"));
			Assert.Equal("tapped CollectRewardButton", host.Execute("tap CollectRewardButton"));
			Frames.Run(90);
			DrawnObject rucksack = DrawnObject.GetAllDrawnObjects().Single(d => d.Definition.PrefabName == "QuestGiver_Rucksack");
			int coins = DrawnObject.GetAllDrawnObjects().Count(d => d.Definition.PrefabName == "Coin_1");
			Assert.Equal(1, quests.GetNumOfHelp());
			host.Execute("quit");

			Frames.Reset();
			host = StartInCamp(servers); // the reward and the count of quests done are kept
			Assert.Equal(1, Game.Instance.DailyQuestManager.GetNumOfHelp());
			rucksack = DrawnObject.GetAllDrawnObjects().Single(d => d.Definition.PrefabName == "QuestGiver_Rucksack");
			Assert.Equal("tapped " + rucksack.Root.name, host.Execute("tap " + rucksack.Root.name));
			Frames.Run(120);
			Assert.Equal(coins + 2, DrawnObject.GetAllDrawnObjects().Count(d => d.Definition.PrefabName == "Coin_1"));
			Assert.Empty(Frames.Exceptions);
		}
	}
}
