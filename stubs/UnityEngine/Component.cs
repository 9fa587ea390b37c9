// Stand-in for the Unity engine: Component and Behaviour, the parts attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_enabled = true, m_awoken, m_started;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.transform;
		public override string name { get => m_gameObject?.name ?? base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }

		public T GetComponent<T>()
		{
			foreach (Component c in m_gameObject.m_components) if (c is T t) return t;
			return default;
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_gameObject.m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_gameObject.m_components) if (c is T t) list.Add(t);
			return list.ToArray();
		}
		public Component[] GetComponents(Type type) => m_gameObject.m_components.FindAll(type.IsInstanceOfType).ToArray();

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(transform, includeInactive, list, true);
			return list.ToArray();
		}
		// the object it is called on is always searched; its children only when active, or with includeInactive
		static void Collect<T>(Transform t, bool includeInactive, List<T> list, bool self = false)
		{
			if (!includeInactive && !self && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.m_components) if (c is T x) list.Add(x);
			foreach (Transform child in t.m_children.ToArray()) Collect(child, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.m_components) if (c is T x) return x;
			return default;
		}

		/// <summary>Calls the method of that name on every MonoBehaviour of this GameObject.</summary>
		public void SendMessage(string methodName) => SendMessage(methodName, null);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in m_gameObject.m_components.ToArray())
				if (c is MonoBehaviour mb && Frames.Send(mb, methodName, value)) found = true;
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Behaviour : Component
	{
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb && !m_gameObject.m_asset && m_gameObject.activeInHierarchy && m_awoken)
					Frames.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
	}
}
