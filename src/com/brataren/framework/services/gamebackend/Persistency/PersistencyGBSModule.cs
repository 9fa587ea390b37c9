/*
 * Exposes persistency operations to the game backend service as a module with a lifecycle,
 * forwarding each call to a remote adapter. Awake picks the adapter from the "gameBackendAdapter"
 * setting under "ctx/gamebackend". Start only marks the module as started, and Destroy drops the
 * adapter. Each data operation first checks that an adapter is set, then that the authentication
 * module reports a signed-in user, and only then delegates. So a data call made before Awake or
 * after Destroy gets an error callback rather than an exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.GameBackend.Persistency {

public class PersistencyGBSModule : AbstractGameBackendServiceModule {

	/// <summary>
	/// Null until Awake and again after Destroy; the data operations check for this, but the
	/// Namespace property does not.
	/// </summary>
	private IPersistencyRemoteAdapter adapter;

	public PersistencyGBSModule() {}

	public override void Awake() {

		// Get specified adapter for Persistency module
		object adapterType = Framework.Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter");
		// A setting that is not a string becomes null through the as cast, and the factory then
		// falls back to the mock adapter.
		adapter = PersistencyRemoteAdapterFactory.GetPersistencyAdapter(adapterType as string);
		status = EnumModuleStatus.AWAKE;
		if(logger != null) {
			logger.Info("GameBackendService Persistency module is awake!");
		}
	}
	
	public override void Start() {
		// Start does no setup of its own; the adapter is created in Awake, so Awake has to run
		// first.
		status = EnumModuleStatus.STARTED;
		if(logger != null) {
			logger.Info("GameBackendService Persistency module is started!");
		}
	}

	public override void Destroy() {
		// With the adapter dropped, every later data call fails with the adapter-not-set error
		// instead of reaching a backend.
		adapter = null;
		status = EnumModuleStatus.DESTROYED;
		if(logger != null) {
			logger.Info("GameBackendService Persistency module is destroyed!");
		}
	}


	/// <summary>
	/// Reads and writes the adapter's Namespace directly with no null check, so using it before
	/// Awake or after Destroy throws a NullReferenceException. The value set here is the fallback
	/// prefix the namespaced overloads use when their namespace argument is null.
	/// </summary>
	public string Namespace {
		get {
			return adapter.Namespace;
		}
		set {			
			adapter.Namespace = value;
		}
	}


	public void ClearData(string i_dataKey, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError){

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			adapter.ClearData(i_dataKey, i_dataNamespace, i_onSuccess, i_onError);
		}
	}

	public void ClearData(string i_dataKey, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			adapter.ClearData(i_dataKey, i_onSuccess, i_onError);
		}
	}

	public void GetData(string i_dataKey, string i_dataNamespace, Action<string, string, string> i_onSuccess, Action<GameBackendServiceException> i_onError){

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			adapter.GetData(i_dataKey, i_dataNamespace, i_onSuccess, i_onError);
		}
	}

	/// <summary>
	/// The two-argument overloads pass the key through unprefixed; the Namespace property is not
	/// applied to them.
	/// </summary>
	public void GetData(string i_dataKey, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError) {

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			adapter.GetData(i_dataKey, i_onSuccess, i_onError);
		}
	}

	public void SetData(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError){

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			adapter.SetData(i_dataKey, i_dataValue, i_dataNamespace, i_onSuccess, i_onError);
		}
	}

	public void SetData(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			adapter.SetData(i_dataKey ,i_dataValue, i_onSuccess, i_onError);
		}
	}

	public void SetDataPartially(string i_dataKey, string i_dataValue, string dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError){

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			// Whether a partial write merges or overwrites depends on the adapter; the mock
			// adapter overwrites the whole value.
			adapter.SetDataPartially(i_dataKey, i_dataValue, dataNamespace, i_onSuccess, i_onError);
		}
	}

	public void SetDataPartially(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError){

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			adapter.SetDataPartially(i_dataKey, i_dataValue, i_onSuccess, i_onError);
		}
	}

	/// <summary>
	/// Passes the access token unchanged to the adapter. The GameSparks adapter sends it to the
	/// backend, while the mock returns its whole store.
	/// </summary>
	public void SyncDataWithFacebookAuth(string i_accessToken, Action<Dictionary<string, string>> i_onSuccess, Action<GameBackendServiceException> i_onError) {

		if(adapter == null) {
			i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
		} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
			i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
		} else {
			adapter.SyncDataWithFacebookAuth(i_accessToken, i_onSuccess, i_onError);
		}
	}
}
}
