using System;
using System.IO;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Live events, offers and A/B tests, as the servers' configuration file (GG_LIVE_CONFIG) sets them.</summary>
	public class LiveOpsTests : EngineTest
	{
		// the operator's tests and experiments: the sample file the README shows
		static string SampleConfig()
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "stubs", "Servers", "live.sample.json"))) dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "stubs", "Servers", "live.sample.json");
		}

		[Fact]
		public void TheFilesEventStartsAtBootAndTheAssignedVariantIsKeptAcrossARestart()
		{
			Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", SampleConfig());
			try
			{
				using var servers = Servers.BackendServers.Start();
				string first = RunPlayer("frames 1500", "quit");
				Assert.Contains("event_fetch_status = Success", first);
				Assert.Contains("Loaded all event asset bundles", first);
				Assert.Contains("Finishing AB Test flow with success", first);

				string second = RunPlayer("frames 600", "quit"); // the restart keeps the player in the test and its variant
				Assert.Contains("User is already in an AB test", second);
				Assert.Contains("VariantKey:fast_kala", second);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GG_LIVE_CONFIG", null);
			}
		}

		[Fact]
		public void WithoutTheFileNoEventOrTestIsAssigned()
		{
			using var servers = Servers.BackendServers.Start();
			string output = RunPlayer("frames 1500", "quit");
			Assert.Contains("event_fetch_status = Error", output);
			Assert.DoesNotContain("event_fetch_status = Success", output);
			Assert.Contains("Finishing AB Test flow with error", output);
		}
	}
}
