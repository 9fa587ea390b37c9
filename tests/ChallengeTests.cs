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
			var host = new Player.Host();
			host.Start();
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 3000), "the boot did not reach the world map");

			// the shop tip, once read, is not shown again when the clock runs low
			host.Execute("ShowTutorial Tip_Challenge_Levels_Shop");
			Frames.Run(10);
			host.Execute("tap TomeTipWindow");
			Frames.Run(30);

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
			Frames.Run(400);
			Assert.InRange(GGChallengeLevelController.Instance.TimeLeftInSeconds, 5f, 15f);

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
	}
}
