using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Database {
	// IPersistencyService kept as a JSON file under Application.persistentDataPath, so values live across runs.
	// Every Set writes the file: at once, or on a worker thread when the caller passes async.
	public class PersistencyService : IPersistencyService, IService {
		public const string FileName = "persistency.json";

		private readonly object _lock = new object();
		private readonly Dictionary<string, List<Action<object, object>>> _listeners = new Dictionary<string, List<Action<object, object>>>();
		private Dictionary<string, string> _values;

		// the file it was read from: a write (even a late async one) goes back to it
		private readonly string FilePath = Path.Combine(Application.persistentDataPath, FileName);

		public PersistencyService() {
			try {
				_values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null;
			}
			catch (Exception e) {
				Debug.LogException(e);
			}
			if (_values == null) {
				_values = new Dictionary<string, string>();
			}
		}

		public void Awake() {
		}

		public void Start() {
		}

		public void Destroy() {
			PersistData();
		}

		public bool HasKey(string key) {
			lock (_lock) {
				return _values.ContainsKey(key);
			}
		}

		private string Get(string key) {
			lock (_lock) {
				string value;
				return _values.TryGetValue(key, out value) ? value : null;
			}
		}

		public bool GetBool(string key, bool defaultValue = false) {
			bool result;
			return bool.TryParse(Get(key), out result) ? result : defaultValue;
		}

		public int GetInt(string key, int defaultValue = 0) {
			int result;
			return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public long GetLong(string key, long defaultValue = 0) {
			long result;
			return long.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public float GetFloat(string key, float defaultValue = 0f) {
			float result;
			return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public string GetString(string key, string defaultValue = null) {
			return Get(key) ?? defaultValue;
		}

		public void SetBool(string key, bool value, bool async = false) {
			Set(key, value.ToString(), value, async);
		}

		public void SetInt(string key, int value, bool async = false) {
			Set(key, value.ToString(CultureInfo.InvariantCulture), value, async);
		}

		public void SetFloat(string key, float value, bool async = false) {
			Set(key, value.ToString("R", CultureInfo.InvariantCulture), value, async);
		}

		public void SetString(string key, string value, bool async = false) {
			Set(key, value, value, async);
		}

		private void Set(string key, string text, object value, bool async) {
			List<Action<object, object>> listeners;
			lock (_lock) {
				_values[key] = text;
				_listeners.TryGetValue(key, out listeners);
				listeners = listeners != null ? new List<Action<object, object>>(listeners) : null;
			}
			Save(async);
			if (listeners != null) {
				foreach (Action<object, object> listener in listeners) {
					listener(key, value);
				}
			}
		}

		public void Remove(string key) {
			lock (_lock) {
				_values.Remove(key);
			}
			Save(false);
		}

		public void DeleteAll() {
			lock (_lock) {
				_values.Clear();
			}
			Save(false);
		}

		public void PersistData() {
			Save(false);
		}

		public void AddListener<T>(string key, Action<object, object> listener) {
			lock (_lock) {
				if (!_listeners.ContainsKey(key)) {
					_listeners[key] = new List<Action<object, object>>();
				}
				_listeners[key].Add(listener);
			}
		}

		private void Save(bool async) {
			if (async) {
				Task.Run(() => Write());
			}
			else {
				Write();
			}
		}

		private void Write() {
			try {
				lock (_lock) {
					Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
					// written aside, then put in place: a reader (the next run) never finds it half written by a late async write
					string written = FilePath + "." + Guid.NewGuid().ToString("N");
					File.WriteAllText(written, JsonConvert.SerializeObject(_values));
					File.Move(written, FilePath, true);
				}
			}
			catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}
}
