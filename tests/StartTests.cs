using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The program's start, through the host as the player program joins it.</summary>
	public class StartTests : EngineTest
	{
		[Fact]
		public void BootReachesTheWorldMapAndATypedCommandChangesTheWallet()
		{
			using var servers = Servers.BackendServers.Start();
			var host = new Player.Host();
			host.Start();
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap, 3000), "the boot did not reach the world map");
			Assert.True(Game.Instance.m_gameDataLoaded);

			Assert.Equal("ok", host.Execute("SetCoins 500"));
			Assert.Equal(500, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
			Assert.StartsWith("unknown command", host.Execute("NoSuchCommand"));
		}
	}
}
