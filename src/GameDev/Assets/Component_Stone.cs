/*
 * Credits stone equal to the object's Strength when it reaches the UI. Any amount Credit returns
 * as remaining is created as overflow at the world position of the stone bar's icon.
 */
using UnityEngine;

public class Component_Stone : MonoBehaviour
{
    public void Event_StoneHitUI()
	{
        DrawnObject drawnObject = GetComponent<DrawnObject>();

        int remaining = Currencies.Credit(CurrencyID.Stone, (int)drawnObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, drawnObject, null);

        if (remaining > 0)
        {
            Vector3 pos = GuiManager.GetWorldPositionOfGUI (Singleton<InLevel_UIEventHandler>.Instance.Bar_Stone.m_iconSprite.gameObject);
            Globals.HandleCurrencyRemainderCreation(pos, "Stone_Overflow", remaining);
        }
    }
}
