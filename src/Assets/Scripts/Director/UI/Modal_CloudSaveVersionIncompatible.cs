/*
 * Presents a found cloud save beside the local game, with the cloud save's time, star and dragon
 * power counts for both sides, and each side's app version. Show stores the mismatch, fills every
 * label from it and caches the transition before playing it. Hide depends on that cached
 * transition, so Show must have run first. Keeping the local save passes the same mismatch on to a
 * LOCAL_CHOICE popup.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using I2.Loc;
using BrataRen.Framework.Core.App;

public class Modal_CloudSaveVersionIncompatible : MonoBehaviour
{

    // inspector variables
    public UILabel m_label_dateTime;
    public UILabel m_label_remoteAppVersion;
    public UILabel m_label_localAppVersion;
    public UILabel m_label_starProgress_cloud;
    public UILabel m_label_starProgress_local;
    public UILabel m_label_dragonPowerProgress_cloud;
    public UILabel m_label_dragonPowerProgress_local;
    public UILabel m_label_save_cloudHeader;
    public UILabel m_label_save_localHeader;

    // private variables
    private Component_NGUI_UITransition m_transitioner;
    private GGCloudSaveMismatch mismatchData;

    public void Show(GGCloudSaveMismatch mismatch)
    {
        mismatchData = mismatch;

        RefreshDynamicText();

        // The transition is fetched only on the first Show and reused afterwards.
        if (m_transitioner == null)
        {
            m_transitioner = this.GetComponent<Component_NGUI_UITransition>();
        }
        m_transitioner.Show();
    }
    public void Hide()
    {
        m_transitioner.Hide();
    }

    private void RefreshDynamicText()
    {
        int localStars = mismatchData.localMetadata.stars;
        int localDP = mismatchData.localMetadata.dragonPower;

        // The remote time is shown as day/month/year and as 24-hour H:mm, substituted into the
        // {DATE} and {TIME} placeholders of the localized text.
        string dateString = mismatchData.remoteMetadata.date.ToString("dd/MM/yyyy");
        string timeString = mismatchData.remoteMetadata.date.ToString("H:mm");
        // Dump to UI
        m_label_dateTime.text = ScriptLocalization.Script.CloudSave_SaveFound_When.Replace("{DATE}", dateString);
        m_label_dateTime.text = m_label_dateTime.text.Replace("{TIME}", timeString);

        int remoteStars = mismatchData.remoteMetadata.stars;
        int remoteDP = mismatchData.remoteMetadata.dragonPower;
        m_label_starProgress_cloud.text = ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", remoteStars.ToString());
        m_label_starProgress_local.text = ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", localStars.ToString());
        m_label_dragonPowerProgress_cloud.text = ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", remoteDP.ToString());
        m_label_dragonPowerProgress_local.text = ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", localDP.ToString());
        // highlight on save with most progress
        m_label_save_localHeader.text = ScriptLocalization.Script.CurrentGame;
        // Both headers are reset first so a reused popup keeps no suffix from an earlier mismatch.
        // A side gets the most-progress suffix only when it leads in both stars and dragon power:
        // local 10 stars and 500 power against cloud 8 and 600 marks neither.
        m_label_save_cloudHeader.text = ScriptLocalization.Script.CloudSave;
        if (localStars > remoteStars && localDP > remoteDP)
        {
            m_label_save_localHeader.text = ScriptLocalization.Script.CurrentGame + " " + ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
        }
        else if (remoteStars > localStars && remoteDP > localDP)
        {
            m_label_save_cloudHeader.text = ScriptLocalization.Script.CloudSave + " " + ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
        }
        m_label_remoteAppVersion.text = string.Format("{0}", mismatchData.remoteMetadata.appVersion);
        m_label_localAppVersion.text = string.Format("{0}", GGApp.AppVersion);
    }

    public void Event_ButtonPress_CloseX()
    {
        Hide();
        // Closing drops the mismatch without resolving it.
        mismatchData = null;
    }

    public void Event_ButtonPress_KeepLocalSave()
    {
        // Fireoff popup asking for confirmation of the decision
        GGAnalyticsHelper.SendCloudSaveEvent("keep_current", "cloud_save_found");
        // The mismatch goes into the new definition before the field is cleared, so the
        // LOCAL_CHOICE popup holds its own reference.
        BrataRen.MergeDragons.UI.PopupManager.Show(
            new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.LOCAL_CHOICE, mismatchData),
            BrataRen.MergeDragons.UI.PopupAdditionMode.REPLACE);
        mismatchData = null;
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }
}
