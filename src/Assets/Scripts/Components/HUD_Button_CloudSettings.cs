/*
 * HUD cloud save indicator. Start sets the connected or disconnected container once, and Update
 * toggles the spinner and sync-failed containers every frame from the cloud save manager's state.
 */
using UnityEngine;

public class HUD_Button_CloudSettings : Singleton<HUD_Button_CloudSettings>
{
	public GameObject Container_Connected;
	public GameObject Container_Disconnected;
	public GameObject Container_Spinner;
	public GameObject Container_SyncFailed;

	void Start()
	{
		RefreshVisualState();
	}

    void Update()
    {
	    // While a sync is running, only the spinner shows. Otherwise a failure shows when the
	    // manager is active and either not ready or its last sync failed; for example, active,
	    // ready and last sync failed gives true. An inactive manager never shows a failure.
	    if (Game.Instance.CloudSaveManager.isSyncing) {
		    ShowSpinner();
		    HideSyncFailed();
	    } else {
		    HideSpinner();
		    var mgr = Game.Instance.CloudSaveManager;
		    bool showFailure = mgr.isActive && (!mgr.isReady || mgr.didLastSyncFail);

		    if (showFailure) {
				ShowSyncFailed();
		    } else {
				HideSyncFailed();
		    }
	    }
    }

	/// <summary>
	/// This is not called from Update, so connection changes appear only when it is called again.
	/// </summary>
	public void RefreshVisualState()
	{
		Container_Connected.SetActive(Game.Instance.CloudSaveManager.isActive);
		Container_Disconnected.SetActive(!Game.Instance.CloudSaveManager.isActive);
	}

	/// <summary>
	/// These helpers check activeSelf first, so SetActive runs only on an actual change.
	/// </summary>
	public void ShowSpinner()
	{
		if (Container_Spinner.activeSelf == false)
		{
			Container_Spinner.SetActive(true);
		}
	}

	public void HideSpinner()
	{
		if (Container_Spinner.activeSelf == true)
		{
			Container_Spinner.SetActive(false);
		}
	}

	public void ShowSyncFailed()
	{
		if (Container_SyncFailed.activeSelf == false)
		{
			Container_SyncFailed.SetActive(true);
		}
	}

	public void HideSyncFailed()
	{
		if (Container_SyncFailed.activeSelf == true)
		{
			Container_SyncFailed.SetActive(false);
		}
	}

}
