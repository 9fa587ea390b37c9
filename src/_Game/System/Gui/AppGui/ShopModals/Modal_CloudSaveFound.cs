/*
 * Shows a dialog when a cloud save differs from the local one, comparing date, stars and dragon
 * power, and lets the player keep the local game or load the cloud one. The mismatch passed in
 * through InitFromDefinition is held in mismatchData until a choice ends the flow, and is then
 * cleared. Retrieving goes through two confirmation popups, then marks this device as secondary
 * and asks the cloud save manager to load the remote data, reloading the game on success. A cloud
 * save that fails the version check switches the dialog to an incompatible layout.
 */
using BrataRen.Framework.Core.App;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons.UI;

public class Modal_CloudSaveFound : MonoBehaviour, IModalDialog
{
	public const string k_VERSION_REPLACE_TOKEN = "{VER}";

	public UILabel m_label_dateTime;

	public UILabel m_label_starProgress_cloud;

	public UILabel m_label_starProgress_local;

	public UILabel m_label_dragonPowerProgress_cloud;

	public UILabel m_label_dragonPowerProgress_local;

	public UILabel m_label_save_cloudHeader;

	public UILabel m_label_save_localHeader;

	public GameObject m_subheader_normal;

	public GameObject m_subheader_incompatible;

	public GameObject m_cloudSaveArea_normal;

	public GameObject m_cloudSaveArea_incompatible;

	/// <summary>
	/// Fetched lazily from this GameObject the first time the dialog is shown.
	/// </summary>
	private Component_NGUI_UITransition m_transitioner;

