// Stand-in for the Unity engine: Random, seeded the same at every engine start so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random(1);
		internal static void Reset() => s_random = new System.Random(1);
		public static float value => (float)s_random.NextDouble();
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_random.NextDouble() * (maxInclusive - minInclusive);
		public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_random.Next(minInclusive, maxExclusive);
	}
}
