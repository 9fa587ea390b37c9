// Stand-in for the Unity engine: UnityWebRequest, its upload and download handlers and WWW. Real HTTP through System.Net.Http, run in the
// background and observed through isDone (each frame waits up to 20 ms for requests in flight, so a local server answers within a frame or two).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] m_data;
		public byte[] data => m_data;
		public string text => m_data == null ? null : System.Text.Encoding.UTF8.GetString(m_data);
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler
	{
		internal byte[] m_data;
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_data = data; }
	}

	public class DownloadHandlerAssetBundle : DownloadHandler
	{
		/// <summary>The bundle the request fetched (named as the last part of its address), or null when it holds none.</summary>
		public static AssetBundle GetContent(UnityWebRequest www)
		{
			try { return www.error == null ? AssetBundle.Read(System.IO.Path.GetFileName(www.url), www.downloadHandler.m_data) : null; }
			catch (System.IO.InvalidDataException) { return null; }
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		static readonly List<Task> s_pending = new List<Task>();
		UnityWebRequestAsyncOperation m_op;
		readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>();
		Dictionary<string, string> m_responseHeaders;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public bool isDone => m_op != null && m_op.isDone;
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError => responseCode >= 400;
		public long responseCode { get; private set; }
		public ulong downloadedBytes => (ulong)(downloadHandler?.m_data?.Length ?? 0);
		public float downloadProgress => isDone ? 1f : 0f;

		public void SetRequestHeader(string name, string value) { m_requestHeaders[name] = value; }
		public Dictionary<string, string> GetResponseHeaders() => m_responseHeaders;

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			m_op = new UnityWebRequestAsyncOperation { webRequest = this };
			Task task = Task.Run(Send);
			lock (s_pending) s_pending.Add(task);
			return m_op;
		}

		async Task Send()
		{
			try
			{
				if (!url.StartsWith("http://") && !url.StartsWith("https://"))
				{
					// a file on this device (a path, or a file:// address)
					byte[] file = System.IO.File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
					if (downloadHandler != null) downloadHandler.m_data = file;
					responseCode = 200;
					m_op.m_done = true;
					return;
				}
				using var request = new HttpRequestMessage(new HttpMethod(method), url);
				if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.m_data ?? new byte[0]);
				foreach (KeyValuePair<string, string> header in m_requestHeaders)
				{
					if (request.Headers.TryAddWithoutValidation(header.Key, header.Value) || request.Content == null) continue;
					request.Content.Headers.Remove(header.Key);
					request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				using var cts = timeout > 0 ? new System.Threading.CancellationTokenSource(timeout * 1000) : new System.Threading.CancellationTokenSource();
				using HttpResponseMessage response = await s_client.SendAsync(request, cts.Token);
				responseCode = (long)response.StatusCode;
				m_responseHeaders = new Dictionary<string, string>();
				foreach (var header in response.Headers) m_responseHeaders[header.Key] = string.Join(",", header.Value);
				foreach (var header in response.Content.Headers) m_responseHeaders[header.Key] = string.Join(",", header.Value);
				byte[] data = await response.Content.ReadAsByteArrayAsync(cts.Token);
				if (downloadHandler != null) downloadHandler.m_data = data;
				if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host: " + e.Message;
			}
			m_op.m_done = true;
		}

		/// <summary>Waits up to ms milliseconds for requests in flight, then forgets the finished ones.</summary>
		internal static void AwaitPending(int ms)
		{
			Task[] tasks;
			lock (s_pending) { s_pending.RemoveAll(t => t.IsCompleted); tasks = s_pending.ToArray(); }
			if (tasks.Length > 0) Task.WaitAll(tasks, ms);
		}

		public void Dispose() { }
	}

	public static class UnityWebRequestAssetBundle
	{
		public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
	}
}

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Networking.UnityWebRequest m_request;
		public WWW(string url) { m_request = Networking.UnityWebRequest.Get(url); m_request.SendWebRequest(); }
		public bool isDone => m_request.isDone;
		public override bool keepWaiting => !isDone;
		public string error => m_request.error;
		public Texture2D texture { get { var tex = new Texture2D(0, 0); tex.LoadImage(m_request.downloadHandler.data); return tex; } }
		public void Dispose() { }
		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
	}
}
