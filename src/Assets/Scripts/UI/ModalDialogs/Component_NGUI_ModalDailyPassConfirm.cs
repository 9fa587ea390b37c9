/*
 * Shows a confirmation for a daily gems subscription and starts the purchase through Billing.
 * ShowForSubscription stores the pack and fills the body before showing the window. Okay passes
 * the stored pack and this transform's name to the purchase call. PurchasesCallBack forwards a
 * result code to Billing and then hides.
 */
using UnityEngine;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons;

public class Component_NGUI_ModalDailyPassConfirm : MonoBehaviour
{
    public UILabel BodyText;
    public Component_NGUI_UITransition m_transitioner;
    public Component_NGUI_DrawnObjectIcon m_giantGemIcon;

    private PremiumCurrencyPackDefinition m_premiumPackDef;

    void Start()
    {
        if (!m_giantGemIcon.HasDrawnObject)
        {
            DrawnObject.CreateIcon_ForNGUI("Premium_1_Root", m_giantGemIcon);
        }
    }

    public void Event_OkayClicked()
    {
        // Uses the pack stored by SetInfo, so ShowForSubscription must have run first; otherwise
        // the pack is null.
        Billing.Instance.TryMakePurchase(m_premiumPackDef, transform.name);
    }

    public void Event_CancelClicked()
    {
        m_transitioner.Hide();
    }

    public void ShowForSubscription(PremiumCurrencyPackDefinition def)
    {
        SetInfo(def);
        m_transitioner.Show();
    }

    void SetInfo(PremiumCurrencyPackDefinition def)
    {
        m_premiumPackDef = def;

        string bodyTextString = I2.Loc.ScriptLocalization.Script.Dialog_DailyGems_Confirm_Body;
        string newBodyText = bodyTextString;
        // {0} gets the number of gems and {1} the subscription days. For example, 50 and 30 fill
        // in as "50" and "30".
        newBodyText = newBodyText.Replace("{0}", def.NumberOfGems.ToString());
        newBodyText = newBodyText.Replace("{1}", def.SubscriptionDays.ToString());
        BodyText.text = newBodyText;
    }

    public void PurchasesCallBack(string code)
    {
        Billing.Instance.PurchasesCallBack(code);
        m_transitioner.Hide();
    }
}
