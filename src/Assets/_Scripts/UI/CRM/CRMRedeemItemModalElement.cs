/*
 * Fills one reward tile: the count and name labels, plus an icon built from the item id. Init must
 * run before ActivateMask, because ActivateMask works on the icon object that Init creates.
 */
using BrataRen.MergeDragons.Data;
using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
    public class CRMRedeemItemModalElement : MonoBehaviour
    {
        public UILabel ItemName;
        public UILabel ItemCount;
        public UISprite ItemImage;
        
        private DrawnObject m_itemDrawnObject;
        public Component_NGUI_DrawnObjectIcon itemIcon;
        
        public void Init(CRMRedeemPayloadData data)
        {
            string itemId = data.id;
            ItemCount.text = data.amount.ToString();
            // Falls back to the raw id when the definitions lookup yields null.
            string itemName = MatchObjectDefinition.Definitions[itemId] == null ? itemId : MatchObjectDefinition.Definitions[itemId].Name;

            ItemName.text = itemName;
            // Names of 22 or more characters are set to font size 35; shorter names keep the
            // label's own size.
            if (itemName.Length > 21)
            {
                ItemName.fontSize = 35;
            }
            
            m_itemDrawnObject = DrawnObject.CreateIcon_ForNGUI(itemId, itemIcon, true);
            itemIcon.enabled = true;
            
        }        

        public void ActivateMask(bool value)
        {
            // Sets the root sprite renderer and every renderer beneath it to show only inside a
            // sprite mask.
            SpriteRenderer rootRenderer = m_itemDrawnObject.GetComponent<SpriteRenderer>();
            if (rootRenderer != null)
            {
                rootRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
            SpriteRenderer[] childrenRenderers = m_itemDrawnObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spriteRenderer in childrenRenderers)
            {
                spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
        }        
    }
}
