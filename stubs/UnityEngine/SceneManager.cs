// Stand-in for the Unity engine: scenes. There are no scene files: LoadScene switches at the start of the next frame,
// destroying every object not kept by DontDestroyOnLoad, then Frames.OnLoadScene(name) lets the host create the new scene's objects,
// then sceneLoaded, activeSceneChanged and the OnLevelWasLoaded(buildIndex) message follow; buildIndex is the name's place in
// Frames.SceneNames (the host's build list), -1 when absent.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string m_name;
		internal int m_index;
		public string name => m_name;
		public int buildIndex => m_index;
	}

	public static class SceneManager
	{
		static Scene s_active;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene() => s_active;
		public static void LoadScene(string sceneName) => Frames.s_pendingScene = sceneName;

		/// <summary>Host hook: names the scene the host built first (no objects are destroyed).</summary>
		public static void SetFirstScene(string sceneName) => s_active = new Scene { m_name = sceneName, m_index = System.Array.IndexOf(Frames.SceneNames, sceneName) };

		internal static void Reset() => s_active = default;

		internal static void Switch()
		{
			string name = Frames.s_pendingScene;
			Frames.s_pendingScene = null;
			foreach (GameObject go in Frames.s_objects.ToArray())
				if (!go.m_destroyed && go.transform.parent == null && !go.m_keepOnLoad) Frames.DestroyNow(go);
			Scene old = s_active;
			s_active = new Scene { m_name = name, m_index = System.Array.IndexOf(Frames.SceneNames, name) };
			Frames.OnLoadScene?.Invoke(name);
			sceneLoaded?.Invoke(s_active, LoadSceneMode.Single);
			activeSceneChanged?.Invoke(old, s_active);
			foreach (GameObject go in Frames.s_objects.ToArray())
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Frames.Send(mb, "OnLevelWasLoaded", s_active.m_index);
		}
	}
}
