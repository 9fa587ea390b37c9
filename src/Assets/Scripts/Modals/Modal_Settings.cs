using System;
using UnityEngine;

using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using GameSparks.Core;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.User;

public class Modal_Settings : MonoBehaviour, IModalDialog
{
    // Settings Togglers
    public Component_NGUI_UITransition m_transitioner;
    public ToggleButton m_soundToggle;
    public ToggleButton m_musicToggle;
    public ToggleButton m_dataToggle;
    public ToggleButton m_tutorialToggle;
    public ToggleButton m_noPurchaseModeToggle;
    public ToggleButton m_tapConfirmToggle;
    public ToggleButton m_notificationsToggle;
    public ToggleButton m_campAutonomyToggle;
    public ToggleButton m_campMergeRequiresOverlapToggle;
    public ToggleButton m_campAllowChainReactionsToggle;
    public ToggleButton m_preferMerge5;
    public ToggleButton m_receiveInvite;


    public GameObject m_scrollArea; // GameObject with mask
    public GameObject dataToggleContainer;
    public GameObject notificationsToggleContainer;

    public Component_NGUI_UITransition m_noPurchaseModeTransitioner;
    public UILabel m_languageButtonLabel;
    public UILabel m_versionLabel;
    public UILabel m_userID;
    public UILabel m_NakamaId;
    public UILabel m_Zid;
    public UILabel m_abtest_variant;
    public UILabel m_abtest_key;
    public GameObject EditProfileContainer;
    public GameObject m_RestorePurchaseContainer;

    void OnEnable()
    {
        m_soundToggle.Turn(Singleton<AudioManager>.Instance.IsSoundOn);
        m_musicToggle.Turn(Singleton<MusicManager>.Instance.IsMusicOn);
        m_notificationsToggle.Turn(Game.Instance.Notifications.isLocalNotificationsOn && Game.Instance.Notifications.isPermissionGranted);
        m_dataToggle.Turn(Track.Enabled);
        m_tutorialToggle.Turn(Game.TutorialOn);
        m_noPurchaseModeToggle.Turn(Game.NoPurchaseModeOn);
        m_campAutonomyToggle.Turn(Game.CampAutonomyOn);
        m_tapConfirmToggle.Turn(Game.TapConfirmSettingOn);
        m_campMergeRequiresOverlapToggle.Turn(Game.CampMergeRequiresOverlapToInitiate);
        m_campAllowChainReactionsToggle.Turn(Game.CampAllowChainReactions);
        m_preferMerge5.Turn(Game.PreferDragonMerge5);
		dataToggleContainer.SetActive(!Game.Instance.Notifications.isFeatureEnabled);
        notificationsToggleContainer.SetActive(Game.Instance.Notifications.isFeatureEnabled);
        EditProfileContainer.SetActive(LorraVex.GetFriendService().IsSocialModuleEnabled());
        m_versionLabel.text = string.Empty;
        m_userID.text = string.Empty;
        LorraVex.GetFriendService().GetMyUserModel();
        m_NakamaId.text = string.Empty;
        m_Zid.text =  string.Empty;
        LorraVex.GetZIDService().GetZID((id) => { m_Zid.text = string.Empty; }, () => { m_Zid.text = string.Empty; });
        m_abtest_variant.text =string.Empty;
        m_abtest_key.text = string.Empty; 
#if !UNITY_EDITOR
        if (RuntimePlatform.Android == Application.platform)
        {
            m_RestorePurchaseContainer.SetActive(false);
        }
#endif
    }

