/*
 * Implements the Common queries as GameSparks log events, one event per query, each answered
 * asynchronously. On an error-free reply, values are read from the data object under result in the
 * response's script data and passed to the success callback. Otherwise the error callback gets an
 * exception carrying the backend's error JSON both in its message and as raw text. No state is
 * kept between calls.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Newtonsoft.Json;
using System;

namespace BrataRen.Framework.Services.GameBackend.Common
{
    public class GameSparksCommonRemoteAdapter : ICommonRemoteAdapter
    {
        public GameSparksCommonRemoteAdapter()
        {
        }

        public void GetCurrentServerUTC(string i_callbackPayload, Action<string, double?, double?> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            new LogEventRequest()
                .SetEventKey("getCurrentServerUTC")
                .SetEventAttribute("callbackPayload", i_callbackPayload)
                .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // The callback payload is sent with the request and read back from the reply,
                    // so the success callback receives it as the backend returned it.
                    string callbackPayload = response.ScriptData.GetGSData("result").GetGSData("data").GetString("callbackPayload");

                    // Seconds and milliseconds are read as separate fields and passed on
                    // unchanged; no conversion between them happens here.
                    double? serverUTCAsS = response.ScriptData.GetGSData("result").GetGSData("data").GetDouble("serverUTCAsS");
                    double? serverUTCAsMS = response.ScriptData.GetGSData("result").GetGSData("data").GetDouble("serverUTCAsMS");

                    i_onSuccess(callbackPayload, serverUTCAsS, serverUTCAsMS);
                }
                else
                {
                    i_onError(new GameBackendServiceException("Error received from GameSparks event \"getCurrentServerUTC\". Error details: " + response.Errors.JSON, response.Errors.JSON));
                }
            });
        }

        public void GetApplicationSettings(string i_applicationID, Action<RemoteAppSettings> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            new LogEventRequest()
                .SetEventKey("commonGetApplicationSettings")
                .SetEventAttribute("appID", i_applicationID)
                .Send((response) =>
            {
                if(!response.HasErrors)
                {
                    // The settings object is turned back into JSON text and deserialized by
                    // Json.NET into RemoteAppSettings, matching CurrentVersion, ForceUpdate and
                    // DataMap by name; keys missing from the object leave those fields at their
                    // defaults.
                    RemoteAppSettings settings = JsonConvert.DeserializeObject<RemoteAppSettings>(response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("settings").JSON);

                    i_onSuccess(settings);
                }
                else
                {
                    i_onError(new GameBackendServiceException("Error received from GameSparks event \"commonGetApplicationSettings\". Error details: " + response.Errors.JSON, response.Errors.JSON));
                }
            });
        }

        public void GetClientIP(string i_callbackPayload, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            new LogEventRequest()
                .SetEventKey("getClientIP")
                .SetEventAttribute("callbackPayload", i_callbackPayload)
                .Send((response) =>
            {
                if(!response.HasErrors)
                {
                    string callbackPayload = response.ScriptData.GetGSData("result").GetGSData("data").GetString("callbackPayload");
                    string clientIP = response.ScriptData.GetGSData("result").GetGSData("data").GetString("clientIP");

                    i_onSuccess(callbackPayload, clientIP);
                }
                else
                {
                    i_onError(new GameBackendServiceException("Error received from GameSparks event \"getClientIP\". Error details: " + response.Errors.JSON, response.Errors.JSON));
                }
            });
        }
    }
}
