using System;

namespace BrataRen.Framework.Services.Database {
	// The game's key-value store, kept on disk (see PersistencyService).
	public interface IPersistencyService {
		bool HasKey(string key);
		bool GetBool(string key, bool defaultValue = false);
		int GetInt(string key, int defaultValue = 0);
		long GetLong(string key, long defaultValue = 0);
		float GetFloat(string key, float defaultValue = 0f);
		string GetString(string key, string defaultValue = null);
		void SetBool(string key, bool value, bool async = false);
		void SetInt(string key, int value, bool async = false);
		void SetFloat(string key, float value, bool async = false);
		void SetString(string key, string value, bool async = false);
		void Remove(string key);
		void DeleteAll();
		void PersistData();
		void AddListener<T>(string key, Action<object, object> listener);
	}
}
