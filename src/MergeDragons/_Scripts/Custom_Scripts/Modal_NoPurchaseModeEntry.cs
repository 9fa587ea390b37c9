/*
 * Shows whether no-purchase mode is currently on or off, and offers the opposite action on its
 * button. Toggling replaces this popup with the "ModalChildModeToggle" popup instead of changing
 * the setting here.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons;

public class Modal_NoPurchaseModeEntry: MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{
	public Component_NGUI_UITransition		m_transitioner;

	public UILabel						    m_currentSettingLabel;
	public UILabel						    m_toggleButtonText;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // The current state becomes "- On -" or "- Off -", which is then substituted for {0} in
        // the localized setting text.
        string onOffStatus = !Game.NoPurchaseModeOn ? "- " + I2.Loc.ScriptLocalization.Script.Off + " -" : "- " + I2.Loc.ScriptLocalization.Script.On + " -";

        string curStatus = I2.Loc.ScriptLocalization.Script.NoPurchaseMode_CurrentSetting;
        curStatus = curStatus.Replace("{0}", onOffStatus);
        m_currentSettingLabel.text = curStatus;
        // The button names the action, not the state: Enable when the mode is off, and Disable
        // when it is on.
        m_toggleButtonText.text = !Game.NoPurchaseModeOn ? I2.Loc.ScriptLocalization.Script.Button_Enable : I2.Loc.ScriptLocalization.Script.Button_Disable;
    }

    public void TogglePressed()
	{
		// REPLACE mode swaps this popup out for the toggle popup rather than stacking on top of
		// it.
		PopupManager.Show( "ModalChildModeToggle", PopupAdditionMode.REPLACE );
	}

	public void ClosePressed()
	{
		m_transitioner.Hide();
	}
}
