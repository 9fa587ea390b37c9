/*
 * A modal that guards switching no-purchase mode with a four-digit code the player must type back.
 * OnEnable builds the shared table of localized digit words on first use, sets header and
 * directions from whether purchases are currently allowed, and draws a fresh code.
 * TryEnterValidCode compares the typed text with the stored code. A match toggles the mode,
 * updates the premium purchase button, shows a confirmation, logs the setting and saves. A
 * mismatch draws a new code and clears the input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

/// <summary>
///     Shows a code that must be entered before enabling or disabling no
///     purchase mode.
/// </summary>
public class Modal_NoPurchaseModeToggle : MonoBehaviour
{
    #region Fields

    // Private variables

    private static Dictionary<int, string> Digits;

    /// <summary>
    /// Holds the digits the player must type. It keeps this placeholder only until OnEnable
    /// generates a real code.
    /// </summary>
    private string m_code = "-1";

    // Inspector assignments

    public Component_NGUI_UITransition m_transitioner;
    public UILabel m_headerLabel;
    public UILabel m_bodyLabel;
    public UILabel m_codeLabel;
    public UIInput m_input;

    #endregion


    #region Unity events
    private void OnEnable()
    {
        if (Digits == null)
        {
            InitDigits();
        }
        // Runs on every enable, so reopening the modal always shows a new code.
        SetInfo();
    }
    #endregion

    #region Private methods
    private void InitDigits()
    {
        Digits = new Dictionary<int, string> {
            { 1, ScriptLocalization.Script.Number_1 },
            { 2, ScriptLocalization.Script.Number_2 },
            { 3, ScriptLocalization.Script.Number_3 },
            { 4, ScriptLocalization.Script.Number_4 },
            { 5, ScriptLocalization.Script.Number_5 },
            { 6, ScriptLocalization.Script.Number_6 },
            { 7, ScriptLocalization.Script.Number_7 },
            { 8, ScriptLocalization.Script.Number_8 },
            { 9, ScriptLocalization.Script.Number_9 },
            { 0, ScriptLocalization.Script.Number_0 },
        };
    }

    private void SetInfo()
    {
        // The enable texts are shown while purchases are possible and the disable texts otherwise.
        // ValidCodeEntered branches on the same test.
        m_bodyLabel.text = Game.CanMakePurchase() ? ScriptLocalization.Script.Dialog_NoPurchaseMode_Directions_Enable : ScriptLocalization.Script.Dialog_NoPurchaseMode_Directions_Disable;
        m_headerLabel.text = Game.CanMakePurchase() ? ScriptLocalization.Script.NoPurchaseMode_Enable : ScriptLocalization.Script.NoPurchaseMode_Disable;

        GenerateNewCode();
    }

    private void GenerateNewCode()
    {
        // Each digit comes from Globals.RandomInt with bounds 0 and Digits.Count - 1, which is 9.
        int d1 = Globals.RandomInt(0, Digits.Count - 1);
        int d2 = Globals.RandomInt(0, Digits.Count - 1);
        int d3 = Globals.RandomInt(0, Digits.Count - 1);
        int d4 = Globals.RandomInt(0, Digits.Count - 1);
        // The code is stored as plain digits, such as "4071", while the label shows the localized
        // word for each digit separated by spaces.
        m_code = d1.ToString() + d2.ToString() + d3.ToString() + d4.ToString();
        m_codeLabel.text = Digits[d1] + " " + Digits[d2] + " " + Digits[d3] + " " + Digits[d4];
    }

    public void TryEnterValidCode()
    {
        // Spaces are removed first, so typing "4 0 7 1" matches a stored "4071".
        string entered = m_input.label.text.Replace(" ", string.Empty);
        if (entered == m_code)
        {
            ValidCodeEntered();
        }
        else
        {
            InvalidCodeEntered();
        }
    }

    private void ValidCodeEntered()
    {
        // When purchases cannot be made, the valid code turns the mode off; otherwise it turns it
        // on. One code entry therefore toggles the current state.
        if (Game.CanMakePurchase() == false)
        {
            // Disable no purchase mode		
            DisableNoPurchaseMode();
            return;
        }

        // Enable Mega Awesome No Purchase Mode	
        EnableNoPurchaseMode();
    }

    private void DisableNoPurchaseMode()
    {
        Game.NoPurchaseModeOn = false;
        GGAnalyticsHelper.SendNoPurchaseModeEvent(Game.NoPurchaseModeOn);
        Singleton<Component_NGUI_PremiumPurchaseButton>.Instance.UpdateStatusForCurrentNoPurchaseMode();

        // REPLACE mode shows the confirmation in place of the current popup rather than stacking
        // it.
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_DisableNoPurchaseMode_Title,
                                                                              ScriptLocalization.Script.Dialog_DisableNoPurchaseMode_Body),
                                                                              PopupAdditionMode.REPLACE);

        Track.SettingChanged("Child Mode", false);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn);

        // The new mode is saved at once, so it holds after a restart.
        GGSaveLoad.SaveEssentials();
    }

    private void EnableNoPurchaseMode()
    {
        Game.NoPurchaseModeOn = true;
        GGAnalyticsHelper.SendNoPurchaseModeEvent(Game.NoPurchaseModeOn);
        Singleton<Component_NGUI_PremiumPurchaseButton>.Instance.UpdateStatusForCurrentNoPurchaseMode();

        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_EnableNoPurchaseMode_Title,
                                                                              ScriptLocalization.Script.Dialog_EnableNoPurchaseMode_Body),
                                                                              PopupAdditionMode.REPLACE);

        Track.SettingChanged("Child Mode", true);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff);

        GGSaveLoad.SaveEssentials();
    }

    private void InvalidCodeEntered()
    {
        // A wrong guess draws a new code, so the next attempt must match the code now on screen,
        // not the old one.
        GenerateNewCode();
        m_input.value = string.Empty;
        m_bodyLabel.text = ScriptLocalization.Script.NoPurchaseMode_IncorrectCode;
    }
    #endregion

    #region UI Callbacks (Inspector Assigned)
    public void ClosePressed()
    {
        m_transitioner.Hide();
    }
    #endregion
}
