/*
 * Plain fields filled by Json.NET from the backend's settings object; absent keys keep defaults.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.Common
{
    public class RemoteAppSettings
    {
        public string CurrentVersion;
        public bool ForceUpdate;
        public Dictionary<string, string> DataMap;
    }
}
