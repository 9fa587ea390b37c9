using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalBlockOrReport : MonoBehaviour, IModalDialog
{
    public UILabel profileNameLabel;

    public UIButton reportButton;

    public UILabel actionLabel;
    
    private GGUserModel _friend;
    private Action _onBlockAction;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        ModalBlockOrReportDefinition def = definition as ModalBlockOrReportDefinition;
        if (def == null) { return; }
        
        _friend = def.friend;
        _onBlockAction = def.onBlockAction;

        profileNameLabel.text = _friend.Name;

        bool canReport = LorraVex.GetInstogramService()?.CanReport(_friend.ServogramId) ?? false;
        
        actionLabel.text = canReport ? ScriptLocalization.Dialogs.Block_Report_Question : ScriptLocalization.Dialogs.Block_Reporting_User_Already_Reported;

        reportButton.GetComponent<Collider>().enabled = canReport;
        reportButton.SetState(canReport ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
    }

    public void OnBlockUserClicked()
    {
        PopupManager.Show(new ModalBlockUnBlockDefinition(true,_friend,_onBlockAction), PopupAdditionMode.REPLACE);
        AudioManager.PlayDialogClosedSound();
    }

    public void OnReportUserClicked()
    {
        PopupManager.Show(new ModalReportDefinition(_friend), PopupAdditionMode.STACK);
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
