// Stand-in for the Unity engine: JsonUtility. Like Unity it writes and reads the serialized fields (public or [SerializeField],
// of serializable types) of a class or struct, nested [Serializable] classes, arrays and lists; enums as numbers; properties and dictionaries are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			using var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream)) Write(w, obj, obj.GetType(), 0);
			return System.Text.Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default;
			using JsonDocument doc = JsonDocument.Parse(json);
			return (T)Read(doc.RootElement, typeof(T), null);
		}

		static void Write(Utf8JsonWriter w, object v, Type t, int depth)
		{
			switch (v)
			{
				case null when t == typeof(string): w.WriteStringValue(""); return;
				case null: w.WriteNullValue(); return;
				case string s: w.WriteStringValue(s); return;
				case bool b: w.WriteBooleanValue(b); return;
				case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); return;
				case float f: w.WriteNumberValue(f); return;
				case double d: w.WriteNumberValue(d); return;
				case char c: w.WriteStringValue(c.ToString()); return;
				case Object o: w.WriteStartObject(); w.WriteNumber("instanceID", o.m_id); w.WriteEndObject(); return;
				case IList list:
					w.WriteStartArray();
					Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					foreach (object item in list) Write(w, item, et, depth);
					w.WriteEndArray();
					return;
			}
			if (v.GetType().IsPrimitive) { w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			w.WriteStartObject();
			if (depth < 10)
				foreach (FieldInfo f in Cloner.SerializedFields(v.GetType()))
				{
					w.WritePropertyName(f.Name);
					Write(w, f.GetValue(v), f.FieldType, depth + 1);
				}
			w.WriteEndObject();
		}

		static object Read(JsonElement e, Type t, object into)
		{
			if (e.ValueKind == JsonValueKind.Null) return t == typeof(string) || !t.IsValueType ? null : Activator.CreateInstance(t);
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t == typeof(bool)) return e.GetBoolean();
			if (t.IsEnum) return Enum.ToObject(t, e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : e.GetInt64());
			if (t.IsPrimitive) return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText(), t, CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(t)) return null;
			if (t.IsArray || typeof(IList).IsAssignableFrom(t))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) items.Add(Read(item, et, null));
				if (t.IsArray) { Array a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in items) list.Add(item);
				return list;
			}
			object obj = into ?? Activator.CreateInstance(t, true);
			foreach (FieldInfo f in Cloner.SerializedFields(t))
				if (e.TryGetProperty(f.Name, out JsonElement fe)) f.SetValue(obj, Read(fe, f.FieldType, null));
			return obj;
		}
	}
}
