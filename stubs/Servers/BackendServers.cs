// Stand-in for the game's servers on this machine: the GG backend hosts with the Wellezo EOS backend, and the Nakama server,
// each an HttpListener at the address the game's settings give (GG_BACKEND_URL, WELLEZO_EOS_URL, GAMESPARKS_URL; NAKAMA_HOST, NAKAMA_PORT).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Servers
{
	/// <summary>A request as the servers' routes read it.</summary>
	public sealed class Request
	{
		public string Method;
		public string Path;
		public NameValueCollection Query;
		public string Authorization;
		public string RemoteAddress;
		public JsonNode Body;
	}

	/// <summary>The servers, started with Start() and stopped with Dispose().</summary>
	public sealed class BackendServers : IDisposable
	{
		readonly List<HttpListener> m_listeners = new List<HttpListener>();
		readonly TextWriter m_log;
		readonly GGBackend m_gg = new GGBackend();

		/// <summary>The player reports the moderation route has received.</summary>
		public IReadOnlyList<JsonObject> Reports => m_gg.Reports;

		/// <summary>The data policy record the GDPR route holds for a player (terms, consent, e-mail), or null.</summary>
		public JsonNode DataPolicy(string userId) => m_gg.Held(userId);

		/// <summary>The push contact the messaging route keeps for a player (by its id, the ZID), or null.</summary>
		public JsonNode PushContact(string zid) { lock (m_gg.m_contacts) return m_gg.m_contacts.TryGetValue(zid, out JsonObject c) ? c.DeepClone() : null; }

		BackendServers(TextWriter log) { m_log = m_gg.Log = log; }

		/// <summary>Starts both servers; log, if given, gets one line per request.</summary>
		public static BackendServers Start(TextWriter log = null)
		{
			var servers = new BackendServers(log);
			try
			{
				string gg = Setting("GG_BACKEND_URL", "http://127.0.0.1:8780");
				string gameSparks = Setting("GAMESPARKS_URL", gg.TrimEnd('/') + "/gamesparks");
				string gameSparksPath = new Uri(gameSparks).AbsolutePath;
				var gameSparksServer = new GameSparksServer(Setting("GAMESPARKS_CONFIG", null));
				servers.Listen("GG", r => r.Path == gameSparksPath ? gameSparksServer.Answer(r) : servers.m_gg.Answer(r), gg, Setting("WELLEZO_EOS_URL", gg), gameSparks);
				servers.Listen("Nakama", new NakamaServer(Setting("NAKAMA_SERVER_KEY", null)).Answer,
					"http://" + Setting("NAKAMA_HOST", "127.0.0.1") + ":" + Setting("NAKAMA_PORT", "7350"));
			}
			catch
			{
				servers.Dispose();
				throw;
			}
			return servers;
		}

		public static void Main()
		{
			using BackendServers servers = Start(Console.Out);
			Console.WriteLine("Serving " + string.Join(", ", servers.m_listeners.SelectMany(l => l.Prefixes)) + " (Ctrl+C stops)");
			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
		}

		public void Dispose()
		{
			foreach (HttpListener listener in m_listeners) listener.Close();
			m_listeners.Clear();
		}

		internal static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		internal static string ToJson(object value) => JsonSerializer.Serialize(value, s_json);

		internal static (int, string) Ok(object answer) => (200, ToJson(answer));

		/// <summary>An answer that is this prefix and a file's path sends that file's bytes.</summary>
		internal const string FilePrefix = "\0file:";

		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		void Listen(string name, Func<Request, (int, string)> answer, params string[] urls)
		{
			var listener = new HttpListener();
			foreach (string prefix in urls.Select(url => new Uri(url)).Select(uri => "http://" + uri.Host + ":" + uri.Port + "/").Distinct())
			{
				listener.Prefixes.Add(prefix);
			}
			listener.Start();
			m_listeners.Add(listener);
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try { context = await listener.GetContextAsync(); }
					catch (Exception) { return; }
					_ = Task.Run(() => Reply(name, answer, context));
				}
			});
		}

		static string Cut(string text) => text.Length > 300 ? text.Substring(0, 300) + "..." : text;

		void Reply(string name, Func<Request, (int, string)> answer, HttpListenerContext context)
		{
			HttpListenerRequest http = context.Request;
			int status;
			string body, text = "";
			try
			{
				text = new StreamReader(http.InputStream, Encoding.UTF8).ReadToEnd();
				(status, body) = answer(new Request
				{
					Method = http.HttpMethod,
					Path = http.Url.AbsolutePath,
					Query = http.QueryString,
					Authorization = http.Headers["Authorization"],
					RemoteAddress = http.RemoteEndPoint.Address.ToString(),
					Body = text.Trim().Length == 0 ? null : JsonNode.Parse(text)
				});
			}
			catch (JsonException e)
			{
				(status, body) = (400, ToJson(new { error = e.Message }));
			}
			catch (Exception e)
			{
				(status, body) = (500, ToJson(new { error = e.Message }));
			}
			m_log?.WriteLine(name + " " + http.HttpMethod + " " + http.Url.PathAndQuery + (text.Length > 0 ? " " + Cut(text) : "") + " -> " + status + " " + Cut(body));
			try
			{
				bool file = body.StartsWith(FilePrefix);
				byte[] bytes = file ? File.ReadAllBytes(body.Substring(FilePrefix.Length)) : Encoding.UTF8.GetBytes(body);
				context.Response.StatusCode = status;
				context.Response.ContentType = file ? "application/octet-stream" : "application/json";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// the caller went away
			}
		}
	}
}
