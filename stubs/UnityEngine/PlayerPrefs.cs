// Stand-in for the Unity engine: PlayerPrefs, kept in <persistentDataPath>/PlayerPrefs.json (read on first use, written by Save and at Frames.Quit).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
		internal static Store s_prefs;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Store Prefs => s_prefs ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

		public static int GetInt(string key, int defaultValue = 0) => Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Prefs.floats.TryGetValue(key, out float v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.strings.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetInt(string key, int value) { DeleteKey(key); Prefs.ints[key] = value; }
		public static void SetFloat(string key, float value) { DeleteKey(key); Prefs.floats[key] = value; }
		public static void SetString(string key, string value) { DeleteKey(key); Prefs.strings[key] = value; }
		public static bool HasKey(string key) => Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key);
		public static void DeleteKey(string key) { Prefs.ints.Remove(key); Prefs.floats.Remove(key); Prefs.strings.Remove(key); }
		public static void DeleteAll() => s_prefs = new Store();
		public static void Save()
		{
			if (s_prefs == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s_prefs));
		}
	}
}
