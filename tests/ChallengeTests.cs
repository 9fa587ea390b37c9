using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>A challenge level, started from its own world map node, runs its timer to its end.</summary>
	public class ChallengeTests : EngineTest
	{
		[Fact]
		public void AChallengeStartedFromTheMapRunsOutOfTimeAndIsResetWhenNoTimeIsBought()
		{
			TomeTip.TipsShownBefore.Clear();
			using var servers = Servers.BackendServers.Start();
			var host = Boot();


			Assert.Equal("tapped Level_Grasslands_4", host.Execute("tap Level_Grasslands_4"));
			Frames.Run(5);
			Assert.Contains("TimeLimit: \"Time Limit: 20s\"", host.Execute("screen"));
			host.Execute("tap PlayButton");
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_Level" && Game.GameState == GameStateID.InLevel, 3000), "the challenge did not load");
			Frames.Run(60);
			Assert.Equal("Level_Grasslands_4_Challenge", Game.Instance.CurrentLevel.ID);
			string screen = host.Execute("screen");
			Assert.Contains("ModalChallengeIntro", screen);
			Assert.Contains("TimeLimit: \"20s\"", screen);

			host.Execute("tap StartButton");
			Frames.Run(10);
			Assert.Contains("Header: \"Challenge!\"", host.Execute("screen"));
			host.Execute("tap TomeTipWindow");
			Frames.Run(5);
			Assert.Contains("CountdownText: \"3!\"", host.Execute("screen"));
			Assert.True(Frames.RunUntil(() => Object.FindObjectOfType<Component_NGUI_ModalChallengeCountdown>()?.CountdownText.text == "Go!", 150), "the countdown did not reach its last number");
			Frames.Run(15); // its hide
			Assert.DoesNotContain("CountdownText", host.Execute("screen")); // the countdown ends at its last number, and the clock starts then
			Assert.InRange(GGChallengeLevelController.Instance.TimeLeftInSeconds, 19.5f, 19.95f);
			Frames.Run(300);
			Assert.InRange(GGChallengeLevelController.Instance.TimeLeftInSeconds, 5f, 15f);

			// with 30% of the time left the clock stops for the shop tip, which leads into the shop; closing the shop restarts it
			Assert.True(Frames.RunUntil(() => GGChallengeLevelController.Instance.ShopTutorialState == GGChallengeLevelController.TutorialState.ShowingGameTip, 300), "the shop tip did not come");
			Frames.Run(10);
			Assert.Contains("Header: \"Running Out of Time?\"", host.Execute("screen"));
			host.Execute("tap TomeTipWindow");
			Frames.Run(30);
			Assert.Equal("tapped ShopTutorialButton", host.Execute("tap ShopTutorialButton"));
			Frames.Run(30);
			float left = GGChallengeLevelController.Instance.TimeLeftInSeconds;
			Assert.Contains("TimerLabel: \"Paused\"", host.Execute("screen"));
			Assert.Equal("tapped CloseShopButton", host.Execute("tap CloseShopButton"));
			Frames.Run(30);
			Assert.True(GGChallengeLevelController.Instance.TimeLeftInSeconds < left, "the clock did not run again after the shop closed");

			Assert.True(Frames.RunUntil(() => GGChallengeLevelController.Instance.TimeLeftInSeconds <= 0f, 600), "the clock did not run out");
			Frames.Run(5);
			Assert.Contains("Label: \"Time's Up!\"", host.Execute("screen"));
			Frames.Run(40);
			screen = host.Execute("screen");
			Assert.Contains("ModalBuyTime", screen);
			Assert.Contains("TimeAdded: \"+1 minute\"", screen);

			Assert.Equal("tapped CloseBox", host.Execute("tap CloseBox"));
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 600), "the reset challenge did not go back to the map");
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void TheChallengesExitAsksFirstItsCancelStaysAndItsExitLeavesByTheLevelsExitMenu()
		{
			var host = Boot();
			Enter(host, "Level_Grasslands_4");
			Frames.Run(60);
			Assert.Equal("tapped ExitButton", host.Execute("tap ExitButton"));
			Frames.Run(10);
			Assert.Contains("Header: \"Stuck?\"", host.Execute("screen"));
			host.Execute("tap CancelButton");
			Frames.Run(30);
			Assert.DoesNotContain("ModalChallengeExit", host.Execute("screen"));
			Assert.Equal("Scene_Level", SceneManager.GetActiveScene().name);

			host.Execute("tap ExitButton");
			Frames.Run(10);
			host.Execute("tap ExitAnywayButton");
			Frames.Run(30);
			string screen = host.Execute("screen"); // the level's exit menu, with its texts
			Assert.Contains("Body: \"Where do you want to go?\"", screen);
			Assert.Contains("Label: \"Reset Level\"", screen);
			Assert.Equal("tapped WorldButton", host.Execute("tap WorldButton"));
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 600), "the exit did not go to the map");
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void AWonChallengeShowsItsVictoryAndGivesItsFirstRewardOnOK()
		{
			TomeTip.TipsShownBefore.Clear();
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Enter(host, "Level_Grasslands_4");
			Frames.Run(60);
			host.Execute("tap StartButton");
			Frames.Run(10);
			host.Execute("tap TomeTipWindow");
			Frames.Run(30);
			host.Execute("Win"); // played to a win by drags from the player (see the report); their merges land at random, so the test wins outright
			Frames.Run(600);
			host.Execute("tap Win");
			Frames.Run(60);
			string screen = host.Execute("screen");
			Assert.Contains("ModalChallengeVictory", screen);
			Assert.Contains("RewardDescription: \"Gold Chest\"", screen); // Challenge Reward 1 of the challenge's row
			Assert.Contains("GemCost: \"10\"", screen); // its Reward Dupe Cost Gems 1

			Assert.Equal("tapped OKButton", host.Execute("tap OKButton"));
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 600), "the victory did not go back to the map");
			Assert.Equal(new[] { "Chest_Gold_1" }, GGSaveLoad.LoadBringHomeData().m_drawnObjectsData.Select(o => o.m_prefabName));
			Assert.Empty(Frames.Exceptions);
		}
	}
}
