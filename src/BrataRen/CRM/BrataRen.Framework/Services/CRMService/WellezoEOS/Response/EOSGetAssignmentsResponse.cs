using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS.Response
{
    /// <summary>
    /// Answer of an EOS assignments call: per experiment, the variant and its variables, or an error.
    /// </summary>
    public class EOSGetAssignmentsResponse
    {
        public class Assignment
        {
            [JsonProperty(PropertyName = "experiment")]
            public string Experiment { get; set; }

            [JsonProperty(PropertyName = "variant")]
            public string Variant { get; set; }

            [JsonProperty(PropertyName = "variables")]
            public AssignmentVariables Variables { get; set; }

            [JsonProperty(PropertyName = "error")]
            public AssignmentError Error { get; set; }
        }

        public class AssignmentVariables
        {
            [JsonProperty(PropertyName = "data")]
            public string Data { get; set; }
        }

        public class AssignmentError
        {
            [JsonProperty(PropertyName = "code")]
            public string Code { get; set; }

            [JsonProperty(PropertyName = "message")]
            public string Message { get; set; }
        }

        [JsonProperty(PropertyName = "data")]
        public List<Assignment> Data { get; set; }
    }
}
