// Stand-in for GameSparks.Core.GS (the GameSparks backend SDK): a client of the GameSparks server stand-in (stubs/Servers) at
// GAMESPARKS_URL (default GG_BACKEND_URL + "/gamesparks", http://127.0.0.1:8780/gamesparks). The service becomes available
// once that server answers the connection (GameSparksAvailable(true)), else GameSparksAvailable(false); requests are posted as
// JSON and their answers handed to the frame loop. The device is the data folder: one DeviceId per persistentDataPath; its session
// (the auth token the server answered) is kept in its PlayerPrefs, so a restart is signed in as before until the server forgets it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace GameSparks.Core
{
    public interface IGSPlatform
    {
        string DeviceId { get; }
    }

    public class GSInstance
    {
        public IGSPlatform GSPlatform { get; set; } = new HostPlatform();

        class HostPlatform : IGSPlatform
        {
            public string DeviceId
            {
                get
                {
                    string path = System.IO.Path.GetFullPath(UnityEngine.Application.persistentDataPath);
                    byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(path));
                    return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
                }
            }
        }
    }

    public static class GS
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        // The connection belongs to the engine that made it: a fresh engine (Frames.Reset) is a fresh start of the app.
        static object s_engine;
        static bool s_available, s_connecting;
        static string s_authToken;
        static Action<bool> s_onAvailable;
        const string k_tokenKey = "gamesparks.authtoken";

        public static bool Available { get { return Session() && s_available; } }
        public static bool Authenticated { get { return Session() && s_authToken != null; } }
        public static int Version { get { return 0; } }
        public static GSInstance Instance { get; } = new GSInstance();

        // Called when the service becomes available (true) or cannot be reached (false); setting it connects.
        public static Action<bool> GameSparksAvailable
        {
            get { return s_onAvailable; }
            set
            {
                s_onAvailable = value;
                Session();
                if (value == null || s_connecting) return;
                if (s_available) { value(true); return; }
                s_connecting = true;
                Post(new Dictionary<string, object> { { "@class", ".ConnectRequest" } }, answer =>
                {
                    s_connecting = false;
                    s_available = !answer.ContainsKey("error");
                    if (s_available && !answer.ContainsKey("authToken")) Remember(null); // the server does not know the kept session
                    s_onAvailable?.Invoke(s_available);
                });
            }
        }

        static bool Session()
        {
            if (s_engine != UnityEngine.Frames.Sync)
            {
                s_engine = UnityEngine.Frames.Sync;
                s_available = s_connecting = false;
                s_authToken = UnityEngine.PlayerPrefs.HasKey(k_tokenKey) ? UnityEngine.PlayerPrefs.GetString(k_tokenKey) : null;
            }
            return true;
        }

        static void Remember(string authToken)
        {
            s_authToken = authToken;
            if (authToken == null) UnityEngine.PlayerPrefs.DeleteKey(k_tokenKey);
            else UnityEngine.PlayerPrefs.SetString(k_tokenKey, authToken);
        }

        internal static string Url
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("GAMESPARKS_URL");
                if (!string.IsNullOrEmpty(url)) return url;
                string gg = Environment.GetEnvironmentVariable("GG_BACKEND_URL");
                return (string.IsNullOrEmpty(gg) ? "http://127.0.0.1:8780" : gg.TrimEnd('/')) + "/gamesparks";
            }
        }

        // Sends a request; its answer (or an "error" object when the server can't be reached) comes back in the frame loop.
        internal static void Post(IDictionary<string, object> request, Action<IDictionary<string, object>> onAnswer)
        {
            Session();
            object engine = s_engine;
            var sync = UnityEngine.Frames.Sync;
            string body = SRF.Json.Serialize(request);
            string token = s_authToken;
            Task task = Task.Run(async () =>
            {
                IDictionary<string, object> answer;
                try
                {
                    using var message = new HttpRequestMessage(HttpMethod.Post, Url) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
                    if (token != null) message.Headers.TryAddWithoutValidation("Authorization", token);
                    using HttpResponseMessage response = await s_client.SendAsync(message);
                    string text = await response.Content.ReadAsStringAsync();
                    answer = response.IsSuccessStatusCode ? SRF.Json.Deserialize(text) as IDictionary<string, object> : null;
                    answer ??= Error("HTTP " + (int)response.StatusCode + ": " + text);
                }
                catch (Exception e)
                {
                    answer = Error("GameSparks is not available: " + e.Message);
                }
                sync.Post(_ =>
                {
                    if (engine != s_engine) return;
                    if (answer.TryGetValue("authToken", out object t) && t is string authToken) Remember(authToken);
                    onAnswer(answer);
                }, null);
            });
            Await(task, sync);
        }

        // A request in flight holds each frame up to 20 ms until it is answered, as the engine's own requests do.
        static void Await(Task task, System.Threading.SynchronizationContext sync) => sync.Post(_ => { if (!task.Wait(20)) Await(task, sync); }, null);

        static IDictionary<string, object> Error(string message)
        {
            return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "error", message } } } };
        }
    }
}
