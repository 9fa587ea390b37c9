using System;
using System.Collections.Generic;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.App.VersionTracker;
using BrataRen.Framework.ServiceUtils;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ServiceTests : EngineTest
	{
		static TimerService StartTimers()
		{
			var timers = new TimerService();
			Services.Load((typeof(ITimerService), timers));
			return timers;
		}

		[Fact]
		public void TimerCountsDownOverFramesExpiresAndIsKeptAcrossRuns()
		{
			var store = Services.LoadCore();
			TimerService timers = StartTimers();
			DateTime started = DateTime.UtcNow;
			timers.AddTimer(new TimerData("egg", DateTime.UtcNow, 3), true);
			timers.AddTimer(new TimerData("idle", DateTime.UtcNow, 60));
			Assert.False(timers.AddListener("none", (id, d, r, s) => { }));

			var heard = new List<(double remaining, EnumTimerStatus status)>();
			Assert.True(timers.AddListener("egg", (id, duration, remaining, status) => heard.Add((remaining, status))));
			double late = (DateTime.UtcNow - started).TotalSeconds; // the listener counts from the clock's time, which a busy machine took
			Frames.Run(45); // 1.5 s
			Assert.Equal(EnumTimerStatus.STARTED, heard[^1].status);
			Assert.InRange(heard[^1].remaining, 1.5 - late, 2.5);
			Assert.True(Frames.RunUntil(() => heard[^1].status == EnumTimerStatus.EXPIRED, 150));
			Assert.Equal(0, heard[^1].remaining);
			Assert.False(timers.HasListener("egg"));
			Assert.Empty(Frames.Exceptions);

			store.PersistData();
			Frames.Reset();
			Services.LoadCore();
			timers = StartTimers();
			Assert.Equal(new[] { "egg", "idle" }, timers.GetTimerIDList().ToArray());
			Assert.Equal(EnumTimerStatus.EXPIRED, timers.GetTimer("egg").Status);
			Assert.InRange(timers.GetTimer("idle").Duration, 60, 60);
			timers.StopTimer("idle");
			Assert.Null(timers.GetTimer("idle"));
		}
	
		[Fact]
		public void CameraCountsAsStillHalfASecondAfterItStopsMoving()
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			camera.transform.position = new Vector3(0, 0, -10);
			var accelerometer = new GameObject("Accelerometer").AddComponent<Accelerometer>();
			Frames.Run(10); // a third of a second
			Assert.False(accelerometer.CameraConsideredStill);
			Frames.Run(6);
			Assert.True(accelerometer.CameraConsideredStill);

			camera.transform.position = new Vector3(1, 0, -10); // moving: the wait starts again
			Frames.Step();
			Assert.False(accelerometer.CameraConsideredStill);
			Frames.Acceleration = new Vector3(0.5f, 0, 0); // the device tilts while the camera rests
			Frames.Run(14);
			Assert.False(accelerometer.CameraConsideredStill);
			Assert.Equal(0.5f, accelerometer.CameraRestDelta.x);
			Frames.Run(2);
			Assert.True(accelerometer.CameraConsideredStill);
			Assert.Equal(0f, accelerometer.CameraRestDelta.x); // its new rest point
			Assert.Empty(Frames.Exceptions);
		}

		// the framework's start (as LorraVex.Init runs it): the core services, the version tracking
		static void InitApp(string version, GGMode mode = GGMode.PRODUCTION)
		{
			Application.version = version;
			GGApp.Init(new GGAppConfig("mergedragonsa", data => { }, (code, message) => { }, (key, payload) => { }, () => { }, () => { }, mode));
		}

		[Fact]
		public void AppVersionTrackerRecordsAVersionChange()
		{
			string version = Application.version;
			try
			{
				InitApp("1.0.0");
				Assert.Equal("1.0.0", GGAppVersionTracker.TrackData.LastTrackedVersion);
				int index = GGAppVersionTracker.TrackData.CurrentIndex, records = GGAppVersionTracker.TrackData.VersionChangeHistory.Count;

				Frames.Reset();
				InitApp("1.1.0"); // the next run is an update
				VersionTrackData data = GGAppVersionTracker.TrackData;
				Assert.Equal(("1.1.0", index + 1, records + 1), (data.LastTrackedVersion, data.CurrentIndex, data.VersionChangeHistory.Count));
				VersionChangeRecord update = data.VersionChangeHistory[^1];
				Assert.Equal((EnumAction.UPDATE, "1.0.0", "1.1.0", index + 1), (update.Action, update.FromVersion, update.ToVersion, update.Index));

				Frames.Reset();
				InitApp("1.1.0"); // the same version again: nothing new
				Assert.Equal(records + 1, GGAppVersionTracker.TrackData.VersionChangeHistory.Count);
			}
			finally { Application.version = version; }
		}
	}
}
