// Stand-in for the Unity engine: GameObject, a named node of the scene holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true, m_keepOnLoad, m_asset;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, typeof(Transform)) { }
		internal GameObject(string name, Type transformType)
		{
			this.name = name;
			m_asset = Frames.s_buildingAsset;
			m_transform = (Transform)Activator.CreateInstance(transformType, true);
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!m_asset) Frames.s_objects.Add(this);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => m_active;
		public bool activeInHierarchy => m_active && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			bool was = activeInHierarchy;
			m_active = value;
			if (was != activeInHierarchy) Frames.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(m_transform)) ReplaceTransform(type);
				return m_transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (!m_asset && activeInHierarchy) Frames.Activate(c);
			return c;
		}

		void ReplaceTransform(Type type)
		{
			Transform old = m_transform, t = (Transform)Activator.CreateInstance(type, true);
			t.m_gameObject = this;
			t.CopyFrom(old);
			m_components[0] = m_transform = t;
			old.m_destroyed = true;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Frames.s_objects)
				if (!go.m_destroyed && go.activeInHierarchy && (go.name == name || name.Contains('/') && go.transform.Path().EndsWith(name.TrimStart('/'))))
					return go;
			return null;
		}

		public T GetComponent<T>() => m_transform.GetComponent<T>();
		public Component GetComponent(Type type) => m_transform.GetComponent(type);
		public T[] GetComponents<T>() => m_transform.GetComponents<T>();
		public Component[] GetComponents(Type type) => m_transform.GetComponents(type);
		public T GetComponentInChildren<T>() => m_transform.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_transform.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_transform.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_transform.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_transform.SendMessage(methodName, value, options);
	}
}
