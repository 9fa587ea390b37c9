/*
 * Keeps values in an in-memory dictionary so the persistency module can run without a backend.
 * Every call runs its callback synchronously, before it returns, and the data lasts only as long
 * as the adapter instance. The namespaced overloads build keys the same way as the GameSparks
 * adapter.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.Persistency {
public class MockPersistencyRemoteAdapter : IPersistencyRemoteAdapter {

	public string Namespace { get; set; }

	/// <summary>
	/// Plain and namespaced calls share this one map, so writing "game_score" with a plain call
	/// sets the same entry as writing "score" in namespace "game".
	/// </summary>
	private Dictionary<string, string> _db;

	public MockPersistencyRemoteAdapter() {
		_db = new Dictionary<string, string>();
	}

	public void ClearData(string i_dataKey, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(_db == null) {
			i_onError(new GameBackendServiceException("Mock database is not initialized properly."));
			return;
		}
		// Clearing removes the entry, unlike the GameSparks adapter, which writes an empty string.
		// A later GetData then reports null, and removing a key that is not there does nothing.
		_db.Remove(_getNamespacedKey(i_dataKey, i_dataNamespace));
		i_onSuccess();
	}

	public void ClearData(string i_dataKey, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(_db == null) {
			i_onError(new GameBackendServiceException("Mock database is not initialized properly."));
			return;
		}
		_db.Remove(i_dataKey);
		i_onSuccess();
	}

	public void GetData(string i_dataKey, string dataNamespace, Action<string, string, string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(_db == null) {
			i_onError(new GameBackendServiceException("Mock database is not initialized properly."));
			return;
		}
		string namespacedDataKey = _getNamespacedKey(i_dataKey, dataNamespace);
		// A missing key is reported as a success with a null value, not as an error.
		if(_db.ContainsKey(namespacedDataKey)) {
			i_onSuccess(dataNamespace, i_dataKey, _db[namespacedDataKey]);
		} else {
			i_onSuccess(dataNamespace, i_dataKey, null);
		}
	}

	public void GetData(string i_dataKey, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(_db == null) {
			i_onError(new GameBackendServiceException("Mock database is not initialized properly."));
			return;
		}
		if(_db.ContainsKey(i_dataKey)) {
			i_onSuccess(i_dataKey, _db[i_dataKey]);
		} else {
			i_onSuccess(i_dataKey, null);
		}
	}

	public void SetData(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(_db == null) {
			i_onError(new GameBackendServiceException("Mock database is not initialized properly."));
			return;
		}
		_db[_getNamespacedKey(i_dataKey, i_dataNamespace)] = i_dataValue;
		i_onSuccess();
	}

	public void SetData(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(_db == null) {
			i_onError(new GameBackendServiceException("Mock database is not initialized properly."));
			return;
		}
		_db[i_dataKey] = i_dataValue;
		i_onSuccess();
	}

	/// <summary>
	/// A partial write here simply overwrites the whole stored value.
	/// </summary>
	public void SetDataPartially(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		SetData(i_dataKey, i_dataValue, i_dataNamespace, i_onSuccess, i_onError);
	}

	public void SetDataPartially(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		SetData(i_dataKey, i_dataValue, i_onSuccess, i_onError);
	}

	public void SyncDataWithFacebookAuth(string i_accessToken, Action<Dictionary<string, string>> i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(_db == null) {
			i_onError(new GameBackendServiceException("Mock database is not initialized properly."));
			return;
		}
		// The store itself is handed over, not a copy, so any change the caller makes to the
		// dictionary changes the stored data.
		i_onSuccess(_db);
	}

	private string _getNamespacedKey(string dataKey, string dataNamespace = null) {
		string n = dataNamespace ?? Namespace;
		if(n != null) {
			dataKey = n + "_" + dataKey;
		}

		return dataKey;
	}
}
}