    void OnDisable()
    {
        GGSaveLoad.SaveSettings(SaveData_Settings.GetSaveDataObject());
    }

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        m_languageButtonLabel.text = LanguageManager.GetCurrentLanguageName();
        m_soundToggle.Turn(Singleton<AudioManager>.Instance.IsSoundOn);
        m_musicToggle.Turn(Singleton<MusicManager>.Instance.IsMusicOn);
        m_notificationsToggle.Turn(Game.Instance.Notifications.isLocalNotificationsOn && Game.Instance.Notifications.isPermissionGranted);
        m_dataToggle.Turn(Track.Enabled);
        m_tutorialToggle.Turn(Game.TutorialOn);
        m_noPurchaseModeToggle.Turn(Game.NoPurchaseModeOn);
        m_campAutonomyToggle.Turn(Game.CampAutonomyOn);
        m_tapConfirmToggle.Turn(Game.TapConfirmSettingOn);
        m_campMergeRequiresOverlapToggle.Turn(Game.CampMergeRequiresOverlapToInitiate);
        m_campAllowChainReactionsToggle.Turn(Game.CampAllowChainReactions);
        m_preferMerge5.Turn(Game.PreferDragonMerge5);
		dataToggleContainer.SetActive(!Game.Instance.Notifications.isFeatureEnabled);
        notificationsToggleContainer.SetActive(Game.Instance.Notifications.isFeatureEnabled);
    }

    void Update()
    {
        try
        {
            GameObject.Find("Edit Profile Container/EditProfileButton/Label").GetComponent<UILabel>().text = "更多精彩";
        }
        catch (Exception ex)
        {
            Debug.Log("更多精彩更多精彩" + ex);
        }
        try
        {
            GameObject.Find("CRMContainer/PrivacyPolicyButton/Label").GetComponent<UILabel>().text = "隐私政策";
        }
        catch (Exception ex)
        {
            Debug.Log("隐私政策隐私政策" + ex);
        }

        GGNotifications gn = Game.Instance.Notifications;
        if (m_notificationsToggle == null || gn == null)
            return;
        bool isOn = gn.isLocalNotificationsOn && gn.isPermissionGranted;

        if (m_notificationsToggle.isOn != isOn)
            m_notificationsToggle.Turn(isOn);
    }

    public void PlayToggleSound(bool settingIsNowOn)
    {
        if (settingIsNowOn)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn, 1.0f);
        }
        else
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff, 1.0f);
        }
    }

    public void Event_SoundToggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "Sound");
        Singleton<AudioManager>.Instance.SoundToggled(m_soundToggle.isOn);
        Track.SettingChanged("Sounds", m_soundToggle.isOn);
        PlayToggleSound(m_soundToggle.isOn);
    }

    public void Event_MusicToggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "Music");
        Singleton<MusicManager>.Instance.MusicToggled(m_musicToggle.isOn);
        Track.SettingChanged("Music", m_musicToggle.isOn);
        PlayToggleSound(m_musicToggle.isOn);
    }

    public void Event_TapConfirmToggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "TapConfirm");
        Game.TapConfirmSettingOn = m_tapConfirmToggle.isOn;
        Track.SettingChanged("TapConfirm", m_tapConfirmToggle.isOn);
        PlayToggleSound(m_tapConfirmToggle.isOn);
    }

    
    public void Event_CampAutonomyToggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "AutonomyToggle");
        Game.CampAutonomyOn = m_campAutonomyToggle.isOn;
        Track.SettingChanged("CampAutonomy", m_campAutonomyToggle.isOn);
        PlayToggleSound(m_campAutonomyToggle.isOn);
    }

    public void Event_CampMergeOverlapToggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "CampMergeOverlapToggle");
        Game.CampMergeRequiresOverlapToInitiate = m_campMergeRequiresOverlapToggle.isOn;
        Track.SettingChanged("CampMergeOverlapToggle", m_campMergeRequiresOverlapToggle.isOn);
        PlayToggleSound(m_campMergeRequiresOverlapToggle.isOn);
    }

    public void Event_ReceiveInviteToggled()
    {
    }

    public void Event_CampAllowChainReactionsToggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "CampAllowChainReactionsToggle");
        Game.CampAllowChainReactions = m_campAllowChainReactionsToggle.isOn;
        Track.SettingChanged("CampAllowChainReactionsToggle", m_campAllowChainReactionsToggle.isOn);
        PlayToggleSound(m_campAllowChainReactionsToggle.isOn);
    }

    public void Event_PreferMerge5Toggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "PreferMerge5");
        Game.PreferDragonMerge5 = m_preferMerge5.isOn;
        Track.SettingChanged("PreferMerge5", m_preferMerge5.isOn);
        PlayToggleSound(m_preferMerge5.isOn);
    }
    
    public void Event_TutorialToggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "Tutorial");
        Game.TutorialOn = m_tutorialToggle.isOn;
        Track.TutorialSettingChanged(m_tutorialToggle.isOn);
        PlayToggleSound(m_tutorialToggle.isOn);
    }

    public void Event_ResetTutorialTapped()
    {
        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(I2.Loc.ScriptLocalization.Script.Button_ResetTutorialQuestion, I2.Loc.ScriptLocalization.Script.Dialog_ResetTutorial_Body,
                                                                              I2.Loc.ScriptLocalization.Script.Button_Cancel, I2.Loc.ScriptLocalization.Script.Button_ResetTutorial, null, ResetTutorial_Confirmed, null, true, true),
                                                                              PopupAdditionMode.STACK);
    }

    public void ResetTutorial_Confirmed()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "ResetTutorial");
        m_tutorialToggle.TurnOn();
        Game.TutorialOn = true;
        TomeTip.ResetAllProgress();
        GGSaveLoad.ClearTutorialData();

        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.SuccessExclamation, I2.Loc.ScriptLocalization.Script.Dialog_ResetTutorialSuccess_Body),
                           PopupAdditionMode.STACK);
        Track.ResetTutorial();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OtherSettingTriggered);
    }

    public void Event_BatterySettingsTapped()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "BatterySettings");
        PopupManager.Show(ModalDialogDefinition.Create("ModalBattery").SetExternalTapClose(false), PopupAdditionMode.STACK);
    }

    public void Event_ContactUsTapped()
    {
        GGHelpshiftUtils.ShowHelpshift();
    }

    public void Event_LanguageTapped()
    {
        PopupManager.Show(ModalDialogDefinition.Create("ModalLanguageChooser").SetExternalTapClose(false), PopupAdditionMode.STACK);
    }

    public void Event_RestorePurchasesButtonPressed()
    {
        // Confirm with player:
        string header = I2.Loc.ScriptLocalization.Script.Dialog_RestorePurchases_Header;
        string body = I2.Loc.ScriptLocalization.Script.Dialog_RestorePurchases_Body;
        string confirmButton = I2.Loc.ScriptLocalization.Script.Dialog_RestorePurchases_ConfirmButton;
        string cancelButton = I2.Loc.ScriptLocalization.Script.Button_Cancel;
        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(header, body, confirmButton, cancelButton, 
            Callback_RestorePurchases_RequestedByPlayer), PopupAdditionMode.STACK);
    }

    void Callback_RestorePurchases_RequestedByPlayer()
    {
        Billing.Instance.RestorePurchases(
            delegate (bool isSuccessfull)
            {
                if (isSuccessfull)
                {
                    string header = I2.Loc.ScriptLocalization.Script.Dialog_PurchasesRestored_Header;
                    string body = I2.Loc.ScriptLocalization.Script.Dialog_PurchasesRestored_Body;

                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(header, body), PopupAdditionMode.STACK);
                }
                else
                {
                    string header = I2.Loc.ScriptLocalization.Script.Dialog_PurchasesRestoreFailed_Header;
                    string body = I2.Loc.ScriptLocalization.Script.Dialog_PurchasesRestoreFailed_Body;
                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(header, body), PopupAdditionMode.STACK);
                }
            }
            );
    }

    public void Event_NotificationsTogglePressed()
    {
        Game.Instance.Notifications.ToggleLocalNotifications();
    }

    public void Event_DataButtonPressed()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "Data");

        string greenButtonText = !Track.Enabled ? I2.Loc.ScriptLocalization.Script.TurnOn : I2.Loc.ScriptLocalization.Script.KeepOn;

        string redButtonText = !Track.Enabled ? I2.Loc.ScriptLocalization.Script.KeepOff : I2.Loc.ScriptLocalization.Script.TurnOff;

        string data_CurrentSetting = !Track.Enabled ? I2.Loc.ScriptLocalization.Script.OffCaps : I2.Loc.ScriptLocalization.Script.OnCaps;

        string dataBody = I2.Loc.ScriptLocalization.Script.Setting_DataBody + "\n" + I2.Loc.ScriptLocalization.Script.Setting_YourCurrent + " " + data_CurrentSetting;

        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(I2.Loc.ScriptLocalization.Script.Label_Metrics,
                       dataBody,
                       greenButtonText,
                       redButtonText,
                       Analytics_GreenButtonPressed,
                       Analytics_RedButtonPressed,
                       null,
                       true,
                       false), PopupAdditionMode.STACK);
    }

    void Analytics_GreenButtonPressed()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "AnalyticsGreen");
        if (Track.Enabled)
        {
            // Do nothing:
        }
        else
        {
            Track.Enable();
            Track.SettingChanged("Metrics", true);
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Setting_Changed, I2.Loc.ScriptLocalization.Script.Setting_Data_NowOn_Part1 + "\n" + I2.Loc.ScriptLocalization.Script.Setting_Data_NowOn_Part2), PopupAdditionMode.STACK);
            PlayToggleSound(true);
        }
        m_dataToggle.Turn(Track.Enabled);
    }

    void Analytics_RedButtonPressed()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "AnalyticsRed");
        if (Track.Enabled)
        {
            Track.SettingChanged("Metrics", false);
            Track.Disable();
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Setting_Changed, I2.Loc.ScriptLocalization.Script.Setting_Data_NowOff_Part1 + "\n" + I2.Loc.ScriptLocalization.Script.Setting_Data_NowOff_Part2), PopupAdditionMode.STACK);
            PlayToggleSound(false);
        }
        // Else Do nothing:

        m_dataToggle.Turn(Track.Enabled);
    }

    public void Event_NoPurchaseModeToggled()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "ChildMode");
        PopupManager.Show("ModalChildMode", PopupAdditionMode.STACK);
    }

    public void Event_EmailDeveloperTapped()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "EmailDeveloper");
        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(I2.Loc.ScriptLocalization.Script.Dialog_EmailTheDev_Title, I2.Loc.ScriptLocalization.Script.Dialog_EmailTheDev_Body,
                                                                              I2.Loc.ScriptLocalization.Script.Button_EmailDev, I2.Loc.ScriptLocalization.Script.Button_NoThanks, EmailDeveloper_Confirmed, null, null, true, true), 
                                                                              PopupAdditionMode.STACK);
    }

    public void EmailDeveloper_Confirmed()
    {
        Globals.SendFeedbackEmail_General("About Merge Dragons!");
    }

    public void Event_OpenHintsPageTapped()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "OpenHints");
        m_transitioner.Hide();
        Application.OpenURL("http://www.game.example/tips--tricks.html");
    }

    public void Event_LanguageValueChanged()
    {
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "LanguageValueChanged");
        LanguageManager.PlayerSelectedNewLanguage(UIPopupList.current.value);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OtherSettingTriggered);

    }
    public void Event_Done()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "114");
        GGAnalyticsHelper.SendUIEvent("ModalSettings", "Done");
        m_transitioner.Hide();
    }

    public void OnShowEditProfileClicked()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "1");
    }

    public void OnClick_CRMRedeemCode(){
		Singleton<WorldMap_UIEventHandler>.Instance.ShowCRMCodeRedeemPopup();
		Event_Done();
	}

    public void OnClick_GDRPPrivacyPolicyButton()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "2");
    }
}
