// Stand-in for GameSparks.Core.GSData (the GameSparks SDK's JSON object): a dictionary with typed getters.
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSData
    {
        public GSData(IDictionary<string, object> data) { BaseData = data ?? new Dictionary<string, object>(); }

        public IDictionary<string, object> BaseData { get; }
        public string JSON { get { return SRF.Json.Serialize(BaseData); } }

        object Get(string name) { return BaseData.TryGetValue(name, out object v) ? v : null; }

        public GSData GetGSData(string name) { return Get(name) is IDictionary<string, object> d ? new GSData(d) : null; }
        public string GetString(string name) { return Get(name) as string; }
        public bool? GetBoolean(string name) { return Get(name) is bool b ? b : (bool?)null; }
        public double? GetDouble(string name) { object v = Get(name); return v is IConvertible && !(v is string) && !(v is bool) ? Convert.ToDouble(v) : (double?)null; }
    }
}
