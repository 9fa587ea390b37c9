using UnityEngine;

public class Component_PremiumCurrency : MonoBehaviour
{
    // The gem object reached the gem bar: credit its strength.
    public void Event_PremiumCurrencyHitUI()
    {
        DrawnObject drawnObject = GetComponent<DrawnObject>();

        Currencies.Credit(CurrencyID.Premium, (int)drawnObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, drawnObject, null);
    }
}
