// Stand-in for the Unity engine: ParticleSystem and its modules. No particles: it keeps its settings and whether it plays.
namespace UnityEngine
{
	public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant { get; set; }
			public float constantMin { get; set; }
			public float curveMultiplier { get; set; }
		}
		public struct MainModule
		{
			public float gravityModifierMultiplier { get; set; }
			public ParticleSystemScalingMode scalingMode { get; set; }
			public MinMaxCurve startSize { get; set; }
			public MinMaxCurve startSpeed { get; set; }
		}
		public struct ShapeModule
		{
			public bool enabled { get; set; }
			public float length { get; set; }
		}
		public struct VelocityOverLifetimeModule
		{
			public bool enabled { get; set; }
			public MinMaxCurve x { get; set; }
			public MinMaxCurve y { get; set; }
			public MinMaxCurve z { get; set; }
		}

		public MainModule main { get; set; }
		public ShapeModule shape { get; set; }
		public VelocityOverLifetimeModule velocityOverLifetime { get; set; }
		public float startSize { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() { }
		public void Emit(int count) { }
	}
}
