/*
 * Shows the cloud save settings modal: which connection panel is visible, whether the first-time
 * bonus panel appears, how long ago the last successful sync was, and a spinner or failure marker.
 * InitFromDefinition sets the panels once when the popup opens. Update then polls the cloud save
 * manager's syncing, ready and last-failure flags every frame and toggles the spinner and failure
 * widgets. The last-save text is rebuilt only on open or when the spinner changes state. The
 * Facebook buttons hide the modal first, then log in or out through the adapter and report the
 * result to the world map event handler.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
public class Modal_CloudSaveSettings : MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{

    public GameObject Container_NotConnected;
    public GameObject Container_Connected_Facebook;
    public GameObject Container_FirstTimeGemBonus;
    public GameObject Sync_Spinner;
    public GameObject Container_SyncFailed_Icon;
    public GameObject Container_SyncFailed_Label;
    public UILabel Label_FirstTimeGemBounsAmount;
    public UILabel Label_LastSave;

    private Component_NGUI_UITransition _transitioner;

    public Modal_CloudSaveSettings()
    {

    }

    /// <summary>
    /// Read from the manager on each access rather than cached, so InitFromDefinition sees its
    /// current state.
    /// </summary>
    private bool CloudSaveActive
    {
        get { return Game.Instance.CloudSaveManager.isActive; }
    }

    /// <summary>
    /// Runs every frame; a failure is shown only when cloud save is active and the manager is
    /// either not ready or its last sync failed, and never while a sync is in progress.
    /// </summary>
    private void Update()
    {
        if (Game.Instance.CloudSaveManager.isSyncing)
        {
            ShowSpinner();
            HideSyncFailed();
        }
        else
        {
            HideSpinner();
            GGCloudSaveManager m = Game.Instance.CloudSaveManager;
            bool didSyncFail = m.isActive && (!m.isReady || m.didLastSyncFail);
            if (didSyncFail)
            {
                ShowSyncFailed();
            }
            else
            {
                HideSyncFailed();
            }
        }
    }

    /// <summary>
    /// The activeSelf guard keeps the per-frame Update calls from rewriting the label; the text is
    /// refreshed only on the hidden-to-shown change, which yields the saving-now string.
    /// </summary>
    public void ShowSpinner()
    {
        if (!Sync_Spinner.activeSelf)
        {
            Sync_Spinner.SetActive(true);
            UpdateLastSaveString();
        }
    }

    /// <summary>
    /// Refreshing after the spinner is turned off makes GetLastSaveString skip its saving-now
    /// branch and report elapsed time instead.
    /// </summary>
    public void HideSpinner()
    {
        if (Sync_Spinner.activeSelf)
        {
            Sync_Spinner.SetActive(false);
            UpdateLastSaveString();
        }
    }

    /// <summary>
    /// The label is switched together with the icon, so the icon's state stands for both in these
    /// guards.
    /// </summary>
    public void ShowSyncFailed()
    {
        if (!Container_SyncFailed_Icon.activeSelf)
        {
            Container_SyncFailed_Icon.SetActive(true);
            Container_SyncFailed_Label.SetActive(true);
        }
    }

    public void HideSyncFailed()
    {
        if (Container_SyncFailed_Icon.activeSelf)
        {
            Container_SyncFailed_Icon.SetActive(false);
            Container_SyncFailed_Label.SetActive(false);
        }
    }

    private void UpdateLastSaveString()
    {
        Label_LastSave.text = GetLastSaveString();
    }

    /// <summary>
    /// Builds the text in priority order: saving-now while the spinner is visible, the bare preface
    /// when no successful sync is recorded, then the largest whole unit of elapsed time.
    /// </summary>
    private string GetLastSaveString()
    {
        string s = ScriptLocalization.Script.CloudSave_LastSave_SavingNow;
        if (Sync_Spinner.activeSelf)
        {
            return s;
        }
        s = ScriptLocalization.Script.CloudSave_LastSave_Preface + " ";
        if (!Game.Instance.CloudSaveManager.lastSuccessfullSync.HasValue)
        {
            return s;
        }

        System.DateTime now = System.DateTime.Now;
        System.TimeSpan diff = now - Game.Instance.CloudSaveManager.lastSuccessfullSync.Value.time;
        // Each unit is floored from the whole span, so for 1 hour 30 minutes days is 0, hours is 1
        // and minutes is 90, giving the singular hours text; the minute branches are reached only
        // under one hour.
        int days = Mathf.FloorToInt((float) diff.TotalDays);
        int hours = Mathf.FloorToInt((float) diff.TotalHours);
        int minutes = Mathf.FloorToInt((float) diff.TotalMinutes);
        if (days > 0)
        {
            if (days > 1)
            {
                s += string.Format(ScriptLocalization.Script.CloudSave_LastSave_Days_Plural, days);
            }
            else
            {
                s += ScriptLocalization.Script.CloudSave_LastSave_Days_Singular;
            }
        }
        else if (hours > 0)
        {
            if (hours > 1)
            {
                s += string.Format(ScriptLocalization.Script.CloudSave_LastSave_Hours_Plural, hours);
            }
            else
            {
                s += ScriptLocalization.Script.CloudSave_LastSave_Hours_Singular;
            }
        }
        else if (minutes > 1)
        {
            s += string.Format(ScriptLocalization.Script.CloudSave_LastSave_Minutes_Plural, minutes);
        }
        else if (minutes == 1)
        {
            s += ScriptLocalization.Script.CloudSave_LastSave_Minutes_Singular;
        }
        else
        {
            // Anything under one full minute, including zero, falls through to the just-now text.
            s += ScriptLocalization.Script.CloudSave_LastSave_JustNow;
        }
        return s;
    }

    // Called when the popup built from a definition (ModalDialogDefinition class)
    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // The definition argument is not read; every panel is driven by the cloud save manager,
        // and the connected and not-connected containers are always set opposite to each other.
        GGAnalyticsHelper.SendCloudSaveEvent("open", "map");
        Container_Connected_Facebook.SetActive(CloudSaveActive);
        Container_NotConnected.SetActive(!CloudSaveActive);
        Container_FirstTimeGemBonus.SetActive(!Game.Instance.CloudSaveManager.collectedFirstTimeGemBonus);
        // The amount label gets the fixed text "+25", independent of the manager.
        Label_FirstTimeGemBounsAmount.text = "+" + 25;
        UpdateLastSaveString();
    }

    public void Hide()
    {
        // The transitioner is fetched from this object on every hide rather than stored when the
        // popup opens.
        this._transitioner = base.GetComponent<Component_NGUI_UITransition>();
        this._transitioner.Hide();
    }

    public void Event_ButtonPress_Okay()
    {
        Hide();
    }

    public void Event_ButtonPress_CloseX()
    {
        Hide();
    }

    public void Event_ButtonPress_ConnectFacebook()
    {
        // The modal is hidden before login starts, so a login failure opens a separate one-button
        // popup instead of updating this one.
        this.Hide();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn, 1f);
        GGAnalyticsHelper.SendCloudSaveEvent("connect", "cloud_settings");
        var _facebook = LorraVex.GetFacebookAdapter();
        _facebook.Login(
            () =>
            {
                WorldMap_UIEventHandler.Instance.SendMessage("OnFacebookLogin");
            },
            (bool obj) =>
            {
                GGAnalyticsHelper.SendCloudSaveEvent("fb_fail", "cloud_settings");
                this.Event_ConnectFacebook_Fail();
            });
    }

    private void Event_ConnectFacebook_Fail()
    {
        string title = ScriptLocalization.Script.Cloud_Modal_ConnectFB_Fail_Header;
        string desc = ScriptLocalization.Script.Cloud_Modal_ConnectFB_Fail_Body;

        // The failure popup replaces the current one, and the HUD cloud settings button is
        // refreshed after it is shown.
        BrataRen.MergeDragons.UI.PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, desc),
            BrataRen.MergeDragons.UI.PopupAdditionMode.REPLACE);
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }

    public void Event_ButtonPress_DisconnectFacebook()
    {
        this.Hide();
        var _facebook = LorraVex.GetFacebookAdapter();
        // Null is passed as the second callback, so only a successful logout is forwarded to the
        // world map handler.
        _facebook.Logout(() => WorldMap_UIEventHandler.Instance.SendMessage("OnFacebookLogout"), null);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff, 1f);
    }

}
