/*
 * Fills the upgrade confirmation modal from an UpgradeConfirmationDefinition, setting icons and
 * level labels for the item before and after the upgrade, the bonus item with its quantity, and
 * the premium cost, and then shows itself. The definition's callbacks are stored here and run by
 * OnClick or OnClose just before the modal hides.
 */
using BrataRen.MergeDragons.Components;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalUpgradeConfirm : MonoBehaviour, IModalDialog
{
    public Component_NGUI_DrawnObjectIcon FromItem;
    public Component_NGUI_DrawnObjectIcon ToItem;
    public UILabel FromDescription;
    public UILabel ToDescription;
    public Component_NGUI_DrawnObjectIcon BonusItem;
    public UILabel BonusDescription;
    public UILabel UpgradeCostLabel;

    private System.Action _onPurchaseConfirmed;
    private System.Action _onPurchaseDeclined;
    
    public void InitFromDefinition(ModalDialogDefinition def)
    {
        UpgradeConfirmationDefinition definition = def as UpgradeConfirmationDefinition;
        // Any other definition type leaves the modal untouched and unshown, with no callbacks
        // stored.
        if (definition == null) {
            return;
        }
        
        DrawnObject.CreateIcon_ForNGUI(definition.FromDefinition.PrefabName, FromItem);
        DrawnObject.CreateIcon_ForNGUI(definition.ToDefinition.PrefabName, ToItem);

        BonusDescription.text = $"{definition.BonusItem.Name} x{definition.BonusQuantity}";
        DrawnObject.CreateIcon_ForNGUI(definition.BonusItem.PrefabName, BonusItem);

        FromDescription.text = string.Format("{0}\n({1})", 
            definition.FromDefinition.Name, 
            string.Format(ScriptLocalization.Script.ObjectLevelLabel_WithNumber, 
                definition.FromDefinition.ItemLevel)); ;
        ToDescription.text = $"{definition.ToDefinition.Name}\n({string.Format(ScriptLocalization.Script.ObjectLevelLabel_WithNumber, definition.ToDefinition.ItemLevel)})";;
        _onPurchaseConfirmed = definition.ConfirmCallback;
        _onPurchaseDeclined = definition.CloseCallback;

        UpgradeCostLabel.text = definition.UpgradeCost.ToString();
        // Red only signals that the premium balance is short; OnClick runs the confirm callback
        // without checking the balance.
        UpgradeCostLabel.color = Currencies.CanAfford(CurrencyID.Premium, definition.UpgradeCost)
            ? Color.white
            : Color.red;
        GetComponent<Component_NGUI_UITransition>().Show();
    }

    public void OnClick()
    {
        _onPurchaseConfirmed();
        GetComponent<Component_NGUI_UITransition>().Hide();
    }

    public void OnClose()
    {
        _onPurchaseDeclined();
        GetComponent<Component_NGUI_UITransition>().Hide();
    }
}
