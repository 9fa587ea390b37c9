using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The tome tips (the tip window of the world map and of a level) and the cinematic a tip plays, as the player reaches them.</summary>
	public class TipTests : EngineTest
	{
		[Fact]
		public void ShowTutorialShowsEachPageOfTheTipAndAnUnknownIdShowsNothing()
		{
			using var servers = Servers.BackendServers.Start();
			Player.Host host = Boot();

			host.Execute("ShowTutorial Tip_MergeThree");
			Frames.Run(10);
			string screen = host.Execute("screen");
			Assert.Contains("Header: \"Merge!\"", screen);
			Assert.Contains("Label: \"Drag three matching objects together to merge them.\"", screen);
			Assert.Contains("Label: \"1/2\"", screen);

			Assert.Equal("tapped TomeTipWindow", host.Execute("tap TomeTipWindow"));
			Assert.Contains("Label: \"Merged objects become the next object in their chain.\"", host.Execute("screen"));
			host.Execute("tap TomeTipWindow");
			Frames.Run(30);
			Assert.DoesNotContain("TomeTipWindow", host.Execute("screen"));
			Assert.Contains("Tip_MergeThree", TomeTip.TipsShownBefore);

			Assert.Equal("ok", host.Execute("ShowTutorial Tip_NoSuchTip"));
			Frames.Run(10);
			Assert.DoesNotContain("TomeTipWindow", host.Execute("screen"));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void ClosingLevel1sStartTipPlaysItsCinematic()
		{
			TomeTip.TipsShownBefore.Clear();
			using var servers = Servers.BackendServers.Start();
			Player.Host host = Boot();
			Enter(host, "Level_1");
			Frames.Run(30);
			GGCinematicController cinematic = InLevel_UIEventHandler.Instance.GGCinematicController;
			Assert.False(cinematic.IsInCinematic());

			// the tip's cinematic comes after it: the camera flies to the row's screen position between black bars, the HUD away
			host.Execute("tap TomeTipWindow");
			Assert.True(cinematic.IsInCinematic());
			string screen = host.Execute("screen");
			Assert.Contains("TopBlackBar", screen);
			Assert.False(InLevel_UIEventHandler.Instance.gameObject.activeInHierarchy);
			Frames.Run(40);
			Assert.Equal(new Vector3(2f, 2f, -10f), Camera.main.transform.position);

			// it ends after its duration: the HUD is back
			Assert.True(Frames.RunUntil(() => !cinematic.IsInCinematic(), 100));
			Frames.Run(2);
			Assert.DoesNotContain("TopBlackBar", host.Execute("screen"));
			Assert.True(InLevel_UIEventHandler.Instance.gameObject.activeInHierarchy);
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void Level1ShowsItsStartTipOnEnteringOnlyUntilItIsRead()
		{
			TomeTip.TipsShownBefore.Clear(); // tips outlive an engine in this process: none read yet, as in a new program
			using (Servers.BackendServers.Start())
			{
				Player.Host host = Boot();
				Enter(host, "Level_1");
				Frames.Run(30);
				Assert.Contains("Header: \"Welcome to the Meadow!\"", host.Execute("screen"));

				host.Execute("tap TomeTipWindow");
				Frames.Run(30);
				Assert.DoesNotContain("TomeTipWindow", host.Execute("screen"));
				Assert.Empty(Frames.Exceptions);
				host.Execute("quit");
			}

			// A new start on the same data: the read tip stays read.
			string session = RunPlayer("frames 1500", "tap Level_1", "tap PlayButton", "frames 60", "screen", "quit");
			Assert.Contains("Headline", session);
			Assert.DoesNotContain("Welcome to the Meadow!", session);
		}
	}
}
