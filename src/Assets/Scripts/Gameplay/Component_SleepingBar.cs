/*
 * Shows a rewarded-video button on one sleeping bar at a time and ties that button to a monster
 * home. Clicking it stacks a wake-dragon popup. Confirming the popup asks the current Android
 * activity to play a video, and a later VideoCallBackReward with code "1" force-wakes the home's
 * best monster and counts the reward. The button hides itself once any monster is active, or when
 * the bar that owns it is destroyed.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons;

public class Component_SleepingBar : MonoBehaviour {

    /// <summary>
    /// Static so that only one bar in the scene owns the visible button; it is cleared when that
    /// bar hides or is destroyed.
    /// </summary>
    public static Component_SleepingBar activeRewardedVideoButton = null;

    [SerializeField]
    GameObject rewardedVideoButton;

	Component_MonsterHome showingForHome = null;

    private void Awake()
    {
        if (activeRewardedVideoButton != this)
        {
            rewardedVideoButton.SetActive(false);
        }
    }

    public void ShowRewardedVideoButton(Component_MonsterHome forHome)
    {
        // Returns with nothing changed if any bar already owns the button, this one included, so
        // the first home to ask keeps it.
        if (activeRewardedVideoButton != null)
        {
            return;
        }

        rewardedVideoButton.SetActive(true);
        showingForHome = forHome;
        activeRewardedVideoButton = this;
    }

    public void HideRewardedVideoButton()
    {
        rewardedVideoButton.SetActive(false);
        showingForHome = null;

        if (activeRewardedVideoButton == this)
        {
            activeRewardedVideoButton = null;
        }

        if (rewardedVideoButton != null)
        {
            rewardedVideoButton.SetActive(false);
        }
    }
    public void OnRewardedButtonClicked()
    {
        Debug.Log("OnRewardedButtonClicked===" + transform.name);
        ModalWakeDragonDefinition wakeDrgnDef = new ModalWakeDragonDefinition(showingForHome.GetBestMonster());
        wakeDrgnDef.SetCallbacks(WatchRewardedVideoConfirmed, WatchRewardedVideoCancelled);
        PopupManager.Show(wakeDrgnDef, PopupAdditionMode.STACK);
    }
	private void WatchRewardedVideoConfirmed()
	{
        print("WatchRewardedVideoConfirmed");
		// Calls the Java method showRewardVideo on the current Unity activity, passing this
		// object's name as its only argument.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject Android = jc.GetStatic<AndroidJavaObject>("currentActivity");
		Android.Call("showRewardVideo",transform.name);
    }
    private void WatchRewardedVideoCancelled()
    {
        GGAnalyticsHelper.SendRewardedFunnelEvent("wake_up", "cancel");
    }

	private void Update()
	{
		if ((rewardedVideoButton != null) && (rewardedVideoButton.activeSelf))
		{
			// Any active monster hides the button, and HideRewardedVideoButton also releases the
			// static owner.
			if (Monster.ActiveMonsters.Count != 0)
			{
				HideRewardedVideoButton();
			}
		}
	}

    void OnDestroy()
    {
        if (activeRewardedVideoButton != null && activeRewardedVideoButton == this)
        {
            HideRewardedVideoButton();
        }
    }

	public void VideoCallBackReward(string code)
	{
		// Any code other than "1", or a home already cleared by hiding, ends without a reward.
		// showingForHome is cleared after one reward, so a repeated callback does nothing.
		if(code != "1" || showingForHome == null)
		{
			return;
		}

		Monster forMonster = showingForHome.GetBestMonster();
		if (forMonster != null)
		{
			showingForHome.ForceWakeUpDragon(forMonster);
            Game.Instance.player.IncrementRvDragonSleepCount();
        }
		showingForHome = null;
	}
}
