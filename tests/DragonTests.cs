using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The camp's dragons, as a player meets them: the Dragon Book button that dragon power brings.</summary>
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
