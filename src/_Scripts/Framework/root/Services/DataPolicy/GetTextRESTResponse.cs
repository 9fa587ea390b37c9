/*
 * Holds one localized text entry from a REST reply, with language, key and value mapped from JSON
 * names. CreateValidationString joins these with the base ResponseTimestamp and a caller-supplied
 * string; Validate adds non-empty checks to the base check.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Text;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class GetTextRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "textKey")]
        public string TextKey;

        [JsonProperty(PropertyName = "textValue")]
        public string TextValue;

        #region public methods

        public GetTextRESTResponse()
        {
        }

        public override string CreateValidationString(string i_sharedS)
        {
            StringBuilder l_sb = new StringBuilder();
            // For example, Language "en", TextKey "k", TextValue "v", timestamp 5 and shared "s"
            // give "en-k-v-5-s".
            l_sb.Append(Language).Append("-").Append(TextKey).Append("-").Append(TextValue).Append("-").Append(ResponseTimestamp)
                .Append("-").Append(i_sharedS);
            return l_sb.ToString();
        }

        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language) && !string.IsNullOrEmpty(TextKey) && !string.IsNullOrEmpty(TextValue);
        }

        #endregion
    }
}
