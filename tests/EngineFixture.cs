using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
	/// <summary>A fresh engine on a temporary persistentDataPath for each test class.</summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataPath;

		protected EngineTest()
		{
			DataPath = Path.Combine(Path.GetTempPath(), "md-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
			Frames.PersistentDataPath = DataPath;
			// the servers a test starts listen on free ports of this machine, which the game (and a player it runs) is pointed at
			int[] ports = FreePorts(2);
			Environment.SetEnvironmentVariable("GG_BACKEND_URL", "http://127.0.0.1:" + ports[0]);
			Environment.SetEnvironmentVariable("NAKAMA_PORT", ports[1].ToString());
			Frames.Reset();
		}

		/// <summary>A new engine on this test's persistentDataPath, booted by the player's host to the world map.</summary>
		protected static Player.Host Boot()
		{
			var host = new Player.Host();
			host.Start();
			Xunit.Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_WorldMap" && Game.GameState == GameStateID.WorldMap, 3000), "the boot did not reach the world map");
			return host;
		}

		/// <summary>A map node tapped and its level played from its panel, as a player does.</summary>
		protected static void Enter(Player.Host host, string node)
		{
			Xunit.Assert.Equal("tapped " + node, host.Execute("tap " + node));
			Xunit.Assert.Equal("tapped PlayButton", host.Execute("tap PlayButton"));
			Xunit.Assert.True(Frames.RunUntil(() => SceneManager.GetActiveScene().name == "Scene_Level" && Game.GameState == GameStateID.InLevel, 3000), node + " did not load");
		}

		/// <summary>What the last player run wrote to standard error (its errors, warnings and exceptions).</summary>
		protected string PlayerErrors;

		/// <summary>The player program, as a user starts it, on this test's persistentDataPath.</summary>
		protected string RunPlayer(params string[] lines)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Player.dll"))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
			};
			start.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
			using var process = Process.Start(start);
			foreach (string line in lines) process.StandardInput.WriteLine(line);
			process.StandardInput.Close();
			var errors = process.StandardError.ReadToEndAsync();
			var output = process.StandardOutput.ReadToEndAsync();
			bool quit = process.WaitForExit(120000);
			if (!quit) process.Kill(true); // a player that hangs fails its test, not the whole run
			Xunit.Assert.True(quit, "the player did not quit");
			PlayerErrors = errors.Result;
			return output.Result;
		}

		// n different free ports: each held until all are picked, so the same port is not handed out twice
		static int[] FreePorts(int n)
		{
			var listeners = new System.Net.Sockets.TcpListener[n];
			for (int i = 0; i < n; i++) (listeners[i] = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0)).Start();
			int[] ports = System.Array.ConvertAll(listeners, l => ((System.Net.IPEndPoint)l.LocalEndpoint).Port);
			foreach (var listener in listeners) listener.Stop();
			return ports;
		}

		public virtual void Dispose()
		{
			Frames.Reset();
			System.Threading.SynchronizationContext.SetSynchronizationContext(null); // the engine's context goes with it: nothing the next test starts is posted to a loop no one runs
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
