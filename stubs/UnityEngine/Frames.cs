// Stand-in for the Unity engine: the player loop. The host (player program, tests) drives it:
//   Frames.Step()            one frame: scene load, Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, Destroy
//   Frames.Run(n)            n frames;  Frames.RunUntil(cond, maxFrames) frames until cond() holds (true) or maxFrames pass (false)
//   Frames.Reset()           forget every object, coroutine, invoke, the time, input, PlayerPrefs cache: a fresh engine (settings stay)
//   Frames.Quit()            OnApplicationQuit, OnDisable/OnDestroy for every object, PlayerPrefs.Save, then Reset
//   Frames.Pause(bool)       sends OnApplicationPause(paused) to every active script
//   Frames.DeltaTime         seconds per frame (1/30 by default, fixed so runs repeat); Time.timeScale scales it
//   Frames.Exceptions        exceptions thrown by scripts called from the engine (they are logged and the frame goes on, as in Unity)
//   Frames.QuitRequested     set by Application.Quit
//   Frames.OnLoadScene       called with the scene name when SceneManager.LoadScene switches scenes, to create the new scene's objects
//   Frames.SceneNames        the build's scene list (a scene's buildIndex is its place there); SceneManager.SetFirstScene(name) names the first
//   Frames.Sync              the SynchronizationContext Step installs on its thread: awaits resume in the frame loop, as in Unity
//   Frames.Tap / Press / Move / Release / PressKey   input for the next frame (see Input.cs); Screen.width/height and Camera map screen to world
// Settings (what code sets wins, else the environment variable, else the default):
//   Frames.PersistentDataPath = Application.persistentDataPath: env UNITY_PERSISTENT_DATA_PATH, default ~/.unity-player/persistent
//   Frames.ResourcesPath, the folder Resources.Load reads: env UNITY_RESOURCES_PATH, default "Resources" beside the running assembly
//   Application.version: env UNITY_APP_VERSION, default 1.0.0
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Runs what async code posts (an await's continuation) on the frame loop's thread, once a frame.</summary>
	public sealed class FrameSyncContext : System.Threading.SynchronizationContext
	{
		readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> m_posted = new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();
		public override void Post(System.Threading.SendOrPostCallback d, object state) => m_posted.Enqueue((d, state));
		public override void Send(System.Threading.SendOrPostCallback d, object state) => d(state);
		internal void RunPosted()
		{
			for (int n = m_posted.Count; n > 0 && m_posted.TryDequeue(out var item); n--)
			{
				try { item.Item1(item.Item2); }
				catch (Exception e) { Frames.Report(e); }
			}
		}
	}

	public static class Frames
	{
		public static float DeltaTime = 1f / 30f;
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested;
		public static Action<string> OnLoadScene;
		public static string[] SceneNames = new string[0];
		public static string PersistentDataPath
		{
			get => s_dataPath ??= Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string e && e != ""
				? e : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-player", "persistent");
			set { s_dataPath = value; PlayerPrefs.s_prefs = null; }
		}
		public static string ResourcesPath
		{
			get => s_resPath ??= Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") is string e && e != ""
				? e : System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
			set { s_resPath = value; Resources.s_cache.Clear(); }
		}
		static string s_dataPath, s_resPath;

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		internal static bool s_buildingAsset;
		internal static string s_pendingScene;
		internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

		public static void Run(int n) { for (int i = 0; i < n; i++) Step(); }
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
			return condition();
		}

		public static FrameSyncContext Sync { get; private set; } = new FrameSyncContext();

		public static void Step()
		{
			if (System.Threading.SynchronizationContext.Current != Sync) System.Threading.SynchronizationContext.SetSynchronizationContext(Sync);
			Time.Advance(DeltaTime);
			Input.BeginFrame();
			if (s_pendingScene != null) SceneManagement.SceneManager.Switch();
			Networking.UnityWebRequest.AwaitPending(20);
			foreach (MonoBehaviour mb in Live()) if (!mb.m_started) { mb.m_started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in Live()) if (mb.m_started) Call(mb, "Update");
			foreach (Invocation inv in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(inv) || Time.time < inv.due) continue;
				if (inv.owner.m_destroyed) { s_invokes.Remove(inv); continue; }
				if (inv.rate > 0) inv.due += inv.rate; else s_invokes.Remove(inv);
				Call(inv.owner, inv.method);
			}
			Sync.RunPosted();
			Resume(false);
			foreach (MonoBehaviour mb in Live()) if (mb.m_started) Call(mb, "LateUpdate");
			Resume(true);
			while (s_destroyQueue.Count > 0)
			{
				Object o = s_destroyQueue[0];
				s_destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in s_objects) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }
			s_objects.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroyQueue.Clear(); Exceptions.Clear();
			s_pendingScene = null; QuitRequested = false; Sync = new FrameSyncContext(); // the old engine's awaits never resume
			Time.Reset(); Input.Reset(); Random.Reset(); Resources.s_cache.Clear();
			PlayerPrefs.s_prefs = null;
			SceneManagement.SceneManager.Reset();
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationQuit");
			foreach (GameObject go in s_objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			PlayerPrefs.Save();
			Reset();
		}

		public static void Pause(bool paused) { foreach (MonoBehaviour mb in Live()) Send(mb, "OnApplicationPause", paused); }

		public static void Tap(Vector3 screenPosition) => Input.Tap(screenPosition);
		public static void Press(Vector3 screenPosition) => Input.Press(screenPosition);
		public static void Release(Vector3 screenPosition) => Input.Release(screenPosition);
		public static void Move(Vector3 screenPosition) => Input.Move(screenPosition);
		public static void PressKey(KeyCode key) => Input.PressKey(key);
		public static Vector3 Acceleration { get => Input.acceleration; set => Input.s_acceleration = value; }

		// ---- scripts
		static List<MonoBehaviour> All()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects) foreach (Component c in go.m_components) if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}
		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (MonoBehaviour mb in All())
				if (!mb.m_destroyed && mb.m_enabled && mb.m_awoken && mb.m_gameObject.activeInHierarchy) yield return mb;
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		/// <summary>The most derived instance method of that name taking `args` parameters (-1: zero or one), private ones included.</summary>
		internal static MethodInfo Method(Type type, string name, int args)
		{
			if (s_methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && (args < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == args))
					{ found = m; break; }
			return s_methods[(type, name, args)] = found;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (Exception e) { Report(e); }
			return null;
		}
		internal static void Report(Exception e) { Exceptions.Add(e); Debug.LogException(e); }

		internal static void Call(MonoBehaviour mb, string name)
		{
			object r = Invoke(mb, Method(mb.GetType(), name, 0), null);
			if (r is IEnumerator e && !mb.m_destroyed) mb.StartCoroutine(e);
		}
		internal static bool Send(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Method(mb.GetType(), name, -1);
			if (m == null) return false;
			object r = Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
			if (r is IEnumerator e && !mb.m_destroyed) mb.StartCoroutine(e);
			return true;
		}

		/// <summary>A component joins an active GameObject: Awake, then OnEnable when enabled.</summary>
		internal static void Activate(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_destroyed) return;
			// scripts run on the engine's main thread from their Awake on (a scene built before the first frame too): their awaits resume in the frame loop
			if (System.Threading.SynchronizationContext.Current != Sync) System.Threading.SynchronizationContext.SetSynchronizationContext(Sync);
			if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		/// <summary>go's activeInHierarchy changed: walk the part of its tree that follows it.</summary>
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.m_asset) return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				if (nowActive) Activate(mb);
				else
				{
					if (mb.m_enabled && mb.m_awoken) Call(mb, "OnDisable");
					StopCoroutines(k => (object)k.m_owner == mb);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
				if (child.gameObject.m_active) ActiveChanged(child.gameObject, nowActive);
		}

		// ---- destroy
		internal static void Destroy(Object obj, bool now)
		{
			if (obj == null) return;
			if (now) DestroyNow(obj);
			else if (!obj.m_pendingDestroy) { obj.m_pendingDestroy = true; s_destroyQueue.Add(obj); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) ActiveChanged(go, false);
				Finish(go);
				go.transform.parent?.m_children.Remove(go.transform);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb && mb.m_awoken)
				{
					if (mb.m_enabled && mb.m_gameObject.activeInHierarchy) Call(mb, "OnDisable");
					Call(mb, "OnDestroy");
					Forget(mb);
				}
				c.m_gameObject.m_components.Remove(c);
				c.m_destroyed = true;
			}
			else if (!(obj is Component)) obj.m_destroyed = true;
		}

		static void Finish(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) { Call(mb, "OnDestroy"); Forget(mb); }
			foreach (Transform child in go.transform.m_children.ToArray()) Finish(child.gameObject);
			foreach (Component c in go.m_components) c.m_destroyed = true;
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		static void Forget(MonoBehaviour mb)
		{
			StopCoroutines(k => (object)k.m_owner == mb);
			s_invokes.RemoveAll(i => i.owner == (object)mb);
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = owner, m_root = routine, m_method = method };
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_coroutines.ToArray()) if (which(c)) { c.m_done = true; s_coroutines.Remove(c); }
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done || endOfFrame != (c.m_wait is WaitForEndOfFrame)) continue;
				bool ready = c.m_wait switch
				{
					WaitForSeconds _ => Time.time >= c.m_resumeAt,
					Coroutine other => other.m_done,
					AsyncOperation op => op.isDone,
					CustomYieldInstruction y => !y.keepWaiting,
					_ => endOfFrame || c.m_yieldFrame < Time.frameCount,
				};
				if (ready) Advance(c);
			}
		}

		static void Advance(Coroutine c)
		{
			while (c.m_stack.Count > 0 && !c.m_done)
			{
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); break; }
				if (!more) { c.m_stack.Pop(); continue; }
				object y = top.Current;
				c.m_wait = y;
				c.m_yieldFrame = Time.frameCount;
				switch (y)
				{
					case WaitForSeconds w: c.m_resumeAt = Time.time + w.m_seconds; return;
					case Coroutine other: if (other.m_done) continue; return;
					case AsyncOperation op: if (op.isDone) continue; return;
					case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; return;
					case IEnumerator nested: c.m_stack.Push(nested); continue;
					default: return;
				}
			}
			c.m_done = true;
			s_coroutines.Remove(c);
			foreach (Coroutine waiter in s_coroutines.ToArray()) if (waiter.m_wait == c && !waiter.m_done) Advance(waiter);
		}
	}
}
