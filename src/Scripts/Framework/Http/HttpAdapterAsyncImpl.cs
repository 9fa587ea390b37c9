using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BrataRen.Framework.Http
{
    /// <summary>
    /// Awaitable HTTP calls with a timeout; backend addresses go through GGEnvironment.ResolveUrl.
    /// </summary>
    public class HttpAdapterAsyncImpl : IHttpAdapterAsync
    {
        private readonly HttpClient client;
        private readonly bool jsonBody;

        public HttpAdapterAsyncImpl(float i_timeoutSeconds, bool i_jsonBody)
        {
            client = new HttpClient { Timeout = TimeSpan.FromSeconds(i_timeoutSeconds) };
            jsonBody = i_jsonBody;
        }

        public Task<HttpResponseMessage> Get(string i_url)
        {
            return client.GetAsync(GGEnvironment.ResolveUrl(i_url));
        }

        public Task<HttpResponseMessage> Post(string i_url, byte[] i_body)
        {
            ByteArrayContent content = new ByteArrayContent(i_body ?? new byte[0]);
            if (jsonBody)
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }
            return client.PostAsync(GGEnvironment.ResolveUrl(i_url), content);
        }
    }
}
