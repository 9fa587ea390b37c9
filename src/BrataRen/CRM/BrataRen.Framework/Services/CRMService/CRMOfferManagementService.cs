/*
 * Runs the lifecycle of CRM offers. Offers from CRMRequestController are filtered, get their image
 * through CRMImageDownloader, are added to the active list, and are shown as a popup and HUD
 * button on a timer until ExpireOffer moves them into history. The shared state is three
 * collections, each saved as JSON under its own key: active offers, historic offers with show
 * counters, and purchased IDs. Start must run first, and LoadOffers must run before MakeNewOffer,
 * ExpireOffer or OnOfferPurchased, since it is the only place these collections are assigned.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.CRMService
{
    public class CRMOfferManagementService : AbstractService, ICRMOfferManagementService
    {
        /// <summary>
        /// Update events carry offer_id and timer (remaining seconds); expire events carry only
        /// offer_id.
        /// </summary>
        public const string EVENT__OFFER_UPDATE = "crm_offer_event_update";
        public const string EVENT__OFFER_EXPIRE = "crm_offer_event_expire";

        public const string EVENT_KEY__OFFER_ID = "offer_id";
        public const string EVENT_KEY__TIMER = "timer";

        private const string PERSISTENCY__CRM_OFFERS = "crm_offers";
        /// <summary>
        /// The v2 key stores a dictionary of HistoricOffer by ID. The v1 key held a plain list of
        /// IDs, which LoadOffers converts and then removes.
        /// </summary>
        private const string PERSISTENCY__HISTORIC_CRM_OFFERS = "historic_crm_offers_v2";
        private const string PERSISTENCY__HISTORIC_CRM_OFFERS_V1 = "historic_crm_offers";
        private const string PERSISTENCY__PURCHASED_OFFERS = "purchased_crm_offers";


        [ServiceDependency(typeof(IPersistencyService))]
        IPersistencyService persistencyService;

        [ServiceDependency(typeof(ITimerService))]
        ITimerService timerService;

        [ServiceDependency(typeof(ICRMServiceForOffer))]
        ICRMServiceForOffer crmServiceForOffer;

        /// <summary>
        /// Holds both shown and not-yet-shown offers; IsShowed separates them, and GetOffers
        /// returns only the shown ones.
        /// </summary>
        List<MDCRMOffer> activeOffers;

        // key is offer id
        Dictionary<string, HistoricOffer> historicOffers;

        /// <summary>
        /// MakeNewOffer refuses any ID listed here, so a purchased offer is never offered again.
        /// </summary>
        List<string> purchasedOffers;

        CRMImageDownloader _imageDownloader;

        CRMRequestController _crmRequestController;

        /// <summary>
        /// Held only in memory, between SetPendingPurchaseOffer and GetPendingPurchaseOffer; it is
        /// not persisted.
        /// </summary>
        MDCRMOffer _pendingPurchaseOffer;


        public CRMOfferManagementService() : base(null) { }

        public void Awake() { }

        public void Start()
        {
            // Building the downloader also deletes image files that have gone unused beyond its
            // cooldown.
            _imageDownloader = new CRMImageDownloader(persistencyService);
            _crmRequestController = new CRMRequestController(persistencyService, crmServiceForOffer, timerService, des);
            _crmRequestController.OnNewOffer += OnNewOffer;

            // Once billing is ready, the first pending offer that may be shown is shown.
            Billing.OnReady += OnBillingReady;
        }

        public void Destroy()
        {
            // Assumes Start has run, since _crmRequestController is dereferenced.
            _crmRequestController.OnNewOffer -= OnNewOffer;
            Billing.OnReady -= OnBillingReady;
        }

        private void OnBillingReady()
        {
            ShowOffer();
        }

        private void OnNewOffer(CRMOffer crmOffer)
        {
            MDCRMOffer offer = new MDCRMOffer(crmOffer);

            MakeNewOffer(offer);
        }

        public void SetPendingPurchaseOffer(MDCRMOffer offer)
        {
            _pendingPurchaseOffer = offer;
        }

        public MDCRMOffer GetPendingPurchaseOffer()
        {
            return _pendingPurchaseOffer;
        }

        /// <summary>
        /// Adds the ID only once, but saves on every call.
        /// </summary>
        public void OnOfferPurchased(string offerID)
        {
            if (!purchasedOffers.Contains(offerID))
            {
                purchasedOffers.Add(offerID);
            }

            SavePurchasedOffers();
        }

        public int GetShowCount(string offerID)
        {
            if (historicOffers.ContainsKey(offerID))
            {
                // Returns the number this showing would be: an offer shown twice before gets 3,
                // and an unseen offer gets 1.
                return historicOffers[offerID].showCounter + 1;
            }

            return 1;
        }

        public void RequestOffer(string experimentID, Dictionary<string, object> attributes, bool overwrite = false)
        {
            _crmRequestController.RequestOffer(experimentID, attributes, overwrite);
        }

        public void ExpireOffer(string id)
        {
            // The offer is looked up by ID because LoadOffers, called at the end, replaces
            // activeOffers with freshly deserialized objects, so references held elsewhere may no
            // longer be in the list.
            MDCRMOffer offerToExpire = GetOfferWithID(id);

            if (offerToExpire == null)
            {
                return;
            }

            if (!activeOffers.Contains(offerToExpire))
            {
                return;
            }

            if (!historicOffers.ContainsKey(offerToExpire.Id))
            {
                historicOffers.Add(offerToExpire.Id, new HistoricOffer(offerToExpire.Id));
            }

            // Each expiry counts as one showing, which CanShowAgain later checks in MakeNewOffer.
            historicOffers[offerToExpire.Id].IncreaseShowCounter();
            SaveHistoricOffers();

            if (offerToExpire.HasImage)
            {
                // Releasing the texture stamps its last use, which starts the on-disk cooldown for
                // that image.
                _imageDownloader.RemoveFromCache(offerToExpire.ImageLink);
            }

            CancelTimer(offerToExpire);

            activeOffers.Remove(offerToExpire);

            // Hides the button only when no shown offer remains.
            HideButton();

            SaveOffers();

            // Reloading restarts timers for the remaining offers, tries to show unshown ones, and
            // asks the controller for the next request.
            LoadOffers();
        }


        public void MakeNewOffer(MDCRMOffer offer)
        {
            // An offer without items is a holdout. It is logged once and recorded in history with
            // one showing, so it is not treated as new again, but it never becomes active.
            if (offer.OfferedItems == null || offer.OfferedItems.Count == 0)
            {
                if (!historicOffers.ContainsKey(offer.Id))
                {
                    GGAnalyticsHelper.SendCRMOfferEvent("holdout", offer, null);
                    historicOffers.Add(offer.Id, new HistoricOffer(offer.Id));
                    historicOffers[offer.Id].IncreaseShowCounter();
                }
                return;
            }

            bool isValidOffer = CRMOfferManager.Instance.IsValidOffer(offer);

            if (!isValidOffer)
            {
                return;
            }

            if (purchasedOffers.Contains(offer.Id))
            {
                return;
            }

            if (GetOfferWithID(offer.Id) != null)
            {
                return;
            }

            // A previously expired offer may return only when CanShowAgain accepts its show count
            // and cooldown.
            if (historicOffers.ContainsKey(offer.Id) && !historicOffers[offer.Id].CanShowAgain(offer.ShowCount, offer.CooldownAfterPrevious))
            {
                return;
            }

            if (!offer.HasImage)
            {
                CreateOffer(offer);
            }
            else
            {
                // With an image, creation waits for the download; if every attempt fails, the
                // callback never runs and the offer is not created.
                GetOfferImage(offer, delegate (Texture2D sprite)
                {
                    CreateOffer(offer);
                });
            }
        }

        private void CreateOffer(MDCRMOffer offer)
        {
            // Checked again because the image callback can arrive after another path has already
            // created an offer with this ID.
            if (GetOfferWithID(offer.Id) != null)
            {
                return;
            }

            // A fresh GUID per creation keeps timer IDs distinct, e.g. "level_offer_" followed by
            // a new GUID, so this timer cannot clash with the stopped timer of an earlier showing.
            offer.TimerId = offer.Id + "_" + Guid.NewGuid();

            activeOffers.Add(offer);

            ShowOffer(offer);

            SaveOffers();
        }

        public bool ShowOffer(MDCRMOffer offer = null)
        {
            // Returns false before LoadOffers has run.
            if (activeOffers == null)
            {
                return false;
            }

            if (offer == null)
            {
                // With no offer given, this picks the first unshown offer in list order whose type
                // CanShowPopup allows.
                for (int i = 0; i < activeOffers.Count; i++)
                {
                    MDCRMOffer loyaltyOffer = activeOffers[i];

                    if (loyaltyOffer.IsShowed)
                    {
                        continue;
                    }

                    string offerType = loyaltyOffer.OfferType;
                    bool canShowPopup = CRMOfferManager.Instance.CanShowPopup(offerType);

                    if (canShowPopup)
                    {
                        offer = loyaltyOffer;
                        break;
                    }
                }
            }
            else
            {
                bool canShowPopup = CRMOfferManager.Instance.CanShowPopup(offer.OfferType);
                if (!canShowPopup)
                {
                    return false;
                }
            }


            if (offer != null)
            {
                offer.StartDate = DateTime.UtcNow;

                // One-time offers get no timer and no HUD button; LoadOffers expires any shown
                // one-time offer on the next load.
                if (!offer.IsOneTime)
                {
                    StartTimer(offer, offer.Duration, delegate (double d)
                    {
                        EventDispatcher.DispatchEvent(EVENT__OFFER_UPDATE, new Dictionary<string, object>()
                        {
                            {EVENT_KEY__OFFER_ID, offer.Id},
                            {EVENT_KEY__TIMER, d}
                        });
                    }, delegate ()
                    {
                        EventDispatcher.DispatchEvent(EVENT__OFFER_EXPIRE, new Dictionary<string, object>()
                        {
                            {EVENT_KEY__OFFER_ID, offer.Id}
                        });
                        GGAnalyticsHelper.SendCRMOfferEvent("expired", offer, null);
                        ExpireOffer(offer.Id);
                    });
                    // Set to the full duration at once; the timer listener overwrites it on each
                    // tick.
                    offer.RemainingTime = offer.Duration.TotalSeconds;

                    ShowButton(offer);
                }

                // The price text comes from the premium currency pack that matches the offer's
                // bundle ID.
                offer.LocalizedPrice = PremiumCurrencyPackDefinition.GetCRMOffer(offer.BundleId).LocalizedCost;

                offer.IsShowed = true;

                SaveOffers();


                ShowPopup(offer, true);
                // True only when a popup was shown.
                return true;
            }

            return false;
        }

        public List<MDCRMOffer> GetOffers()
        {
            List<MDCRMOffer> offers = new List<MDCRMOffer>();

            foreach (MDCRMOffer o in activeOffers)
            {
                if (o.IsShowed)
                {
                    offers.Add(o);
                }
            }

            return offers;
        }

        public MDCRMOffer GetOfferWithID(string id)
        {
            // Uses the null-conditional operator, so it returns null before LoadOffers has run as
            // well as when no offer has the ID.
            return activeOffers?.Find(o => o.Id == id);
        }

        public void ShowPopup(MDCRMOffer offer, bool isFirstTime = false, bool fromShop = false)
        {
            PopupManager.Show(new ModalCRMOfferBundleDefinition(offer, isFirstTime, fromShop), PopupAdditionMode.STACK);
        }

        public void ShowButton(MDCRMOffer crmOffer)
        {
            // Nothing is shown outside the world map or a home area, or when the matching UI
            // handler is absent. When the button is shown, a visible event is sent for every entry
            // in activeOffers, not only for the given offer.
            if (Game.InWorld && WorldMap_UIEventHandler.Exists)
            {
                WorldMap_UIEventHandler.Instance.ShowCRMOfferButton(crmOffer);

                foreach (MDCRMOffer active in activeOffers)
                {
                    GGAnalyticsHelper.SendCRMOfferEvent("visible", active, null);
                }
            }
            else if (Game.InAHomeArea && InLevel_UIEventHandler.Exists)
            {
                InLevel_UIEventHandler.Instance.ShowCRMOfferButton(crmOffer);

                foreach (MDCRMOffer active in activeOffers)
                {
                    GGAnalyticsHelper.SendCRMOfferEvent("visible", active, null);
                }
            }
        }

        private void HideButton()
        {
            // Any shown offer keeps the button, so it is hidden only after the last shown offer is
            // gone.
            if (activeOffers != null)
            {
                foreach (MDCRMOffer activeOffer in activeOffers)
                {
                    if (activeOffer.IsShowed)
                    {
                        return;
                    }
                }
            }

            if (Game.InWorld && WorldMap_UIEventHandler.Exists)
            {
                WorldMap_UIEventHandler.Instance.HideCRMOfferButton();
            }
            else if (Game.InAHomeArea && InLevel_UIEventHandler.Exists)
            {
                InLevel_UIEventHandler.Instance.HideCRMOfferButton();
            }
        }




        public void LoadOffers()
        {
            // Old timers are stopped before the lists are replaced, so a reload does not leave two
            // listeners for the same offer.
            if (activeOffers != null)
            {
                for (int i = 0; i < activeOffers.Count; i++)
                {
                    CancelTimer(activeOffers[i]);
                }
            }

            string jsonOffers = persistencyService.GetString(PERSISTENCY__CRM_OFFERS, string.Empty);
            // An empty stored string deserializes to null, which becomes an empty collection.
            activeOffers = JsonConvert.DeserializeObject<List<MDCRMOffer>>(jsonOffers) ?? new List<MDCRMOffer>();

            string jsonHistOffers = persistencyService.GetString(PERSISTENCY__HISTORIC_CRM_OFFERS, string.Empty);
            historicOffers = JsonConvert.DeserializeObject<Dictionary<string, HistoricOffer>>(jsonHistOffers) ?? new Dictionary<string, HistoricOffer>();

            string jsonPurchasedOffers = persistencyService.GetString(PERSISTENCY__PURCHASED_OFFERS, string.Empty);
            purchasedOffers = JsonConvert.DeserializeObject<List<string>>(jsonPurchasedOffers) ?? new List<string>();

            List<MDCRMOffer> offersToExpire = new List<MDCRMOffer>();
            bool isButtonShown = false;
            for (int i = 0; i < activeOffers.Count; i++)
            {
                MDCRMOffer offer = activeOffers[i];
                if (offer.IsShowed)
                {
                    // Example: a StartDate of 10:00 UTC with a 24-hour duration, loaded at 06:00
                    // UTC the next day, leaves 4 hours, so a 4-hour timer starts. Loaded at 11:00
                    // instead, the value is negative and the offer is expired.
                    TimeSpan timeLeft = offer.StartDate + offer.Duration - DateTime.UtcNow;
                    if (timeLeft.TotalSeconds <= 0 || offer.IsOneTime)
                    {
                        offersToExpire.Add(offer);
                    }
                    else
                    {
                        StartTimer(offer, timeLeft, delegate (double d)
                        {
                            EventDispatcher.DispatchEvent(EVENT__OFFER_UPDATE, new Dictionary<string, object>()
                            {
                                {EVENT_KEY__OFFER_ID, offer.Id},
                                {EVENT_KEY__TIMER, d}
                            });
                        }, delegate ()
                        {
                            EventDispatcher.DispatchEvent(EVENT__OFFER_EXPIRE, new Dictionary<string, object>()
                            {
                                {EVENT_KEY__OFFER_ID, offer.Id}
                            });
                            GGAnalyticsHelper.SendCRMOfferEvent("expired", offer, null);
                            ExpireOffer(offer.Id);
                        });

                        // Only the first offer whose timer is restarted triggers ShowButton.
                        if (!isButtonShown)
                        {
                            ShowButton(offer);
                            isButtonShown = true;
                        }
                    }
                }
                else
                {
                    // Unshown offers get another chance here; ShowOffer may still refuse them.
                    ShowOffer(offer);
                }
            }

            // Expiry waits until after the loop because ExpireOffer removes from and reloads
            // activeOffers.
            for (int i = offersToExpire.Count - 1; i >= 0; i--)
            {
                ExpireOffer(offersToExpire[i].Id);
                GGAnalyticsHelper.SendCRMOfferEvent("expired", offersToExpire[i], null);
            }

            // Migrating old storage of offers to new one
            if (persistencyService.HasKey(PERSISTENCY__HISTORIC_CRM_OFFERS_V1))
            {
                string oldJsonHistoricOffers = persistencyService.GetString(PERSISTENCY__HISTORIC_CRM_OFFERS_V1, string.Empty);
                persistencyService.Remove(PERSISTENCY__HISTORIC_CRM_OFFERS_V1);
                if (!string.IsNullOrEmpty(oldJsonHistoricOffers))
                {
                    // Each v1 ID becomes a history entry with one showing unless the v2 history
                    // already has it. The v1 key is removed first, so the migration runs only
                    // once.
                    List<string> oldHistoricOffers = JsonConvert.DeserializeObject<List<string>>(oldJsonHistoricOffers);
                    foreach (string offerID in oldHistoricOffers)
                    {
                        if (!historicOffers.ContainsKey(offerID))
                        {
                            historicOffers.Add(offerID, new HistoricOffer(offerID));
                            historicOffers[offerID].IncreaseShowCounter();
                        }
                    }
                }

                SaveHistoricOffers();
                des.Info("Migrated historic offers list.");
            }

            // These run on every load, including the reloads that ExpireOffer triggers.
            _crmRequestController.MigrateV1Requests();
            _crmRequestController.RequestNext();
        }

        public void GetOfferImage(MDCRMOffer offer, Action<Texture2D> onSuccess)
        {
            string imageURL = offer.ImageLink;

            _imageDownloader.GetImage(imageURL, onSuccess);
        }

        void SaveOffers()
        {
            string jsonString = JsonConvert.SerializeObject(activeOffers);
            persistencyService.SetString(PERSISTENCY__CRM_OFFERS, jsonString, true);
        }

        void SavePurchasedOffers()
        {
            string jsonData = JsonConvert.SerializeObject(purchasedOffers);
            persistencyService.SetString(PERSISTENCY__PURCHASED_OFFERS, jsonData, true);
        }

        void SaveHistoricOffers()
        {
            string jsonData = JsonConvert.SerializeObject(historicOffers);
            persistencyService.SetString(PERSISTENCY__HISTORIC_CRM_OFFERS, jsonData, true);
        }

        void StartTimer(MDCRMOffer offer, TimeSpan duration, Action<double> updateCallback, Action endCallback)
        {
            // The timer is keyed by the offer's TimerId, which CancelTimer later uses to stop it.
            TimerData timerData = new TimerData(offer.TimerId, DateTime.UtcNow, duration.TotalSeconds, false);

            timerService.AddTimer(timerData, true);

            timerService.AddListener(timerData.ID, delegate (string i_timerID, double i_duration, double i_remaining, EnumTimerStatus i_timerStatus)
            {
                var timer = timerService.GetTimer(i_timerID);
                // On each tick before expiry, this copies the remaining time to the offer, reports
                // it, and re-checks validity, expiring the offer early once it is no longer valid.
                if (timer.Status != EnumTimerStatus.EXPIRED && updateCallback != null)
                {
                    offer.RemainingTime = timer.RemainingTime;
                    updateCallback(timer.RemainingTime);

                    bool isValidOffer = CRMOfferManager.Instance.IsValidOffer(offer);
                    if (!isValidOffer)
                    {
                        ExpireOffer(offer.Id);
                    }
                }
                // On expiry the end callback runs first, and then the timer is stopped.
                if (timer.Status == EnumTimerStatus.EXPIRED && endCallback != null)
                {
                    endCallback();
                    timerService.StopTimer(timerData.ID);
                }
            });
        }

        void CancelTimer(MDCRMOffer offer)
        {
            timerService.StopTimer(offer.TimerId);
        }
    }
}
