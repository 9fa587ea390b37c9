using System.Collections.Generic;

namespace BrataRen.Framework.GGAnalytics.SDK
{
    /// <summary>An analytics event as it is sent to the analytics backend (serialized to JSON by its callers).</summary>
    public class Event
    {
        public string source;
        public string name;
        public long timestamp;
        public Dictionary<string, object> payload;
    }
}
