// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine owns (destroyed objects compare equal to null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal readonly int m_id = ++s_nextId;
		internal bool m_destroyed, m_pendingDestroy;
		string m_name;

		public virtual string name { get => m_name ?? ""; set => m_name = value; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = x is null || x.m_destroyed, yn = y is null || y.m_destroyed;
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => exists != null;
		public override bool Equals(object other) => other is null ? this == null : ReferenceEquals(this, other);
		public override int GetHashCode() => m_id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Frames.Destroy(obj, false);
		public static void DestroyImmediate(Object obj) => Frames.Destroy(obj, true);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Frames.s_objects.ToArray())
				if (!go.m_destroyed && go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in Frames.s_objects.ToArray())
				if (!go.m_destroyed && go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public static Object Instantiate(Object original) => Instantiate(original, null, false);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
			=> (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
			=> (T)Cloner.Instantiate(original, parent, true, position, rotation);
	}
}
