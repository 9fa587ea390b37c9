// Stand-in for the Unity engine: UnityEngine.Assertions and UnityEngine.Profiling, imported by some scripts.
namespace UnityEngine.Assertions
{
	public static class Assert { }
}

namespace UnityEngine.Profiling
{
	public static class Profiler { }
}
