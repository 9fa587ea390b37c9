/*
 * The JSON key randomPlayersList maps to the RandomFriendSuggestions field, a list of
 * PlayerProfileRO.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GetRandomFriendSuggestionsResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "randomPlayersList")]
        public List<PlayerProfileRO> RandomFriendSuggestions;
    }
}
