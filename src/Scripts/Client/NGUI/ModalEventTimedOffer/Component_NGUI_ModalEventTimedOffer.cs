/*
 * Presents the timed offer for the current event. InitFromDefinition marks the offer as shown,
 * adds one reward item per offer entry to a grid, and fills in the price from the offer's currency
 * pack along with a discount label. While the object is enabled, a coroutine refreshes the
 * countdown each second and hides the dialog once the event is gone or no longer live. Purchase
 * hands the offer pack to Billing and closes the dialog straight away, without waiting for the
 * result.
 */
using System.Collections;

using I2.Loc;

using UnityEngine;

using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;


public class Component_NGUI_ModalEventTimedOffer : MonoBehaviour, IModalDialog
{
    public UILabel TimeLeft;
    public UIGrid RewardContainer;
    public UILabel PriceLabel;
    public UILabel DiscountLabel;

    public void InitFromDefinition( ModalDialogDefinition def )
    {
        GGTimedEventOfferManager.CurrentOfferShown = true;
        foreach (GGEventRewardItem item in GGTimedEventOfferManager.GetCurrentOffer())
        {
            GameObject prefab = PrefabDB.GetPrefab( "ModalEventReward_Item" );
            GameObject eventRewardItemInstance = Instantiate( prefab, RewardContainer.transform );
            eventRewardItemInstance.GetComponent<Modal_FinalEventMissionReward_Item>().SetItem( item );
        }

        // Lays the grid out again once all the items have been added.
        RewardContainer.Reposition();
        PriceLabel.text = PremiumCurrencyPackDefinition.GetTimedEventOffer(GGTimedEventOfferManager.GetCurrentOfferKey()).LocalizedCost;
        DiscountLabel.text = string.Format( ScriptLocalization.Script.Discount_Off, "45%" );
    }

    void OnEnable()
    {
        // A new loop starts on each enable, and OnDisable stops it, so only one loop runs at a
        // time.
        StartCoroutine( UpdateState() );
    }

    IEnumerator UpdateState()
    {
        while ( true )
        {
            GGEventDefinition ev = GGEventManager.GetCurrentEvent();
            // Hide is requested again on each tick until the object is disabled.
            if ( ev == null || ev.GetEventState() != GGEventDefinition.EventState.Live )
            {
                Hide();
            }
            else
            {
                TimeLeft.text = GGEventDefinition.FormatTimeSpanWithUnits( ev.GetTimeUntilEventEnds() );
            }

            yield return new WaitForSeconds( 1 );
        }

    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Hide()
    {
        GetComponent<Component_NGUI_UITransition>().Hide();
    }

    public void Purchase()
    {
        Billing.Instance.TryMakePurchase( PremiumCurrencyPackDefinition.GetTimedEventOffer( GGTimedEventOfferManager.GetCurrentOfferKey() ), name );
        Hide();
    }

    public void PurchasesCallBack( string code )
    {
        Billing.Instance.PurchasesCallBack( code );
    }
}
