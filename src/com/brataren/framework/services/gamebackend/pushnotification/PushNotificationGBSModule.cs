/*
 * Wraps a push notification adapter as a game backend service module. Awake builds the adapter
 * from the same "gameBackendAdapter" setting the persistency module reads, Start only marks the
 * module as started, and Destroy drops the adapter. RegisterClient reports an error through the
 * callback when no adapter is set or the authentication module reports no signed-in user;
 * otherwise it delegates to the adapter.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.Services.GameBackend.PushNotification {
	public class PushNotificationGBSModule : AbstractGameBackendServiceModule {

		private IPushNotificationRemoteAdapter adapter;

		public PushNotificationGBSModule() {}

		public override void Awake() {

			// Get specified adapter for PushNotification module
			object adapterType = Framework.Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter");
			adapter = PushNotificationRemoteAdapterFactory.GetPushNotificationAdapter(adapterType as string);
			status = EnumModuleStatus.AWAKE;
			if(logger != null) {
				logger.Info("GameBackendService PushNotification module is awake!");
			}
		}
		
		public override void Start() {
			status = EnumModuleStatus.STARTED;
			if(logger != null) {
				logger.Info("GameBackendService PushNotification module is started!");
			}
		}

		public override void Destroy() {
			// After this, RegisterClient reports the adapter-not-set error.
			adapter = null;
			status = EnumModuleStatus.DESTROYED;
			if(logger != null) {
				logger.Info("GameBackendService PushNotification module is destroyed!");
			}
		}

		public void RegisterClient(string i_pushId, Action<string> i_onSuccess, Action<GameBackendServiceException> i_onError) {

			if(adapter == null) {
				i_onError(new GameBackendServiceException("PushNotification module adapter is not set."));
			} else if(!GameBackend.AuthenticationModule.IsAuthenticated) {
				i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
			} else {
				adapter.RegisterClient(i_pushId, i_onSuccess, i_onError);
			}
		}
	}
}
