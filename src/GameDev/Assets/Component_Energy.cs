using UnityEngine;

public class Component_Energy : MonoBehaviour
{
    // The energy object reached the energy bar: credit its strength.
    public void Event_EnergyHitUI()
    {
        DrawnObject drawnObject = GetComponent<DrawnObject>();

        Currencies.Credit(CurrencyID.Energy, (int)drawnObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, drawnObject, null);
    }
}
