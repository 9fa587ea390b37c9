/*
 * Defines a dialog definition that carries a CRM offer into the ModalDialog_CRMOffer popup, plus
 * the popup that renders the offer and handles its purchase. InitFromDefinition fills the labels,
 * builds item rows or requests an offer image, plays the show transition and subscribes to the
 * offer update and expire events. Hide and OnHide undo this work: they clear the static active
 * offer and call the offer service's ShowOffer with null. The active offer sits in a static field
 * beside a static shop flag, so IsShowingOffer can be asked without an instance. A gem offer is
 * charged and rewarded at once, while a billing offer is recorded as pending before the store
 * purchase starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.MergeDragons;

using I2.Loc;
using BrataRen.MergeDragons.UI;

/// <summary>
/// Carries the offer and two flags into the popup; the constructor also turns off closing by
/// tapping outside.
/// </summary>
public class ModalCRMOfferBundleDefinition : ModalDialogDefinition
{

    public ModalCRMOfferBundleDefinition(MDCRMOffer crmOffer, bool isFirstTime = false,
        bool isFromShop = false)
        : base("ModalDialog_CRMOffer")
    {
        this.crmOffer = crmOffer;
        this.isFirstTime = isFirstTime;
        this.isFromShop = isFromShop;
        SetExternalTapClose(false); // This will prevent user from accidentally interacting the screen beneath the modal, and prevent accidental purchase as a result
    }

    public readonly MDCRMOffer crmOffer;
    public bool isFirstTime;
    public bool isFromShop;
}

public class Modal_CRMOffer : MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{
    #region GUI Variable Declaration
    [SerializeField]
    private Component_NGUI_UITransition transition;
    [SerializeField]
    private UILabel packNameLabel;
    [SerializeField]
    private UILabel remainingTimeLabel;
    [SerializeField]
    private UILabel buyLabel;
    [SerializeField]
    private UILabel savingsLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UIButton buyButton;
    [SerializeField]
    private UISprite backgroundSprite;
    [SerializeField]
    private UITexture offerImage;
    [SerializeField]
    private UIGrid offerGrid;
    [SerializeField]
    private GameObject gemIcon;
    [Header("OneTimeClosePopup")]
    [SerializeField]
    private GameObject modal;

    /// <summary>
    /// Static, so it is shared by every instance and outlives the popup object; OnHide sets it back
    /// to null and IsShowingOffer reads it.
    /// </summary>
    private static MDCRMOffer activeCRMOffer = null;
    /// <summary>
    /// Rows created by PopulateOfferMenu; stays null until the first populate.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> offeredItemObjects = null;

    private bool isFromShop;
    /// <summary>
    /// Set when a gem purchase can't be afforded and the not-enough-currency flow opens; cleared by
    /// the next InitFromDefinition.
    /// </summary>
    private static bool isOnShop = false;

    #endregion

    #region GUI Event Delegates
    /// <summary>
    /// Removing the listeners here as well as in OnHide means a destroyed popup leaves no handler
    /// registered with the dispatcher.
    /// </summary>
    private void OnDestroy()
    {
        EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    private void OnCRMOfferUpdated(string i_eventType, System.Collections.Generic.Dictionary<string, object> i_eventPayload)
    {
        // The payload must hold a string offer_id and a double timer; a missing key or another
        // type makes this code throw.
        string offerId = (string)i_eventPayload["offer_id"];
        double timeLeftOnOffer = (double)i_eventPayload["timer"];

        // Events for other offers are ignored, and the label changes only while the active offer
        // is still in the service's offer list.
        if (!activeCRMOffer.Id.Equals(offerId))
        {
            return;
        }

        if (!LorraVex.GetCRMOfferService().GetOffers().Contains(activeCRMOffer))
        {
            return;
        }
        if (!activeCRMOffer.IsOneTime) // No need to update remaining time if it has no timer (one-time offerings aren't programmed to have a timer)
            remainingTimeLabel.text = Timer.GetDisplayString((float)timeLeftOnOffer);
    }

    private void OnCRMOfferEnded(string i_eventType, System.Collections.Generic.Dictionary<string, object> i_eventPayload)
    {
        // Any expire event for the active offer closes the popup through Hide, which also runs the
        // OnHide cleanup.
        string offerId = (string)i_eventPayload["offer_id"];

        if (!activeCRMOffer.Id.Equals(offerId))
        {
            return;
        }

        Hide();
    }
    #endregion


    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // The definition must be a ModalCRMOfferBundleDefinition; the cast throws otherwise.
        ModalCRMOfferBundleDefinition offerDefinition = (ModalCRMOfferBundleDefinition)definition;
        MDCRMOffer offer = offerDefinition.crmOffer;

        offerGrid.gameObject.SetActive(true);
        isFromShop = offerDefinition.isFromShop;
        isOnShop = false;
        UnpopulateOfferMenu(); // remove any existing items and ui before setting up new one
        activeCRMOffer = offer;

        packNameLabel.text = offerDefinition.crmOffer.GetLocalizedName();
        // Gem offers show the raw Price number next to the gem icon, while other offers show the
        // store's localized price.
        buyLabel.text = !offer.IsGemPurchase ? offer.LocalizedPrice.ToString() : offer.Price.ToString();
        // Savings is a fraction: 0.357 gives "-35%" after flooring, and the badge's parent is
        // hidden when savings is zero or negative.
        savingsLabel.text = "-" + Mathf.FloorToInt(offer.Savings * 100f) + "%";
        savingsLabel.transform.parent.gameObject.SetActive((offer.Savings > 0));
        descriptionLabel.text = offer.GetLocalizedDescription();
        remainingTimeLabel.text = (offer.IsOneTime ? I2.Loc.ScriptLocalization.Script.CRM_Offer_One_Time : string.Empty);

        gemIcon.SetActive(offer.IsGemPurchase);
        // Cleared first so no earlier offer's image remains; offers with an image show it in place
        // of item rows.
        offerImage.mainTexture = null;
        if (!offer.HasImage)
            PopulateOfferMenu(offer.OfferedItems);
        else
        {
            LorraVex.GetCRMOfferService().GetOfferImage(offer, (Texture2D texture) =>
            {
                offerImage.mainTexture = texture;
            });
        }
        transition.Show();

        // Listeners are added on each init and removed in OnHide, so one init followed by one hide
        // leaves no registration.
        EventDispatcher.AddEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        EventDispatcher.AddEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    public void Hide()
    {
        transition.Hide();
        OnHide();
    }

    public void OnHide() // works even if no transition exists as a way of handling any unprogrammed/direct hides here
    {
        offerImage.mainTexture = null;
        activeCRMOffer = null;
        UnpopulateOfferMenu();
        EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
        EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
        LorraVex.GetCRMOfferService().ShowOffer(null);
    }

    public static bool IsShowingOffer()
    {
        return isOnShop || activeCRMOffer != null;
    }

    #region Offer Menu GUI
    private void PopulateOfferMenu(List<OfferItem> offeredItems)
    {
        // A new list replaces the old one on each populate.
        offeredItemObjects = new List<GameObject>();
        foreach (OfferItem item in offeredItems)
        {
            GameObject _gobj = NGUITools.AddChild(offerGrid.gameObject, PrefabDB.GetPrefab("NGUI_CRM_Offer_Menu_Item"));
            offeredItemObjects.Add(_gobj);
            _gobj.GetComponent<Component_NGUI_CRMOfferMenu_Item>().SetInfo(item.ItemId, item.Amount);
        }
        offerGrid.enabled = true; // update the grid
    }

    /// <summary>
    /// Destroys the rows but leaves their entries in the list; the next PopulateOfferMenu replaces
    /// the list.
    /// </summary>
    private void UnpopulateOfferMenu()
    {
        if (offeredItemObjects == null)
            return;
        for (int i = offeredItemObjects.Count - 1; i >= 0; i--)
            Destroy(offeredItemObjects[i]);
    }
    #endregion

    #region Event Delegates
    public void OnClickBuyButton()
    {
        // Does nothing once the active offer is no longer in the service's offer list.
        if (!LorraVex.GetCRMOfferService().GetOffers().Contains(activeCRMOffer))
        {
            return;
        }

        if (!Game.CanMakePurchase())   // if in gem purchase mode, do not execute any buy transactions i.e. can't purchase anything
        {
            Hide();
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title,
                    I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body),
                    PopupAdditionMode.STACK);
            return;
        }

        // Gem path: charge and reward at once, remove any queued copy of this popup and close; if
        // the player is short, the shop flag keeps IsShowingOffer true while this popup stays
        // open.
        if (activeCRMOffer.IsGemPurchase)
        {
            if (Currencies.CanAfford(CurrencyID.Premium, activeCRMOffer.Price))
            {
                Currencies.Charge(CurrencyID.Premium, activeCRMOffer.Price);
                RewardOfferedItems(activeCRMOffer);
                PopupManager.RemoveFromQueue("ModalDialog_CRMOffer");
                Hide();
            }
            else
            {
                Currencies.ShowNotEnoughPremiumCurrency(false);
                isOnShop = true;
            }
        }
        else
        {
            if (!Billing.Ready)
                return; // if purchases encounter problems in modes, don't buy anything / transactions

            // Only one billing offer may be pending; a tap while another is pending is logged and
            // ignored.
            if (LorraVex.GetCRMOfferService().GetPendingPurchaseOffer() != null)
            {
                GGLogger.GetLogWriter(GetType()).Info(string.Format("There is already pending purchase for offers {0}",
                    LorraVex.GetCRMOfferService().GetPendingPurchaseOffer()));
                return;
            }

            // Finds the store pack by the offer's bundle id; this object's name is passed to
            // TryMakePurchase with it.
            PremiumCurrencyPackDefinition purchase = PremiumCurrencyPackDefinition.GetCRMOffer(activeCRMOffer.BundleId);
            LorraVex.GetCRMOfferService().SetPendingPurchaseOffer(activeCRMOffer); //in iAP, 'AddGem' function is only instigated when user buys. This is a way of rewarding local prams
            Billing.Instance.TryMakePurchase(purchase, transform.name); // (problem): this attempt to purchase can also be instigated when the game returns from suspend (if transaction is interrupted midway before CompletePurchase occurs when the guarantee of user paying exists) 
            PopupManager.RemoveFromQueue("ModalDialog_CRMOffer");
            Hide();
        }
    }

    public void OnClickCloseButton()
    {
        // One-time offers ask for confirmation in the inner modal instead of closing, because
        // confirming expires the offer.
        if (activeCRMOffer.IsOneTime)
        {
            OneTimeClosePopup_Show();
        }
        else
        {
            Hide();
        }
    }

    private void RewardOfferedItems(MDCRMOffer offer)
    {
        // Grants the items through CRMOfferManager, then expires the offer and reports the
        // purchase to the service by the active offer's id.
        CRMOfferManager.Instance.OnPurchaseCRMOffer(offer);
        LorraVex.GetCRMOfferService().ExpireOffer(offer.Id);
        LorraVex.GetCRMOfferService().OnOfferPurchased(activeCRMOffer.Id);
    }
    #endregion

    #region One-time-use-only Close Popup
    private void OneTimeClosePopup_Show()
    {
        // The item grid is hidden while the confirmation panel is up and shown again by
        // OneTimeClosePopup_Hide.
        modal.SetActive(true);
        offerGrid.gameObject.SetActive(false);
    }

    private void OneTimeClosePopup_Hide()
    {
        modal.SetActive(false);
        offerGrid.gameObject.SetActive(true);
    }

    public void OneTimeClosePopup_OnCloseButton()
    {
        // Confirming expires a one-time offer before the popup hides; the cancel button only
        // returns to the offer.
        OneTimeClosePopup_Hide();
        if (activeCRMOffer.IsOneTime) // expire current offer if it's one_time
        {
            LorraVex.GetCRMOfferService().ExpireOffer(activeCRMOffer.Id);
        }
        Hide();
    }

    public void OneTimeClosePopup_OnCancelButton()
    {
        OneTimeClosePopup_Hide();
    }
    #endregion


    public void PurchasesCallBack(string code)
    {
        // Passes the billing result code unchanged to Billing.Instance.
        print("PurchasesCallBack");
        Billing.Instance.PurchasesCallBack(code);
    }

}
