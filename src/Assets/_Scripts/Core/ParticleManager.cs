using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looping particle effects that stay until removed (e.g. the dying level's): one per effect and key.
/// </summary>
public static class ParticleManager
{
	private static readonly Dictionary<string, GameObject> s_looped = new Dictionary<string, GameObject>();

	public static void AddLoopedParticlesAt(string prefabName, Vector3 position, string key)
	{
		GameObject existing;
		if (s_looped.TryGetValue(prefabName + "|" + key, out existing) && existing != null)
			return;
		s_looped[prefabName + "|" + key] = Globals.CreateFromPrefabAt(prefabName, position);
	}

	// Not immediately: the particles stop emitting and their object goes once they have had time to fade.
	public static void RemoveLoopedParticlesFrom(string prefabName, string key, bool immediately)
	{
		GameObject particles;
		if (!s_looped.TryGetValue(prefabName + "|" + key, out particles))
			return;
		s_looped.Remove(prefabName + "|" + key);
		if (particles == null)
			return;

		if (immediately)
		{
			Object.Destroy(particles);
			return;
		}
		foreach (ParticleSystem system in particles.GetComponentsInChildren<ParticleSystem>())
			system.Stop();
		Singleton<Globals>.Instance.WaitThenDo(2f, () => { if (particles != null) Object.Destroy(particles); }, true);
	}

	public static void SceneChangeCleanup()
	{
		s_looped.Clear();
	}
}
