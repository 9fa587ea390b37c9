/*
 * Shows a dialog offering to wake a dragon. The definition carries the Monster, and
 * InitFromDefinition draws its icon and writes its first name and work capacity into the text.
 * Cancel and confirm both hide the dialog through its transition and then invoke the matching
 * callback.
 */
using UnityEngine;
using BrataRen.MergeDragons.Components;

public class ModalWakeDragonDefinition : ModalDialogDefinition
{
    public Monster Monster;

    public ModalWakeDragonDefinition(Monster monster) : base("ModalWakeDragon")
    {
        Monster = monster;
    }
}

public class Component_NGUI_ModalWakeDragon : MonoBehaviour, IModalDialog
{
    public UILabel DragonDescriptionLabel;
    public Component_NGUI_DrawnObjectIcon DragonIcon;

    private ModalWakeDragonDefinition _definition;

    public void Hide()
    {
        var transition = GetComponent<Component_NGUI_UITransition>();
        transition.Hide();
    }

    public void OnCancel()
    {
        Hide();
        _definition.CloseCallback?.Invoke();
    }

    public void OnConfirm()
    {
        Hide();
        _definition.ConfirmCallback?.Invoke();
    }

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // The explicit cast throws if the definition has another type; only a null definition
        // reaches the early return.
        _definition = (ModalWakeDragonDefinition) definition;
        if (_definition == null)
            return;

        DrawnObject icon = DrawnObject.CreateIcon_ForNGUI(_definition.Monster.MonsterDef.PrefabName, DragonIcon, true);
        DragonDescriptionLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.RV_Wake_GetDialog_Body_2, _definition.Monster.FirstName, _definition.Monster.MonsterDef.WorkCapacity);
    }
}
