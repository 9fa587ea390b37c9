/*
 * Drives one offer row in the CRM offer menu. SetInfo fills the price, name, discount badge and
 * icon, then subscribes to the update and expire events. Those events set the countdown text and
 * mark the row expired. A tap opens the offer popup unless the offer has expired, has been
 * withdrawn, or is pending purchase. OnDestroy removes both event listeners.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class Component_NGUI_CRMShopMenuScrollItem : MonoBehaviour
{
    public UIButton m_button;
    public UISprite m_icon;
    public UILabel m_productName;
    public UILabel m_cost;
    public UILabel m_remainingTime;
    public UILabel m_discount;
    public GameObject gemIcon;

    public MDCRMOffer m_offer;
    /// <summary>
    /// Set by the expire event. Once set, taps on this row are ignored.
    /// </summary>
    bool isExpired = false;

    void OnDestroy()
    {
        BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    public void Event_Pressed()
    {
        if (isExpired)
        {
            return;
        }
        // Ignores taps for offers the service no longer lists and for the offer whose purchase is
        // pending.
        if (!BrataRen.MergeDragons.LorraVex.GetCRMOfferService().GetOffers().Contains(m_offer) || BrataRen.MergeDragons.LorraVex.GetCRMOfferService().GetPendingPurchaseOffer() == m_offer)
        {
            return;
        }
        GGAnalyticsHelper.SendCRMOfferEvent("item_click", m_offer, null);
        // HideMenu destroys every row, this one included. Unity defers Destroy until the end of
        // the frame, so the ShowPopup call below still runs.
        Component_NGUI_CRMOfferMenu.HideMenu();
        LorraVex.GetCRMOfferService().ShowPopup(m_offer, false, true);
    }

    public void SetInfo(MDCRMOffer offer)
    {
        m_offer = offer;
        // Gem offers show the numeric gem price. All other offers show the store's localized price
        // string.
        m_cost.text = offer.IsGemPurchase ? offer.Price.ToString() : offer.LocalizedPrice.ToString();
        m_productName.text = offer.GetLocalizedName();
        // On initialization, show no timer string
        m_remainingTime.text = string.Empty;

        // The badge's parent is hidden when Savings is 0 or less. For example, Savings 0.35
        // becomes FloorToInt(35) and displays as "-35%".
        m_discount.transform.parent.gameObject.SetActive(offer.Savings > 0);
        m_discount.text = "-" + Mathf.FloorToInt(offer.Savings * 100) + "%";

        gemIcon.SetActive(offer.IsGemPurchase);

        var isPremiumLandOffer = CRMOfferConstants.IsPremiumLand(offer.BundleId);
        if (isPremiumLandOffer)
        {
            m_icon.spriteName = "New_Premium_Land_icon";
        }
        else
        {
            // Starts as true, so an offer with no items also gets the gem-style icon. A single
            // non-gem item switches the icon to the generic CRM sprite.
            var allItemsAreGems = true;
            foreach (var item in offer.OfferedItems)
            {
                allItemsAreGems &= item.Type == OfferItemType.GEM;
            }

            m_icon.spriteName = allItemsAreGems ? string.Format("{0}_icon", "camp_entry_offer") : "NewCrmOffer_icon";
        }


        // Set the listener for time tick updates, not we can't use the timer events
        // directly because we won't be notified when the CRM service is initialized
        // after the main menu is initialized
        BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener(
            "crm_offer_event_update", OnCRMOfferUpdated, false);

        BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener(
            "crm_offer_event_expire", OnCRMOfferEnded, false);
    }

    /// <summary>
    /// Each row hears the events for every offer and filters on offer_id. The payload must hold a
    /// string under offer_id and a boxed double under timer, or the casts throw.
    /// </summary>
    private void OnCRMOfferUpdated(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        var offerId = (string)i_eventpayload["offer_id"];
        var timer = (double)i_eventpayload["timer"];

        if (!m_offer.Id.Equals(offerId)) return;

        m_remainingTime.text = Timer.GetDisplayString((float)timer, false);
    }

    /// <summary>
    /// Marks only the matching row as expired. The row stays in the menu until the polling rebuild
    /// in the offer menu drops it.
    /// </summary>
    private void OnCRMOfferEnded(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        var offerId = (string)i_eventpayload["offer_id"];

        if (!m_offer.Id.Equals(offerId)) return;

        m_remainingTime.text = "Expired";
        isExpired = true;
    }
}
