using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS.Request
{
    /// <summary>
    /// Body of an EOS assignments call: the player's attributes and the experiments to assign.
    /// </summary>
    public class EOSGetAssignmetsRequest
    {
        [JsonProperty(PropertyName = "attributes")]
        public Dictionary<string, object> Attributes { get; set; }

        [JsonProperty(PropertyName = "assignments")]
        public List<Dictionary<string, object>> Assignments { get; set; }
    }
}
