using UnityEngine;

/// <summary>
/// The HUD button that opens the gem menu; it is disabled while no-purchase mode (or child mode) is on.
/// </summary>
public class Component_NGUI_PremiumPurchaseButton : MonoBehaviour
{
    public UIButton m_button;

    void Start()
    {
        UpdateStatusForCurrentNoPurchaseMode();
    }

    public void UpdateStatusForCurrentNoPurchaseMode()
    {
        if (m_button != null)
            m_button.isEnabled = Game.CanMakePurchase();
    }

    public void Event_Pressed()
    {
        Component_NGUI_PremiumCurrencyMenu.TriggerMenu();
    }
}