	private GGCloudSaveMismatch mismatchData;

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		GGAnalyticsHelper.SendCloudSaveEvent("save_found", "cloud_save_found", null, true);
		// The mismatch must be set before RefreshDynamicText, which reads both metadata sets from
		// it.
		mismatchData = (definition as CloudSaveMismatchPopupDefinition)?.Mismatch;
		RefreshDynamicText();
		if (m_transitioner == null)
		{
			m_transitioner = GetComponent<Component_NGUI_UITransition>();
		}
		m_transitioner.Show();
	}

	public void Hide()
	{
		m_transitioner.Hide();
	}

	private void RefreshDynamicText()
	{
		int stars = mismatchData.localMetadata.stars;
		int dragonPower = mismatchData.localMetadata.dragonPower;
		// Date uses day/month/year, and time uses 24-hour hours without a leading zero, e.g. 9:05.
		string text = mismatchData.remoteMetadata.date.ToString("dd/MM/yyyy");
		string text2 = mismatchData.remoteMetadata.date.ToString("H:mm");
		int stars2 = mismatchData.remoteMetadata.stars;
		int dragonPower2 = mismatchData.remoteMetadata.dragonPower;
		m_label_dateTime.text = ScriptLocalization.Script.CloudSave_SaveFound_When.Replace("{DATE}", text);
		m_label_dateTime.text = m_label_dateTime.text.Replace("{TIME}", text2);
		m_label_starProgress_cloud.text = ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", stars2.ToString());
		m_label_starProgress_local.text = ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", stars.ToString());
		m_label_dragonPowerProgress_cloud.text = ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", dragonPower2.ToString());
		m_label_dragonPowerProgress_local.text = ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", dragonPower.ToString());
		m_label_save_localHeader.text = ScriptLocalization.Script.CurrentGame;
		m_label_save_cloudHeader.text = ScriptLocalization.Script.CloudSave;
		// A header gets the most-progress tag only if that save leads in both stars and dragon
		// power. For example, local 10 stars and 500 power against cloud 8 and 600 tags neither
		// header.
		if (stars > stars2 && dragonPower > dragonPower2)
		{
			m_label_save_localHeader.text = ScriptLocalization.Script.CurrentGame + " " + ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
		}
		else if (stars2 > stars && dragonPower2 > dragonPower)
		{
			m_label_save_cloudHeader.text = ScriptLocalization.Script.CloudSave + " " + ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
		}
		string remoteVersion = mismatchData.remoteMetadata.appVersion;
		ShowCloudSaveSection(IsLocalVersionEqualOrGreaterThanRemoteVersion(remoteVersion), remoteVersion);
	}

	private bool IsLocalVersionEqualOrGreaterThanRemoteVersion(string remoteVersion)
	{
		// A comparison result of zero or more counts as compatible.
		return GGUtils.CompareAppVersions(GGApp.AppVersion, remoteVersion) >= 0;
	}

	private void ShowCloudSaveSection(bool isSaveCompatible, string remoteVersion)
	{
		// Exactly one of each pair, normal or incompatible, is active.
		m_subheader_normal.SetActive(isSaveCompatible);
		m_subheader_incompatible.SetActive(!isSaveCompatible);
		m_cloudSaveArea_normal.SetActive(isSaveCompatible);
		m_cloudSaveArea_incompatible.SetActive(!isSaveCompatible);
		if (!isSaveCompatible)
		{
			UILabel component = m_subheader_incompatible.GetComponent<UILabel>();
			// The Localize component is turned off so it does not put back the localized text
			// containing the {VER} token after the version has been substituted.
			component.GetComponent<Localize>().enabled = false;
			string text = component.text.Replace("{VER}", remoteVersion);
			component.text = text;
		}
	}

	public void Event_ButtonPress_CloseX()
	{
		Hide();
		// Closing without a choice discards the mismatch.
		mismatchData = null;
	}

	public void Event_ButtonPress_RetrieveCloudSave()
	{
		Hide();
		GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save", "cloud_save_found");
		string title_key = ScriptLocalization.Script.RetrieveCloudSave_Header;
		string body_key = ScriptLocalization.Script.RetrieveCloudSave_Body;
		string continue_key = ScriptLocalization.Script.RetrieveCloudSave_ConfirmButton;
		// This is the first confirmation; confirming leads to a second popup. Each cancel path
		// only sends its own analytics event.
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(title_key, body_key, continue_key, ScriptLocalization.Script.Button_Cancel, Event_RetrieveCloudSave_Confirmed_Step1, null, Event_RetrieveCloudSave_DialogCancelled1, true, true), PopupAdditionMode.REPLACE);
	}

	public void Event_RetrieveCloudSave_Confirmed_Step1()
	{
		GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save_confirm", "cloud_save_found");
		string title_key = ScriptLocalization.Script.RetrieveCloudSave_Confirmed_Header;
		string body_key = ScriptLocalization.Script.RetrieveCloudSave_Confirmed_Body;
		string continue_key = ScriptLocalization.Script.Button_Continue;
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(title_key, body_key, continue_key, ScriptLocalization.Script.Button_Cancel, Event_RetrieveCloudSave_Confirmed_Step2, null, Event_RetrieveCloudSave_DialogCancelled2, true, true), PopupAdditionMode.REPLACE);
	}

	private void Event_RetrieveCloudSave_DialogCancelled1()
	{
		GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save_cancel", "cloud_save_found");
	}

	private void Event_RetrieveCloudSave_DialogCancelled2()
	{
		GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save_cancel2", "cloud_save_found");
	}

	public void Event_RetrieveCloudSave_Confirmed_Step2()
	{
		// The screen transition stays up through both asynchronous calls and is hidden only on the
		// failure paths. The success path goes straight to ReloadFromSave.
		Game.ShowScreenTransition(string.Empty);
		GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save_confirm2", "cloud_save_found");
		// Loading happens only after the friend service accepts this device as secondary. If it
		// refuses, cloud saving is deactivated and the failure popup is shown.
		LorraVex.GetFriendService().SetAsSecondaryDevice(mismatchData.remoteMetadata.friendTag, delegate(bool success)
		{
			if (success)
			{
				Game.Instance.CloudSaveManager.ResolveMismatch(mismatchData, GGCloudSaveMismatch.Action.LoadFromRemote, delegate(bool isSucessfull)
				{
					if (isSucessfull)
					{
						GGAnalyticsHelper.SendCloudSaveEvent("retrieve_success", "cloud_save_found");
						Game.Instance.ReloadFromSave();
					}
					else
					{
						Game.HideScreenTransition();
						GGAnalyticsHelper.SendCloudSaveEvent("retrieve_fail", "cloud_save_found");
						Event_RetrieveCloudSaveFailed();
					}
					// Cleared after either outcome of the load, once the callback has used it.
					mismatchData = null;
					Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
				});
			}
			else
			{
				Game.HideScreenTransition();
				mismatchData = null;
				Event_RetrieveCloudSaveFailed();
				Game.Instance.CloudSaveManager.Deactivate();
				Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
			}
		});
	}

	public void Event_RetrieveCloudSaveFailed()
	{
		string title_key = ScriptLocalization.Script.Cloud_Modal_RetrieveSaveFailed_Header;
		string body_key = ScriptLocalization.Script.Cloud_Modal_RetrieveSaveFailed_Body;
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title_key, body_key), PopupAdditionMode.REPLACE);
		Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
	}

	public void Event_ButtonPress_KeepLocalSave()
	{
		Hide();
		GGAnalyticsHelper.SendCloudSaveEvent("keep_current", "cloud_save_found");
		// The mismatch is handed to the local-choice popup before it is cleared below, so this
		// order must stay.
		PopupManager.Show(new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.LOCAL_CHOICE, mismatchData), PopupAdditionMode.REPLACE);
		mismatchData = null;
		Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
	}

	public void Event_ButtonPress_CheckForUpdates()
	{
		// Only opens the store page; this dialog stays open.
		GGUtils.OpenMergeDragonsStorePage();
	}
}
