/*
 * Stands in for a push backend: RegisterClient ignores the push ID, never reports an error and
 * synchronously returns the fixed RegistrationId constant.
 */
using System;

namespace BrataRen.Framework.Services.GameBackend.PushNotification.Mock {

	public class MockPushNotificationRemoteAdapter : IPushNotificationRemoteAdapter {

		public const string RegistrationId = "MockRegistrationIdFromClient";

		public MockPushNotificationRemoteAdapter() {}

		public void RegisterClient(string i_pushId, Action<string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
			i_onSuccess(RegistrationId);
		}
	}
}
