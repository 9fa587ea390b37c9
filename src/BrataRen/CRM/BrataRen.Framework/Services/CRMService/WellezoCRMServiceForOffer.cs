using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.ID;
using BrataRen.MergeDragons;
using Newtonsoft.Json;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// Asks Wellezo EOS for the variant an offer experiment assigns to the player; the variant's data is the offer.
    /// </summary>
    public class WellezoCRMServiceForOffer : AbstractService, ICRMServiceForOffer
    {
        private const string EOS_API_VERSION = "3";
        private const float EOS_TIMEOUT_SECONDS = 15f;

        [ServiceDependency(typeof(IZIDService))]
        private IZIDService zidService;

        private WellezoEOSAdapter eosAdapter;

        public WellezoCRMServiceForOffer() : base(null) { }

        public void Awake()
        {
            string appID = Context.Context.GetInstance().GetData("ctx/crmservice", "zyngaappid") as string;
            eosAdapter = new WellezoEOSAdapter(appID, EOS_API_VERSION, null, EOS_TIMEOUT_SECONDS);
        }

        public void Start() { }

        public void Destroy() { }

        public void GetOffer(string i_experimentID, Dictionary<string, object> i_attributes, Action<CRMOffer> i_onSuccess, Action<string> i_onError)
        {
            zidService.GetZID(zid =>
            {
                var request = new EOSGetAssignmetsRequest
                {
                    Attributes = i_attributes ?? new Dictionary<string, object>(),
                    Assignments = new List<Dictionary<string, object>>
                    {
                        new Dictionary<string, object> { { "experiment", i_experimentID } }
                    }
                };

                eosAdapter.GetAssignments(Guid.NewGuid().ToString(), zid, request, (requestID, response, rawResponse) =>
                {
                    EOSGetAssignmentsResponse.Assignment assignment = response?.Data?.Find(a => a.Experiment == i_experimentID);
                    if (assignment == null)
                    {
                        i_onError?.Invoke("INVALID_RESPONSE");
                    }
                    else if (assignment.Error != null)
                    {
                        if (assignment.Error.Code == "PLATFORM_NOT_FOUND")
                        {
                            i_onSuccess?.Invoke(null);
                        }
                        else
                        {
                            i_onError?.Invoke(assignment.Error.Code);
                        }
                    }
                    else
                    {
                        string data = assignment.Variables?.Data;
                        i_onSuccess?.Invoke(string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<CRMOffer>(data));
                    }
                }, (requestID, error, rawResponse) =>
                {
                    i_onError?.Invoke(error.ErrorCode + " - " + error.ErrorMessage);
                });
            }, () =>
            {
                i_onError?.Invoke("zid retrieval failed");
            });
        }
    }
}
