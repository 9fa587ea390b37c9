// Stand-in for the Unity engine: Time, advanced one fixed step per frame by Frames.Step.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		static double s_time, s_unscaled;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time = (float)(s_time += deltaTime);
			unscaledTime = realtimeSinceStartup = (float)(s_unscaled += step);
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
			s_time = s_unscaled = 0;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
