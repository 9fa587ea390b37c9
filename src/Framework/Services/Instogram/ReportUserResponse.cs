/*
 * Reply to a user report: it adds no fields to the base response and returns an empty validation
 * string.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram {

    public class ReportUserResponse : GGRESTBaseResponse {
        public ReportUserResponse() { }

        public override string CreateValidationString(string i_sharedS) {
            return string.Empty;
        }
    }
}
