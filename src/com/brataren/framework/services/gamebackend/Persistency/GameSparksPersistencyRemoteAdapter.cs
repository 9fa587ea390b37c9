/*
 * Stores string values for the signed-in player on GameSparks by sending LogEventRequest events
 * (getGameData, setGameData, setGameDataPartially, syncDataWithFacebookAuth), each carrying the
 * player's user ID. Before any request is sent, the code checks GS.Authenticated and then looks up
 * the user ID through the user service. If either step fails, the error callback runs at once and
 * nothing is sent. Results come back through the Send callback, and data is read from the
 * response's script data under result.data. The namespaced overloads put a namespace prefix on the
 * key and then follow the same path as the plain ones.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Services.GameBackend.Persistency {

public class GameSparksPersistencyRemoteAdapter : IPersistencyRemoteAdapter {

	/// <summary>
	/// Fallback prefix used by the namespaced overloads when their namespace argument is null; the
	/// plain overloads never read it.
	/// </summary>
	public string Namespace { get; set; }

	public GameSparksPersistencyRemoteAdapter() {}

	/// <summary>
	/// Clearing writes an empty string through the unprefixed SetData, so the key stays on the
	/// backend with an empty value instead of being removed.
	/// </summary>
	public void ClearData(string i_dataKey, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {

		SetData(i_dataKey, string.Empty, i_onSuccess, i_onError);
	}

	public void ClearData(string i_dataKey, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {

		SetData(i_dataKey, string.Empty, i_dataNamespace, i_onSuccess, i_onError);
	}

	public void GetData(string i_dataKey, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(!GS.Authenticated) {
			i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
			return;
		}
		// The ID is null both when the lookup throws and when the user service returns null;
		// either way no request goes out.
		string servogramUserID = _getServogramUserID();
		if(servogramUserID == null) {
			i_onError(new GameBackendServiceException("Failed to get data for " + i_dataKey + ", because Servogram User ID could not be get from the user service."));
			return;
		}
		// The key is sent as given, and the value is expected in the response at result.data under
		// that same key.
		new LogEventRequest().SetEventKey("getGameData").SetEventAttribute("servogramUserID", servogramUserID).SetEventAttribute("dataKey", i_dataKey).Send((LogEventResponse response) => {
				if(!response.HasErrors) {
					try {
						string retval = response.ScriptData.GetGSData("result").GetGSData("data").GetString(i_dataKey);
						i_onSuccess(i_dataKey, retval);
					} catch(Exception ex) {
						i_onError(new GameBackendServiceException("Could not read response of GetData. Error details: " + ex.Message));
					}
				} else {
					// The raw errors JSON is passed as a second argument so callers can inspect
					// more than the message.
					i_onError(new GameBackendServiceException("Could not get game data for " + i_dataKey + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
				}
			});
	}

	public void GetData(string i_dataKey, string dataNamespace, Action<string, string, string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(!GS.Authenticated) {
			i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
			return;
		}
		string servogramUserID = _getServogramUserID();
		if(servogramUserID == null) {
			i_onError(new GameBackendServiceException("Failed to get data for " + i_dataKey + ", because Servogram User ID could not be get from the user service."));
			return;
		}
		LogEventRequest request = new LogEventRequest();
		// Example: key "score" in namespace "save1" becomes "save1_score"; with a null namespace
		// and Namespace set to "game", it becomes "game_score".
		string namespacedDataKey = _getNamespacedKey(i_dataKey, dataNamespace);
		request.SetEventKey("getGameData").SetEventAttribute("servogramUserID", servogramUserID).SetEventAttribute("dataKey", namespacedDataKey).Send((LogEventResponse response) => {
				if(!response.HasErrors) {
					try {
						// The response is read under the prefixed key, but the callback gets the
						// caller's namespace and unprefixed key so it can match the result to its
						// request.
						string retval = response.ScriptData.GetGSData("result").GetGSData("data").GetString(namespacedDataKey);
						i_onSuccess(dataNamespace, i_dataKey, retval);
					} catch(Exception ex) {
						i_onError(new GameBackendServiceException("Could not read response of GetData. Error details: " + ex.Message));
					}
				} else {
					i_onError(new GameBackendServiceException("Could not get game data for " + namespacedDataKey + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
				}
			});
	}

	public void SetData(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(!GS.Authenticated) {
			i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
			return;
		}
		string servogramUserID = _getServogramUserID();
		if(servogramUserID == null) {
			i_onError(new GameBackendServiceException("Failed to set data for " + i_dataKey + ", because Servogram User ID could not be get from the user service."));
			return;
		}
		new LogEventRequest().SetEventKey("setGameData").SetEventAttribute("servogramUserID", servogramUserID).SetEventAttribute("dataKey", i_dataKey).SetEventAttribute("dataValue", i_dataValue).Send((LogEventResponse response) => {
				if(!response.HasErrors) {
					i_onSuccess();
				} else {
					i_onError(new GameBackendServiceException("Could not set game data for " + i_dataKey + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
				}
			});
	}

	public void SetData(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		// Only the prefix is added here; the plain SetData then does the authentication check, the
		// user ID lookup and the request.
		i_dataKey = _getNamespacedKey(i_dataKey, i_dataNamespace);
		SetData(i_dataKey, i_dataValue, i_onSuccess, i_onError);
	}

	/// <summary>
	/// Same checks and error handling as SetData, but the event sent is setGameDataPartially
	/// instead of setGameData.
	/// </summary>
	public void SetDataPartially(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(!GS.Authenticated) {
			i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
			return;
		}
		string servogramUserID = _getServogramUserID();
		if(servogramUserID == null) {
			i_onError(new GameBackendServiceException("Failed to set data partially for " + i_dataKey + ", because Servogram User ID could not be get from the user service."));
			return;
		}
		new LogEventRequest().SetEventKey("setGameDataPartially").SetEventAttribute("servogramUserID", servogramUserID).SetEventAttribute("dataKey", i_dataKey).SetEventAttribute("dataValue", i_dataValue).Send((LogEventResponse response) => {
				if(!response.HasErrors) {
					i_onSuccess();
				} else {
					i_onError(new GameBackendServiceException("Could not set game data for " + i_dataKey + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
				}
			});
	}

	public void SetDataPartially(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
		i_dataKey = _getNamespacedKey(i_dataKey, i_dataNamespace);
		SetDataPartially(i_dataKey, i_dataValue, i_onSuccess, i_onError);
	}

	public void SyncDataWithFacebookAuth(string i_accessToken, Action<Dictionary<string, string>> i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(!GS.Authenticated) {
			i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
			return;
		}
		string servogramUserID = _getServogramUserID();
		if(servogramUserID == null) {
			i_onError(new GameBackendServiceException("Failed to sync data using Facebook Authentication, because Servogram User ID could not be get from the user service."));
			return;
		}
		new LogEventRequest().SetEventKey("syncDataWithFacebookAuth").SetEventAttribute("servogramUserID", servogramUserID).SetEventAttribute("accessToken", i_accessToken).Send((LogEventResponse response) => {
				if(!response.HasErrors) {
					try {
						// Each entry of result.data is copied into a string dictionary through
						// ToString, so non-string values reach the caller in their string form.
						IDictionary<string,object> baseResultData = response.ScriptData.GetGSData("result").GetGSData("data").BaseData;
			
						Dictionary<string, string> resultData = new Dictionary<string, string>();
						foreach(KeyValuePair<string, object> resultDataPair in baseResultData) {
							resultData[resultDataPair.Key] = resultDataPair.Value.ToString();
						}
						i_onSuccess(resultData);
					} catch(Exception ex) {
						GameBackendService.Log("Could not parse response data. Error details: " + ex.Message); 
						i_onSuccess(new Dictionary<string, string>());
					}
				} else {
					i_onError(new GameBackendServiceException("Could not sync game data using Facebook Authentication. Error details: " + response.Errors.JSON, response.Errors.JSON));
				}
			});
	}

	/// <summary>
	/// Looks up the user service through the service locator on each call. Any exception is logged
	/// and turned into null, and every caller treats null as a failure.
	/// </summary>
	private string _getServogramUserID() {
		try {
			return ServiceLocator.Instance.GetService<IUserService>().GetUserID();
		} catch(Exception ex) {
			GameBackendService.Log("Could not get the Servogram User ID from the UserService. Error details: " + ex.Message); 
		}
		return null;
	}

	/// <summary>
	/// Uses the explicit namespace if one is given, otherwise the Namespace property, and joins it
	/// to the key with an underscore. If both are null, the key comes back unchanged.
	/// </summary>
	private string _getNamespacedKey(string dataKey, string dataNamespace = null) {
		string n = dataNamespace ?? Namespace;
		if(n != null) {
			dataKey = n + "_" + dataKey;
		}

		return dataKey;
	}
}
}
