using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Http
{
    /// <summary>
    /// HTTP calls answered through a callback: (response text, error, response bytes, error payload, response headers).
    /// </summary>
    public interface IHttpAdapter
    {
        void Post(string i_url, byte[] i_body, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_compressBody, Dictionary<string, string> i_headers);

        void Put(string i_url, byte[] i_body, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_compressBody, Dictionary<string, string> i_headers);
    }
}
