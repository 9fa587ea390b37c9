using System;
using System.Text.RegularExpressions;

namespace BrataRen.Framework.Http
{
    /// <summary>
    /// The environments an app can run in, and where its backends are.
    /// Every backend host the code names ends in ".example"; ResolveUrl points such an address at the
    /// base URL in the setting GG_URL_&lt;HOST&gt; (the host upper-cased, other characters as '_'), else
    /// GG_BACKEND_URL, else http://127.0.0.1:8780, keeping what follows the host.
    /// </summary>
    public static class GGEnvironment
    {
        public const string UNKNWON = "unknown";
        public const string DEVELOPMENT = "development";
        public const string TEST = "test";
        public const string STAGING = "staging";
        public const string PRODUCTION = "production";

        public const string BACKEND_URL_SETTING = "GG_BACKEND_URL";
        public const string DEFAULT_BACKEND_URL = "http://127.0.0.1:8780";

        public static string ResolveUrl(string i_url)
        {
            Uri uri;
            if (!Uri.TryCreate(i_url, UriKind.Absolute, out uri) || !uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
            {
                return i_url;
            }
            string hostSetting = "GG_URL_" + Regex.Replace(uri.Host.ToUpperInvariant(), "[^A-Z0-9]", "_");
            string baseUrl = System.Environment.GetEnvironmentVariable(hostSetting)
                             ?? System.Environment.GetEnvironmentVariable(BACKEND_URL_SETTING)
                             ?? DEFAULT_BACKEND_URL;
            return baseUrl.TrimEnd('/') + i_url.Substring(i_url.IndexOf(uri.Host, StringComparison.OrdinalIgnoreCase) + uri.Host.Length);
        }
    }
}
