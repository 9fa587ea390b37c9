/*
 * When the emblem reaches the UI, credits the emblem currency by the drawn object's strength. If
 * the value Credit returns is positive, it is spawned as overflow coins at the coin bar icon's
 * world position. Exceptions are recorded, not thrown.
 */
using UnityEngine;

public class Component_MagicEmblem : MonoBehaviour {
    public void Event_EmblemHitUI()
    {
        DrawnObject draw = GetComponent<DrawnObject>();
        int nLeft = Currencies.Credit(CurrencyID.Emblems, (int)draw.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, draw);
        if (nLeft <= 0) return;
        try
        {
            Vector3 vStart = GuiManager.GetWorldPositionOfGUI(Singleton<InLevel_UIEventHandler>.Instance.Bar_Coins.m_iconSprite.gameObject);
            Globals.HandleCurrencyRemainderCreation(vStart, "Magic_Coin_Overflow", nLeft);
        }
        catch (System.Exception ex) { Globals.RecordException(ex); }
    }
}
