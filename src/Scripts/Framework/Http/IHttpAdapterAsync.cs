using System.Net.Http;
using System.Threading.Tasks;

namespace BrataRen.Framework.Http
{
    public interface IHttpAdapterAsync
    {
        Task<HttpResponseMessage> Get(string i_url);

        Task<HttpResponseMessage> Post(string i_url, byte[] i_body);
    }
}
