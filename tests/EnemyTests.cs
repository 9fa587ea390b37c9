using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>Zomblins in Level_1, whose row names the Scenario_Meadow enemy scenario.</summary>
	public class EnemyTests : EngineTest
	{
		[Fact]
		public void AZomblinForcedOntoLevel1IsBeatenByALifeOrbsLife()
		{
			using var servers = Servers.BackendServers.Start();
			var host = Boot();
			Enter(host, "Level_1");
			Frames.Run(30);
			host.Execute("tap TomeTipWindow"); // the level's start tip (once only), read and closed; its cinematic plays
			Frames.Run(100);

			// the scenario's zomblin comes, with the hit points of its enemy row
			Assert.Equal("ok", host.Execute("ForceAnEnemy"));
			Frames.Run(60);
			Enemy zomblin = Assert.Single(Enemy.Enemies);
			Assert.Equal("Zomblin_1_Root", zomblin.Definition.PrefabName);
			Assert.Equal(20f, zomblin.HP);

			// a life orb tapped lets out its life, which flies at the zomblin until it has no hit points left
			host.Execute("SpawnObjectType Life_Orb_1 1");
			Frames.Run(60);
			DrawnObject orb = DrawnObject.GetAllDrawnObjects().Single(o => o.Definition.PrefabName == "Life_Orb_1");
			Frames.Tap(Camera.main.WorldToScreenPoint(orb.Root.transform.position));
			Assert.True(Frames.RunUntil(() => Enemy.Enemies.Count == 0, 300), "the zomblin was not beaten");
			Assert.True(zomblin == null || zomblin.Killed);
			Assert.Empty(Frames.Exceptions);

			// an onslaught brings the scenario's wave, one zomblin every two seconds
			host.Execute("NextOnslaught");
			Frames.Run(200);
			Assert.Equal(3, Enemy.Enemies.Count);
		}
	}
}
