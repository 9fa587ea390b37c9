// Stand-in for the Unity engine: Input. No device: the host queues what a finger or key would do with Frames.Tap(screen point)
// (press in the next frame, release in the one after), Frames.Press / Frames.Move / Frames.Release (one per frame, in order;
// a move carries the pointer, held or not),
// Frames.PressKey(key) (GetKeyUp true in the next frame) and Frames.Acceleration. Screen points are pixels, origin bottom left.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static readonly Queue<(int kind, Vector3 pos, KeyCode key)> s_queue = new Queue<(int, Vector3, KeyCode)>();
		static readonly Dictionary<KeyCode, int> s_keyUp = new Dictionary<KeyCode, int>();
		static Vector3 s_mouse;
		static bool s_held;
		static int s_downFrame = -1;
		internal static Vector3 s_acceleration;

		public static Vector3 mousePosition => s_mouse;
		public static Vector3 acceleration => s_acceleration;
		public static bool GetMouseButtonDown(int button) => button == 0 && s_downFrame == Time.frameCount;
		public static bool GetMouseButton(int button) => button == 0 && s_held;
		public static bool GetKeyUp(KeyCode key) => s_keyUp.TryGetValue(key, out int f) && f == Time.frameCount;

		internal static void Tap(Vector3 pos) { Press(pos); Release(pos); }
		internal static void Press(Vector3 pos) => s_queue.Enqueue((0, pos, KeyCode.None));
		internal static void Release(Vector3 pos) => s_queue.Enqueue((1, pos, KeyCode.None));
		internal static void PressKey(KeyCode key) => s_queue.Enqueue((2, default, key));
		internal static void Move(Vector3 pos) => s_queue.Enqueue((3, pos, KeyCode.None));

		internal static void BeginFrame()
		{
			if (s_queue.Count == 0) return;
			var (kind, pos, key) = s_queue.Dequeue();
			if (kind == 2) { s_keyUp[key] = Time.frameCount; return; }
			s_mouse = pos;
			if (kind == 3) return;
			s_held = kind == 0;
			if (kind == 0) s_downFrame = Time.frameCount;
		}

		internal static void Reset()
		{
			s_queue.Clear(); s_keyUp.Clear();
			s_mouse = s_acceleration = default; s_held = false; s_downFrame = -1;
		}
	}
}
