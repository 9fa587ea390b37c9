using System;
using BrataRen.MergeDragons.Components;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalBlockUnBlock : MonoBehaviour, IModalDialog
{
    public UILabel title;
    public UILabel description;
    public UILabel question;
    public UILabel bottomInfoText;
    public UILabel profileNameLabel;
    public UILabel actionButtonLabel;

    private GGUserModel _friend;
    private Action _onAction;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        ModalBlockUnBlockDefinition def = definition as ModalBlockUnBlockDefinition;
        _friend = def.friend;
        _onAction = def.onAction;
        title.text = (def.isBlockAction ? ScriptLocalization.Dialogs.Friend_Block_Button : ScriptLocalization.Dialogs.Friend_Unblock_Button);
        description.text = def.isBlockAction ? ScriptLocalization.Dialogs.Block_Desc : ScriptLocalization.Dialogs.Unblock_Report_Desc;
        question.text = def.isBlockAction ? ScriptLocalization.Dialogs.Block_Question : ScriptLocalization.Dialogs.Unblock_Question;
        bottomInfoText.text = def.isBlockAction ? ScriptLocalization.Dialogs.Block_Desc2 : ScriptLocalization.Dialogs.Unblock_Desc2;
        actionButtonLabel.text = def.isBlockAction ? ScriptLocalization.Dialogs.Friend_Block_Button :ScriptLocalization.Dialogs.Friend_Unblock_Button;
        profileNameLabel.text = def.friend.Name;
    }

    public void OnActionButtonClicked()
    {
        _onAction.Invoke();
        if (gameObject == null)
        {
            return;
        }
                
        Component_NGUI_UITransition mTransition = GetComponent<Component_NGUI_UITransition>();
        mTransition.Hide();                
        AudioManager.PlayDialogClosedSound();
    }

    public void OnExitClicked()
    {
        if (gameObject == null)
        {
            return;
        }
                
        Component_NGUI_UITransition mTransition = GetComponent<Component_NGUI_UITransition>();
        mTransition.Hide();                
        AudioManager.PlayDialogClosedSound();
    }
}
