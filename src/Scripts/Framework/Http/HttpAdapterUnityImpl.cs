using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using BrataRen.Framework.CoroutineController;
using UnityEngine.Networking;

namespace BrataRen.Framework.Http
{
    /// <summary>
    /// HTTP calls whose callback runs on the game's frame loop: a coroutine of the coroutine controller sends the
    /// request as a UnityWebRequest, yields on it and hands its result over once it is done.
    /// Backend addresses go through GGEnvironment.ResolveUrl.
    /// </summary>
    public class HttpAdapterUnityImpl : IHttpAdapter
    {
        private readonly ICoroutineController coroutineController;
        private readonly int timeoutSeconds;

        public HttpAdapterUnityImpl(ICoroutineController i_coroutineController, float i_timeoutSeconds)
        {
            coroutineController = i_coroutineController;
            timeoutSeconds = (int)Math.Ceiling(i_timeoutSeconds);
        }

        public void Post(string i_url, byte[] i_body, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_compressBody, Dictionary<string, string> i_headers)
        {
            coroutineController.StartCoroutine(send("POST", i_url, i_body, i_compressBody, i_headers, i_callback));
        }

        public void Put(string i_url, byte[] i_body, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_compressBody, Dictionary<string, string> i_headers)
        {
            coroutineController.StartCoroutine(send("PUT", i_url, i_body, i_compressBody, i_headers, i_callback));
        }

        private IEnumerator send(string i_method, string i_url, byte[] i_body, bool i_compressBody, Dictionary<string, string> i_headers, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback)
        {
            byte[] body = i_body ?? new byte[0];
            if (i_compressBody)
            {
                MemoryStream compressed = new MemoryStream();
                using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
                {
                    gzip.Write(body, 0, body.Length);
                }
                body = compressed.ToArray();
            }

            using (UnityWebRequest request = new UnityWebRequest(GGEnvironment.ResolveUrl(i_url), i_method))
            {
                request.uploadHandler = new UploadHandlerRaw(body);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.timeout = timeoutSeconds;
                if (i_compressBody)
                {
                    request.SetRequestHeader("Content-Encoding", "gzip");
                }
                if (i_headers != null)
                {
                    foreach (KeyValuePair<string, string> header in i_headers)
                    {
                        request.SetRequestHeader(header.Key, header.Value);
                    }
                }

                yield return request.SendWebRequest();

                if (request.isNetworkError)
                {
                    HttpError error = request.error == "Request timeout" ? HttpError.Timeout : HttpError.Client;
                    i_callback?.Invoke(null, error, request.downloadHandler.data, request.error, request.GetResponseHeaders());
                }
                else if (request.isHttpError)
                {
                    i_callback?.Invoke(null, HttpError.Client, request.downloadHandler.data, request.downloadHandler.text, request.GetResponseHeaders());
                }
                else
                {
                    i_callback?.Invoke(request.downloadHandler.text, HttpError.None, request.downloadHandler.data, null, request.GetResponseHeaders());
                }
            }
        }
    }
}
