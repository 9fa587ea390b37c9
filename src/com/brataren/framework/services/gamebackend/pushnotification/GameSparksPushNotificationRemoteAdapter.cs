/*
 * Registers the device for push notifications by sending a pushNotificationsRegisterClient event
 * to GameSparks with the user ID, the platform from GameBackendServiceUtils and the push ID. The
 * GameSparks session and the user ID are checked first, and if either fails the error callback
 * runs without a request being sent. On success, the registrationId string from the response's
 * result.data is passed on. A failure to read it, or an exception thrown by the success callback
 * itself, goes to the error callback.
 */
using System;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace BrataRen.Framework.Services.GameBackend.PushNotification.GameSparks {
public class GameSparksPushNotificationRemoteAdapter : IPushNotificationRemoteAdapter {

	public GameSparksPushNotificationRemoteAdapter() {}

	public void RegisterClient(string i_pushId, Action<string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
		if(!GS.Authenticated) {
			i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
			return;
		}
		string servogramUserID = GameBackendServiceUtils.GetServogramUserID();
		if(servogramUserID == null) {
			i_onError(new GameBackendServiceException("Failed to register the client for push notifications, because Servogram User ID could not be get from the user service."));
			return;
		}
		new LogEventRequest().SetEventKey("pushNotificationsRegisterClient").SetEventAttribute("servogramUserID", servogramUserID).SetEventAttribute("clientPlatform", GameBackendServiceUtils.GetPlatform()).SetEventAttribute("pushID", i_pushId).Send((LogEventResponse response) => {
				if(!response.HasErrors) {
					try {
						i_onSuccess(response.ScriptData.GetGSData("result").GetGSData("data").GetString("registrationId"));
					} catch(Exception ex) {
						i_onError(new GameBackendServiceException("Could not read response of RegisterClient. Error details: " + ex.Message));
					}
				} else {
					i_onError(new GameBackendServiceException("Could not register the client for push notifications. Error details: " + response.Errors.JSON, response.Errors.JSON));
				}
			});
	}
}
}
