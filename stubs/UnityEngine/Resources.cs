// Stand-in for the Unity engine: Resources, loading from the game's resource folder (Frames.ResourcesPath: env UNITY_RESOURCES_PATH,
// or set by the host; default "Resources" beside the running assembly, where the game's build copies src/Resources).
// Paths are looked up as Unity does: relative to that folder, without extension, letters' case ignored.
//   TextAsset   any file "<path>.<ext>" (its text)
//   GameObject  a prefab description "<path>.prefab.json" (below); a component type loads the prefab and answers its component
//   art         Sprite, Texture2D, AudioClip, Material, fonts, …: a blank placeholder named after the path
// Prefab description (.prefab.json), one object per GameObject, every key optional:
//   { "name": "Root", "active": true, "layer": 5, "tag": "Untagged",
//     "position": [x, y, z], "rotation": [x, y, z] (Euler degrees), "scale": [x, y, z]      (local values)
//     "components": [ { "type": "UILabel" (class name or full name, found among the loaded assemblies), "enabled": true,
//                       "fields": { "<field or settable property>": <value>, … } } ],
//     "children": [ { …the same shape… } ] }
// Values: a JSON number, string or bool for a field of that kind (an enum by name or number); an array for an array or a List,
// or for a struct (its fields in order: [x, y, z], [r, g, b, a], …); an object for a struct or [Serializable] class, field by field;
// { "ref": "Child/Grandchild" } an object of this prefab by its path below the root ("" = the root): the GameObject, or its
// component of the field's type, or { "ref": "…", "component": "TypeName" } that component; { "resource": "path" } Resources.Load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
		static readonly Type[] s_art = { typeof(Sprite), typeof(Texture), typeof(AudioClip), typeof(Material), typeof(Shader) };

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest { m_asset = Load(path), m_done = true };

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (s_cache.TryGetValue((path, type), out Object hit) && hit != null) return hit;
			Object result = null;
			string prefab = Find(path, ".prefab.json");
			if (prefab != null && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
			{
				GameObject go = s_cache.TryGetValue((path, typeof(GameObject)), out Object g) && g != null ? (GameObject)g : Prefab(prefab, path);
				s_cache[(path, typeof(GameObject))] = go;
				result = type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
			}
			else if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = Find(path, null);
				if (file != null) result = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			else if (s_art.Any(t => t.IsAssignableFrom(type)) || (!type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
			{
				result = (Object)Activator.CreateInstance(type, true);
				result.name = Path.GetFileName(path);
			}
			return s_cache[(path, type)] = result;
		}

		/// <summary>The file for a resource path: with that suffix, or (suffix null) with any one extension other than .prefab.json.</summary>
		static string Find(string path, string suffix)
		{
			string dir = Frames.ResourcesPath;
			string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (!Directory.Exists(dir)) return null;
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null) return null;
			}
			if (!Directory.Exists(dir) || parts.Length == 0) return null;
			string last = parts[^1];
			return Directory.GetFiles(dir).Where(f => suffix != null
					? string.Equals(Path.GetFileName(f), last + suffix, StringComparison.OrdinalIgnoreCase)
					: !f.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
		}

		// ---- prefabs
		static Dictionary<string, Type> s_types;
		internal static Type ComponentType(string name)
		{
			if (s_types == null || !s_types.ContainsKey(name))
			{
				s_types = new Dictionary<string, Type>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in types)
						if (typeof(Component).IsAssignableFrom(t)) { s_types.TryAdd(t.FullName, t); s_types.TryAdd(t.Name, t); }
				}
			}
			return s_types.TryGetValue(name, out Type found) ? found : throw new ArgumentException("No component type named " + name);
		}

		static GameObject Prefab(string file, string path)
		{
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			var fills = new List<(Component, JsonElement)>();
			bool building = Frames.s_buildingAsset;
			Frames.s_buildingAsset = true;
			try
			{
				GameObject root = Build(doc.RootElement, Path.GetFileName(path), null, fills);
				foreach (var (c, fields) in fills)
					foreach (JsonProperty p in fields.EnumerateObject()) Set(c, p.Name, p.Value, root);
				return root;
			}
			finally { Frames.s_buildingAsset = building; }
		}

		static GameObject Build(JsonElement e, string name, Transform parent, List<(Component, JsonElement)> fills)
		{
			var go = new GameObject(Str(e, "name") ?? name);
			go.transform.SetParent(parent, false);
			if (e.TryGetProperty("active", out JsonElement v)) go.m_active = v.GetBoolean();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (Str(e, "tag") is string tag) go.tag = tag;
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Value(v, typeof(Vector3), null);
			if (e.TryGetProperty("rotation", out v)) go.transform.localEulerAngles = (Vector3)Value(v, typeof(Vector3), null);
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Value(v, typeof(Vector3), null);
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement ce in v.EnumerateArray())
				{
					Component c = go.AddComponent(ComponentType(Str(ce, "type")));
					if (ce.TryGetProperty("enabled", out JsonElement en)) c.m_enabled = en.GetBoolean();
					if (ce.TryGetProperty("fields", out JsonElement f)) fills.Add((c, f));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray()) Build(child, "GameObject", go.transform, fills);
			return go;
		}

		static string Str(JsonElement e, string key) => e.TryGetProperty(key, out JsonElement v) ? v.GetString() : null;

		static void Set(object target, string member, JsonElement value, GameObject root)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				if (t.GetField(member, all) is FieldInfo f) { f.SetValue(target, Value(value, f.FieldType, root)); return; }
				if (t.GetProperty(member, all) is PropertyInfo p && p.CanWrite) { p.SetValue(target, Value(value, p.PropertyType, root)); return; }
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + member);
		}

		static object Value(JsonElement v, Type type, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("ref", out JsonElement r))
			{
				Transform t = root.transform;
				foreach (string part in r.GetString().Split('/', StringSplitOptions.RemoveEmptyEntries))
					t = t.m_children.First(c => c.name == part);
				if (Str(v, "component") is string ct) return t.GetComponent(ComponentType(ct));
				return type == typeof(GameObject) ? t.gameObject : t.GetComponent(type);
			}
			if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("resource", out r)) return Load(r.GetString(), type);
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
			if (v.ValueKind == JsonValueKind.Array)
			{
				if (type.IsArray)
				{
					Array a = Array.CreateInstance(type.GetElementType(), v.GetArrayLength());
					int i = 0;
					foreach (JsonElement item in v.EnumerateArray()) a.SetValue(Value(item, type.GetElementType(), root), i++);
					return a;
				}
				if (typeof(IList).IsAssignableFrom(type))
				{
					var list = (IList)Activator.CreateInstance(type);
					foreach (JsonElement item in v.EnumerateArray()) list.Add(Value(item, type.GetGenericArguments()[0], root));
					return list;
				}
				object s = Activator.CreateInstance(type);
				FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				int k = 0;
				foreach (JsonElement item in v.EnumerateArray()) fields[k].SetValue(s, Value(item, fields[k++].FieldType, root));
				return s;
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				object o = Activator.CreateInstance(type, true);
				foreach (JsonProperty p in v.EnumerateObject()) Set(o, p.Name, p.Value, root);
				return o;
			}
			if (v.ValueKind == JsonValueKind.String) return type == typeof(string) || type == typeof(object) ? v.GetString() : Convert.ChangeType(v.GetString(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) return v.GetBoolean();
			object n = type != typeof(float) && type != typeof(double) && v.TryGetInt64(out long l) ? l : v.GetDouble();
			return Convert.ChangeType(n, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
