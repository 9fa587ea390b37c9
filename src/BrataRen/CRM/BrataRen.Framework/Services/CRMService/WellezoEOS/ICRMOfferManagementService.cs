using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    /// <summary>
    /// The CRM offers: requesting them, showing them and keeping track of their timers and purchases.
    /// </summary>
    public interface ICRMOfferManagementService : IService
    {
        void RequestOffer(string experimentID, Dictionary<string, object> attributes, bool requireWelcompApproval = false);

        void LoadOffers();

        List<MDCRMOffer> GetOffers();

        bool ShowOffer(MDCRMOffer offer = null);

        void ShowPopup(MDCRMOffer offer, bool isFirstTime = false, bool fromShop = false);

        void GetOfferImage(MDCRMOffer offer, Action<Texture2D> onSuccess);

        int GetShowCount(string offerID);

        void SetPendingPurchaseOffer(MDCRMOffer offer);

        MDCRMOffer GetPendingPurchaseOffer();

        void OnOfferPurchased(string offerID);

        void ExpireOffer(string id);
    }
}
