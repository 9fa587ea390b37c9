using System;
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// Queue of the offer requests (one per experiment), persisted and sent one at a time to the CRM backend;
    /// a failed request waits RETRY_DELAY_SECONDS before the next try.
    /// </summary>
    public class CRMRequestController
    {
        private const string PERSISTENCY__OFFER_REQUESTS = "crm_offer_requests_v2";
        private const string PERSISTENCY__OFFER_REQUESTS_V1 = "crm_offer_requests";
        private const double RETRY_DELAY_SECONDS = 60;

        private class OfferRequest
        {
            public string ExperimentID;
            public Dictionary<string, object> Attributes;
        }

        public event Action<CRMOffer> OnNewOffer;

        private readonly IPersistencyService persistencyService;
        private readonly ICRMServiceForOffer crmServiceForOffer;
        private readonly ITimerService timerService;
        private readonly LogWriter logger;

        private readonly List<OfferRequest> pendingRequests;
        private bool isRequesting;
        private DateTime nextTryTime = DateTime.MinValue;

        public CRMRequestController(IPersistencyService i_persistencyService, ICRMServiceForOffer i_crmServiceForOffer, ITimerService i_timerService, LogWriter i_logger)
        {
            persistencyService = i_persistencyService;
            crmServiceForOffer = i_crmServiceForOffer;
            timerService = i_timerService;
            logger = i_logger;

            string json = persistencyService.GetString(PERSISTENCY__OFFER_REQUESTS, string.Empty);
            pendingRequests = JsonConvert.DeserializeObject<List<OfferRequest>>(json) ?? new List<OfferRequest>();
        }

        public void RequestOffer(string i_experimentID, Dictionary<string, object> i_attributes, bool i_overwrite)
        {
            OfferRequest pending = pendingRequests.Find(r => r.ExperimentID == i_experimentID);
            if (pending == null)
            {
                pendingRequests.Add(new OfferRequest { ExperimentID = i_experimentID, Attributes = i_attributes });
            }
            else if (i_overwrite)
            {
                pending.Attributes = i_attributes;
            }
            else
            {
                return;
            }

            save();
            RequestNext();
        }

        public void RequestNext()
        {
            if (isRequesting || pendingRequests.Count == 0 || timerService.UtcNow() < nextTryTime)
            {
                return;
            }

            isRequesting = true;
            OfferRequest request = pendingRequests[0];
            crmServiceForOffer.GetOffer(request.ExperimentID, request.Attributes, offer =>
            {
                isRequesting = false;
                pendingRequests.Remove(request);
                save();

                if (offer != null)
                {
                    OnNewOffer?.Invoke(offer);
                }

                RequestNext();
            }, error =>
            {
                isRequesting = false;
                nextTryTime = timerService.UtcNow().AddSeconds(RETRY_DELAY_SECONDS);
                logger?.Info("Offer request for " + request.ExperimentID + " failed: " + error);
            });
        }

        public void MigrateV1Requests()
        {
            if (!persistencyService.HasKey(PERSISTENCY__OFFER_REQUESTS_V1))
            {
                return;
            }

            string json = persistencyService.GetString(PERSISTENCY__OFFER_REQUESTS_V1, string.Empty);
            persistencyService.Remove(PERSISTENCY__OFFER_REQUESTS_V1);

            List<string> experimentIDs = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<string>>(json);
            if (experimentIDs != null)
            {
                foreach (string experimentID in experimentIDs)
                {
                    if (pendingRequests.Find(r => r.ExperimentID == experimentID) == null)
                    {
                        pendingRequests.Add(new OfferRequest { ExperimentID = experimentID, Attributes = new Dictionary<string, object>() });
                    }
                }
            }

            save();
            logger?.Info("Migrated v1 offer requests.");
        }

        private void save()
        {
            persistencyService.SetString(PERSISTENCY__OFFER_REQUESTS, JsonConvert.SerializeObject(pendingRequests), true);
        }
    }
}
