using BrataRen.MergeDragons.UI;
using UnityEngine;

/// <summary>
/// A gem pack of the premium currency menu: its gems, its store price, and the button that buys it through Billing.
/// </summary>
public class Component_NGUI_PremiumMenuScrollItem : MonoBehaviour
{
    public UILabel m_gemCount;
    public UILabel m_cost;
    public UILabel m_valueStamp;
    public GameObject m_valueStampContainer;
    public UIButton m_button;

    private PremiumCurrencyPackDefinition m_packDef;

    public void SetInfo(PremiumCurrencyPackDefinition def)
    {
        m_packDef = def;
        if (m_gemCount != null) m_gemCount.text = string.Format("{0:n0}", def.NumberOfGems);
        if (m_valueStampContainer != null) m_valueStampContainer.SetActive(def.HasValueStamp);
        if (m_valueStamp != null) m_valueStamp.text = def.ValueStampText;
        UpdateAfterMenuReopened();
    }

    // The store price may have come in since, and a one-time pack may have been bought.
    public void UpdateAfterMenuReopened()
    {
        if (m_cost != null) m_cost.text = m_packDef.LocalizedCost;
        if (m_button != null) m_button.isEnabled = Game.CanMakePurchase();
        gameObject.SetActive(!(m_packDef.LimitToOne && ShopSaveManager.HardCoinEverPurchased(m_packDef)));
    }

    public void Event_Pressed()
    {
        if (!Game.CanMakePurchase())
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title, I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body), PopupAdditionMode.STACK);
            return;
        }

        if (m_packDef.IsSubscription)
        {
            if (Game.InWorld)
                Singleton<WorldMap_UIEventHandler>.Instance.ShowForPremiumCurrencySubscription(m_packDef);
            else
                Singleton<InLevel_UIEventHandler>.Instance.ShowDailyPassConfirmation(m_packDef);
            return;
        }

        Billing.Instance.TryMakePurchase(m_packDef, transform.name);
    }

    public void PurchasesCallBack(string code)
    {
        Billing.Instance.PurchasesCallBack(code);
        UpdateAfterMenuReopened();
    }
}
