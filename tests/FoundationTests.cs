using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class FoundationTests : EngineTest
	{
		[Fact]
		public void FpsCounterRunsOverFramesAsUnityWould()
		{
			var go = new GameObject("fps");
			var counter = go.AddComponent<FPSCounterMB>();
			Assert.Equal(string.Empty, counter.FramePerSecond);

			Frames.Run(30); // one second at 30 frames a second: Start starts the coroutine, WaitForSeconds(0.5) lets it tally
			Assert.Equal("30.0", counter.FramePerSecond);
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void ClockCountsDownAndCyclesForward()
		{
			long second = System.TimeSpan.TicksPerSecond;
			var running = new GGClock(60f);
			Assert.False(running.IsDue());
			Assert.InRange(running.GetRemaining(), 59, 60);

			long now = GGClock.now;
			var lapsed = new GGClock(now - 25 * second, now - 15 * second); // 10 s cycles, 1.5 cycles ago
			Assert.True(lapsed.IsDue());
			Assert.Equal(2, lapsed.GetCyclesElapsed());
			lapsed.ResetCycleSensitive();
			Assert.False(lapsed.IsDue());
			Assert.Equal(10 * second, lapsed.duration);
			Assert.InRange(lapsed.GetRemaining(), 4, 6);
		}
	}
}
