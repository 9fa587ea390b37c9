using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using BrataRen.Framework.CoroutineController;

namespace BrataRen.Framework.Http
{
    /// <summary>
    /// HTTP calls whose callback runs on the game's frame loop: the request runs in the background and a
    /// coroutine of the coroutine controller hands its result over once it is done.
    /// Backend addresses go through GGEnvironment.ResolveUrl.
    /// </summary>
    public class HttpAdapterUnityImpl : IHttpAdapter
    {
        private readonly ICoroutineController coroutineController;
        private readonly HttpClient client;

        public HttpAdapterUnityImpl(ICoroutineController i_coroutineController, float i_timeoutSeconds)
        {
            coroutineController = i_coroutineController;
            client = new HttpClient { Timeout = TimeSpan.FromSeconds(i_timeoutSeconds) };
        }

        public void Post(string i_url, byte[] i_body, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_compressBody, Dictionary<string, string> i_headers)
        {
            coroutineController.StartCoroutine(waitForResponse(send(HttpMethod.Post, i_url, i_body, i_compressBody, i_headers), i_callback));
        }

        public void Put(string i_url, byte[] i_body, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_compressBody, Dictionary<string, string> i_headers)
        {
            coroutineController.StartCoroutine(waitForResponse(send(HttpMethod.Put, i_url, i_body, i_compressBody, i_headers), i_callback));
        }

        private IEnumerator waitForResponse(Task<Response> i_task, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback)
        {
            UnityEngine.Networking.UnityWebRequest.Track(i_task); // a request in flight, as the engine's own: frames do not outrun its answer
            while (!i_task.IsCompleted)
            {
                yield return null;
            }
            Response response = i_task.Result;
            i_callback?.Invoke(response.text, response.error, response.bytes, response.errorPayload, response.headers);
        }

        private async Task<Response> send(HttpMethod i_method, string i_url, byte[] i_body, bool i_compressBody, Dictionary<string, string> i_headers)
        {
            Response response = new Response();
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(i_method, GGEnvironment.ResolveUrl(i_url));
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
                request.Content = new ByteArrayContent(body);
                if (i_compressBody)
                {
                    request.Content.Headers.ContentEncoding.Add("gzip");
                }
                if (i_headers != null)
                {
                    foreach (KeyValuePair<string, string> header in i_headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }

                HttpResponseMessage httpResponse = await client.SendAsync(request);
                response.bytes = await httpResponse.Content.ReadAsByteArrayAsync();
                string text = System.Text.Encoding.UTF8.GetString(response.bytes);
                response.headers = new Dictionary<string, string>();
                foreach (KeyValuePair<string, IEnumerable<string>> header in httpResponse.Headers)
                {
                    response.headers[header.Key] = string.Join(",", header.Value);
                }
                foreach (KeyValuePair<string, IEnumerable<string>> header in httpResponse.Content.Headers)
                {
                    response.headers[header.Key] = string.Join(",", header.Value);
                }
                if (httpResponse.IsSuccessStatusCode)
                {
                    response.text = text;
                    response.error = HttpError.None;
                }
                else
                {
                    response.error = HttpError.Client;
                    response.errorPayload = text;
                }
            }
            catch (TaskCanceledException e)
            {
                response.error = HttpError.Timeout;
                response.errorPayload = e.Message;
            }
            catch (Exception e)
            {
                response.error = HttpError.Client;
                response.errorPayload = e.Message;
            }
            return response;
        }

        private class Response
        {
            public string text;
            public HttpError error;
            public byte[] bytes;
            public string errorPayload;
            public Dictionary<string, string> headers;
        }
    }
}
