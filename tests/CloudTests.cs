using System.Text.RegularExpressions;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The game backend on the first commit's setting (GameSparks), with its server stand-in.</summary>
	public class CloudTests : EngineTest
	{
		[Fact]
		public void AFirstStartSignsANewPlayerInAndARestartTheSamePlayer()
		{
			using var servers = Servers.BackendServers.Start();
			string first = RunPlayer("frames 1500", "quit");
			Match signedIn = Regex.Match(first, @"Saving GameSparks Player ID to the local database\. Player ID is: (\w+)");
			Assert.True(signedIn.Success, "the first start signed no new player in");

			new Player.Host().Start();
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap && GameSparks.Core.GS.Authenticated, 3000));
			Assert.Equal(signedIn.Groups[1].Value, LorraVex.GetGameBackendService().GetModule<AuthenticationGBSModule>().PlayerId);
		}
	}
}
