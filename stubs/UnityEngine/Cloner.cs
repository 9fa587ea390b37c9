// Stand-in for the Unity engine: what Instantiate does. It copies a GameObject tree with its components; each component's
// serialized fields (public or [SerializeField], of a type Unity serializes) are copied, arrays, lists and [Serializable]
// classes as new copies, references to objects inside the copied tree pointed at their copies, other references kept.
// Then the copy wakes up as a scene object would (Awake, OnEnable where active).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) { var copy = (Object)Clone(original); copy.name = original.name + "(Clone)"; return copy; }
			var map = new Dictionary<Object, Object>();
			bool building = Frames.s_buildingAsset;
			Frames.s_buildingAsset = false;
			GameObject root;
			try { root = Copy(source, map); }
			finally { Frames.s_buildingAsset = building; }
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
			root.name = source.name + "(Clone)";
			root.m_active = false;
			root.transform.SetParent(parent, worldPositionStays);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			root.SetActive(source.m_active);
			return map[original];
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, source.transform.GetType()) { layer = source.layer, tag = source.tag };
			go.m_active = source.m_active;
			Transform st = source.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (st is RectTransform sr && t is RectTransform r)
			{ r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; r.sizeDelta = sr.sizeDelta; }
			map[source] = go; map[st] = t;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go; copy.m_enabled = c.m_enabled;
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_children)
				if (!child.gameObject.m_destroyed) Copy(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		/// <summary>The fields Unity serializes on a type, base classes' included: public or [SerializeField] ones, and every field of a
		/// stand-in type (this assembly: the engine keeps their state), down to MonoBehaviour.</summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType))
						yield return f;
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true
				&& (t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine");
		}
		static bool Element(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t);

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(type)) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return v;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
					return na;
				case IList list when v.GetType().IsGenericType:
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object item in list) nl.Add(CopyValue(item, map, depth));
					return nl;
			}
			Type t = v.GetType();
			if (t.IsValueType || depth >= 10) return v;
			object copy = Activator.CreateInstance(t, true);
			CopyFields(v, copy, t, map, depth + 1);
			return copy;
		}

		static object Clone(object o) => typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
	}
}
