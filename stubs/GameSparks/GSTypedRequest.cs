// Stand-in for the GameSparks SDK's requests and responses: a request is its JSON, sent through GS to the server stand-in; the answer
// (an error response when the server can't be reached) is read into the typed response.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Core
{
    public class GSTypedResponse
    {
        public GSTypedResponse(GSData data)
        {
            BaseData = data;
            ScriptData = data.GetGSData("scriptData");
            Errors = data.GetGSData("error");
        }

        public GSData BaseData { get; }
        public GSData ScriptData { get; }
        public GSData Errors { get; }
        public bool HasErrors { get { return Errors != null; } }
        public string JSONString { get { return BaseData.JSON; } }
    }

    public class GSTypedRequest<RequestType, ResponseType> where ResponseType : GSTypedResponse
    {
        readonly Func<GSData, ResponseType> m_makeResponse;

        protected GSTypedRequest(string requestClass, Func<GSData, ResponseType> makeResponse)
        {
            m_makeResponse = makeResponse;
            JSONData = new Dictionary<string, object> { { "@class", requestClass } };
        }

        public IDictionary<string, object> JSONData { get; }

        public void Send(Action<ResponseType> callback)
        {
            GS.Post(JSONData, answer => callback?.Invoke(m_makeResponse(new GSData(answer))));
        }
    }
}

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data) { }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data) { }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Api.Responses;

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base(".LogEventRequest", d => new LogEventResponse(d)) { }

        public LogEventRequest SetEventKey(string eventKey) { JSONData["eventKey"] = eventKey; return this; }
        public LogEventRequest SetEventAttribute(string key, string value) { JSONData[key] = value; return this; }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest", d => new AuthenticationResponse(d)) { }
    }
}
