/*
 * Drives a timed bundle offer button in the level UI. Init restarts two coroutines on the in-level
 * UI handler. One shows or hides the button every half second depending on whether currentBundle
 * is purchasable. The other polls CheckForActiveBundles every two seconds until _bundleActive is
 * true. A click opens the timed bundle popup. TimerListener updates the countdown, or on expiry
 * clears the bundle's show-popup flag, stops its timer and hides the button.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using System.Collections;
using UnityEngine;

public class Component_NGUI_ManualTimedOffer :  MonoBehaviour
{
	public UILabel CountdownLabel;
	
	private BundleData currentBundle;
	private bool _bundleActive;
	private Coroutine toggleCoroutine;
	private Coroutine bundleCoroutine;

	public void Awake()
	{
		// Starts hidden so only the toggle check can show it.
		gameObject.SetActive(false);
	}
	
	public void Init()
	{
		// The coroutines run on the handler so they keep going while this object is hidden; Unity
		// cannot start coroutines on an inactive object, hence the early return.
		if (!InLevel_UIEventHandler.Instance.gameObject.activeInHierarchy)
		{
			return;
		}

		// Stops earlier runs so repeated Init calls do not stack coroutines.
		if (toggleCoroutine != null)
		{
			InLevel_UIEventHandler.Instance.StopCoroutine(toggleCoroutine);
			toggleCoroutine = null;
		}

		if (bundleCoroutine != null)
		{
			InLevel_UIEventHandler.Instance.StopCoroutine(bundleCoroutine);
			bundleCoroutine = null;
		}
		
		toggleCoroutine = InLevel_UIEventHandler.Instance.StartCoroutine(PeriodicallyCheckForToggle());
		bundleCoroutine = InLevel_UIEventHandler.Instance.StartCoroutine(PeriodicallyCheckForBundles());	
	}

    private IEnumerator PeriodicallyCheckForBundles()
	{
		while (true)
		{
			CheckForActiveBundles();
			yield return new WaitForSeconds(2);
			// Keeps polling until a bundle is active, then the coroutine ends.
			if(!_bundleActive) continue;
			yield break;
		}
	}
	
	private IEnumerator PeriodicallyCheckForToggle()
	{
		while (true)
		{
			var canShow = LorraVex.GetBundleService().IsBundlePurchasable(currentBundle);
			gameObject.SetActive(canShow);
			
			if (!canShow && toggleCoroutine != null)
			{
				StopCoroutine(toggleCoroutine);
				toggleCoroutine = null;
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	private void CheckForActiveBundles()
	{
		gameObject.SetActive(false);
		var bundleId = "baby_dragons_3";
		var bundleUnlockLevel = 13;
	}
	
	private bool IsTimedBundleAvailable(string bundleId, string bundleUnlockLevel)
	{
		// False when the unlock level was never won or the bundle was already bought; otherwise
		// the answer depends on the start time.
		if (LevelDataManager.LevelData[bundleUnlockLevel] == null || LevelDataManager.LevelData[bundleUnlockLevel].TimesWon == 0)
		{
			return false;
		}
		else if (ShopSaveManager.HasPurchasedTimedBundleChest(bundleId))
		{
			return false;
		}
		else
		{
			// Seconds since the Unix epoch; the bundle is only available from that UTC moment on.
			int startTime = 1527717600;
			System.DateTime epoch = new System.DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc);
			System.DateTime beginning = epoch.AddSeconds(startTime);
			if(System.DateTime.UtcNow < beginning)
			{
				return false;
			}
			return true;
		}
	}

	private bool IsReadyToShowTimedBundlePopup()
	{
		// Blocks the popup while any modal is open or a cinematic plays on the world map or in a
		// level.
		if (ModalDialogCounter.AreAnyPopupsShowing() || 
		    WorldMap_UIEventHandler.Exists && WorldMap_UIEventHandler.Instance.GGCinematicController.IsInCinematic() ||
		    InLevel_UIEventHandler.Exists && InLevel_UIEventHandler.Instance.GGCinematicController.IsInCinematic())
		{
			Debug.Log($"Not showing popup timed offer popup. Is in cinematic: {WorldMap_UIEventHandler.Exists && WorldMap_UIEventHandler.Instance.GGCinematicController.IsInCinematic()} | {InLevel_UIEventHandler.Exists && InLevel_UIEventHandler.Instance.GGCinematicController.IsInCinematic()}");
			return false;
		}

		return true;
	}

	public void OnButtonClicked()
	{
		if (currentBundle != null && LorraVex.GetBundleService().IsBundlePurchasable(currentBundle))
		{
			PopupManager.Show(new ModalTimedBundleDefinition(currentBundle), PopupAdditionMode.STACK);
		}
	}

	private void TimerListener(string i_timerID, double i_duration, double i_remaining, EnumTimerStatus i_timerStatus)
	{
		if (i_timerStatus == EnumTimerStatus.EXPIRED)
		{
			StopTimerForCurrentBundle();
		}
		else
		{
			// Any status other than expired just refreshes the remaining time.
			CountdownLabel.text = GGEventDefinition.FormatTimeSpanWithUnits(System.TimeSpan.FromSeconds(i_remaining));
		}
	}

	private void StopTimerForCurrentBundle()
	{
		if (currentBundle != null)
		{
			LorraVex.GetDB().SetInt(currentBundle.ID, (int) EnumBundleKeys.SHOW_POPUP, false);
			LorraVex.GetBundleService().StopBundleTimer(currentBundle.ID);
			gameObject.SetActive(false);
		}
	}
}
