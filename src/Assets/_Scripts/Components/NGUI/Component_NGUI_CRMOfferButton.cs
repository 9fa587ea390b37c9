/*
 * Shows the button for one CRM offer and keeps its countdown label current. Show stores the offer,
 * activates the button, subscribes to the offer update and expire events, and picks the background
 * sprite. The handlers ignore events whose offer_id differs from this offer's Id. Hide and
 * OnDestroy both unsubscribe, and an expire event for this offer calls Hide.
 */
using BrataRen.Framework.Core.EventSystem;
using BrataRen.MergeDragons;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class Component_NGUI_CRMOfferButton : MonoBehaviour
{
    [SerializeField] public UISprite Background;
    [SerializeField] public UILabel m_remainingTime;

    private MDCRMOffer m_offer;

    public void Show(MDCRMOffer offer)
    {
        m_offer = offer;

        this.gameObject.SetActive(true);
        EventDispatcher.AddEventListener("crm_offer_event_update", this.OnCRMOfferUpdated, false);
        EventDispatcher.AddEventListener("crm_offer_event_expire", this.OnCRMOfferEnded, false);

        // A premium-land bundle gets its own sprite and skips the item check. Otherwise the gem
        // sprite is used only if every offered item is a GEM; an empty item list also counts as
        // gems-only.
        bool isPremiumLand = CRMOfferConstants.IsPremiumLand(offer.BundleId);
        if (isPremiumLand)
        {
            Background.spriteName = "New_Land_Offer_Button";
            return;
        }

        bool onlyGems = true;
        foreach (var item in offer.OfferedItems)
        {
            onlyGems &= item.Type == OfferItemType.GEM;
        }
        Background.spriteName = onlyGems ? "camp_entry_offer_button" : "New_Offer_Button";
    }

    private void OnDestroy()
    {
        EventDispatcher.RemoveEventListener("crm_offer_event_update", this.OnCRMOfferUpdated);
        EventDispatcher.RemoveEventListener("crm_offer_event_expire", this.OnCRMOfferEnded);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        EventDispatcher.RemoveEventListener("crm_offer_event_update", this.OnCRMOfferUpdated);
        EventDispatcher.RemoveEventListener("crm_offer_event_expire", this.OnCRMOfferEnded);
    }

    public void Event_Pressed()
    {
        Component_NGUI_CRMOfferMenu.TriggerMenu(false);
        GGAnalyticsHelper.SendCRMOfferEvent("store_open", null, null);
    }

    private void OnCRMOfferUpdated(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string offerId = (string)i_eventpayload["offer_id"];
        // The payload must carry offer_id as a string and timer as a boxed double, or these casts
        // throw.
        double remainingTime = (double)i_eventpayload["timer"];

        if (!m_offer.Id.Equals(offerId)) return;

        m_remainingTime.text = Timer.GetDisplayString((float)remainingTime, false, 2);
    }

    private void OnCRMOfferEnded(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string offerId = (string)i_eventpayload["offer_id"];

        if (!m_offer.Id.Equals(offerId)) return;

        Hide();
    }
}
