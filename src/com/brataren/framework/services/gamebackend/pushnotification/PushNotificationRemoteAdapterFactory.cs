/*
 * Chooses the push notification adapter by the same rule as the persistency factory: only the
 * exact string "Gamesparks" gives the GameSparks adapter, and anything else, null included, logs a
 * notice and gives the mock.
 */
namespace BrataRen.Framework.Services.GameBackend.PushNotification {
	public static class PushNotificationRemoteAdapterFactory {

		public static IPushNotificationRemoteAdapter GetPushNotificationAdapter(string type = null) {

			if("Gamesparks" == type) {
				return new BrataRen.Framework.Services.GameBackend.PushNotification.GameSparks.GameSparksPushNotificationRemoteAdapter();
			}
			GameBackendService.LogMock("[PushNotificationRemoteAdapterFactory] Using the mock adapter for push notifications.");
			return new BrataRen.Framework.Services.GameBackend.PushNotification.Mock.MockPushNotificationRemoteAdapter();
		}
	}

}
