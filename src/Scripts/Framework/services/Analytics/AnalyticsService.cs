using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// Analytics: every event gets the payload fields added from the context (the AnalyticsService
    /// context's PayloadExtras, and those added with AddConfigFromContext, e.g. the A/B test keys)
    /// and is written to the log; the analytics backend itself is outside this app.
    /// </summary>
    public class AnalyticsService : AbstractService, IAnalyticsService
    {
        private readonly Dictionary<string, Func<object>> payloadConfig = new Dictionary<string, Func<object>>();

        public AnalyticsService() : base(null)
        {
        }

        public void Awake()
        {
            IDictionary<string, Func<string>> payloadExtras = Context.Context.GetInstance().GetData("AnalyticsService", "PayloadExtras") as IDictionary<string, Func<string>>;
            if (payloadExtras != null)
            {
                foreach (KeyValuePair<string, Func<string>> extra in payloadExtras)
                {
                    Func<string> value = extra.Value;
                    AddConfigFromContext(extra.Key, () => value());
                }
            }
        }

        public void Start()
        {
        }

        public void Destroy()
        {
            payloadConfig.Clear();
        }

        public void AddConfigFromContext(string i_key, Func<object> i_valueProvider)
        {
            payloadConfig[i_key] = i_valueProvider;
        }

        public void RemoveConfigFromContext(string i_key)
        {
            payloadConfig.Remove(i_key);
        }

        public void TrackEvent(string i_eventName)
        {
            TrackEvent(i_eventName, null);
        }

        public void TrackEvent(string i_eventName, Dictionary<string, string> i_parameters)
        {
            des.Info("event " + i_eventName + " " + JsonConvert.SerializeObject(createPayload(i_parameters)));
        }

        public void TrackRevenue(int i_revenueInCents, Dictionary<string, string> i_parameters)
        {
            Dictionary<string, object> payload = createPayload(i_parameters);
            payload["revenue"] = i_revenueInCents;
            des.Info("revenue " + JsonConvert.SerializeObject(payload));
        }

        public object CreateServerRevenueEvent(string i_source, int i_revenueInCents, Dictionary<string, string> i_parameters)
        {
            Dictionary<string, object> payload = createPayload(i_parameters);
            payload["revenue"] = i_revenueInCents;
            return new GGAnalytics.SDK.Event
            {
                source = i_source,
                name = "revenue",
                timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                payload = payload
            };
        }

        public void DestroyAnalyticsData()
        {
            payloadConfig.Clear();
            des.Info("analytics data destroyed");
        }

        private Dictionary<string, object> createPayload(Dictionary<string, string> i_parameters)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Func<object>> config in payloadConfig)
            {
                payload[config.Key] = config.Value();
            }
            if (i_parameters != null)
            {
                foreach (KeyValuePair<string, string> parameter in i_parameters)
                {
                    payload[parameter.Key] = parameter.Value;
                }
            }
            return payload;
        }
    }
}
