using Newtonsoft.Json;

namespace BrataRen.Framework.Core
{
    /// <summary>
    /// The fields every REST response of the framework carries. The header is the signature of the
    /// response's validation string.
    /// </summary>
    public abstract class GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "responseTimestamp")]
        public long ResponseTimestamp;

        [JsonProperty(PropertyName = "header")]
        public string Header;

        public abstract string CreateValidationString(string i_sharedS);

        public virtual bool Validate()
        {
            return ResponseTimestamp > 0;
        }
    }
}
