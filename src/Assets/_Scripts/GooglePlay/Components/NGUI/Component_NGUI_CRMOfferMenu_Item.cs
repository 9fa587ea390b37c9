/*
 * Fills one reward line with the item's name and count, for example "Dragon x3", and draws the
 * item's icon into itemIcon, falling back to the raw item id when no definition is found.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class Component_NGUI_CRMOfferMenu_Item : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon itemIcon;
    public UILabel m_itemName;
    public UILabel m_itemLevel;
    public UILabel m_itemDesc;
    public UILabel m_cost;

    private DrawnObject m_itemDrawnObject;

    public void SetInfo(string itemId, int count)
    {
        string productName = MatchObjectDefinition.Definitions[itemId] == null ? itemId : MatchObjectDefinition.Definitions[itemId].Name;
        m_itemDesc.text = productName + " x" + count;
        // Keeps the drawn icon object, and re-enables the icon component so it is laid out on its
        // next Update.
        m_itemDrawnObject = DrawnObject.CreateIcon_ForNGUI(itemId, itemIcon, true);
        itemIcon.enabled = true;
    }
}
