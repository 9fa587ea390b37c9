using System;

namespace BrataRen.Framework.Services.GameBackend.PushNotification {
	/// <summary>
	/// The game backend's side of push notifications: registers this client's push id.
	/// </summary>
	public interface IPushNotificationRemoteAdapter {
		void RegisterClient(string i_pushId, Action<string> i_onSuccess, Action<GameBackendServiceException> i_onError);
	}
}
