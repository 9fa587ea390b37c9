using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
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
			Frames.Run(60);
			Assert.Empty(Frames.Exceptions);

			Assert.Equal("ok", host.Execute("SetCoins 500"));
			Assert.Equal(500, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
		}

		[Fact]
		public void WhatIsSavedAndTheCampsObjectsSurviveARestart()
		{
			// A user's session: set the wallet, go into the camp (entering a level saves the player's data), an egg and a dragon
			// join what the camp has, then the user quits.
			string session = RunPlayer("frames 1500", "SetCoins 500", "tap CampButton", "tap PlayButton", "frames 300",
				"SpawnObjectType Dragon_Crimson_0 1", "SpawnObjectType Dragon_Crimson_1 1", "frames 100", "screen", "quit");
			Assert.Contains("tapped PlayButton", session);
			List<string> before = Regex.Matches(session, @"^\w+ \[\d+\]$", RegexOptions.Multiline).Select(m => m.Value)
				.Where(o => !o.StartsWith("Fog_Gold ") && !o.StartsWith("FloatingTextPro_Fog_Goal ")).ToList(); // the fog is laid anew at each load
			Assert.Contains(before, o => o.StartsWith("Dragon_Crimson_1 "));
			Assert.Equal(2, before.Count(o => o.StartsWith("Dragon_Crimson_0 ")));

			Currencies.CurrencyAmounts[CurrencyID.Emblems] = 0;
			using var servers = Servers.BackendServers.Start();
			new Player.Host().Start(); // a new engine on the same persistentDataPath
			Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_Level" && Game.GameState == GameStateID.InLevel, 3000), "the second start did not go back into the camp");
			Frames.Run(60);
			Assert.Equal("Level_Home", Game.Instance.CurrentLevel.ID);
			Assert.Equal(500, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
			List<DrawnObject> after = DrawnObject.GetAllDrawnObjects();
			Assert.All(before, o => Assert.Contains(o, after.Select(d => d.Root.name)));
			Assert.Single(after, d => d.Definition.PrefabName == "Kala_Ship"); // the daily quest's ship sails in on the second visit
			Assert.True(Frames.RunUntil(() => Monster.Monsters.Any(m => m.HomeCurrentlyInside != null), 2400), "the dragon saved awake did not work and sleep");
			Assert.Empty(Frames.Exceptions);
		}

		// the asset map and the core asset bundles, with the servers serving a newer map from their sample folder
		[Fact]
		public void TheBootLoadsTheTablesThroughTheCoreBundlesAndUsesANewerMapFromTheServersThenItsCachedCopy()
		{
			using var servers = Servers.BackendServers.Start();
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs", "Servers", "assetbundles.sample"))) dir = Path.GetDirectoryName(dir);
			Environment.SetEnvironmentVariable("ASSET_BUNDLES_DIR", Path.Combine(dir, "stubs", "Servers", "assetbundles.sample"));
			try
			{
				string first = RunPlayer("frames 600", "quit");
				Assert.Contains("asset_map_version = R_2", first);
				Assert.Contains("Loaded asset bundle: game_data_bundle", first);
				Assert.Contains("AssetBundle=i2_shared_bundle downloaded 1 bytes from url=http://", first);
				Assert.DoesNotContain("not found in asset map", first);
				Assert.Contains("asset_map_version = C_2", RunPlayer("frames 600", "quit"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("ASSET_BUNDLES_DIR", null);
			}
		}
	}
}
