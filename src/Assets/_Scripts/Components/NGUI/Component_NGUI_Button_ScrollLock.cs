/*
 * Toggle button for the camera scroll lock, keeping three things in step:
 * Game.Instance.ScrollLock_SavedState, CameraManager.Instance.isLocked, and which graphic of each
 * locked/unlocked pair is visible. Every change goes through SetScrollLockState, which calls
 * ActivateScrollLock or DeactivateScrollLock. These set all pairs and both flags together, then
 * punch the label now showing. Init_LevelLoaded reapplies the saved state when a level loads.
 */
using UnityEngine;

public class Component_NGUI_Button_ScrollLock : MonoBehaviour
{
	public GameObject Obj_LockBright;
	public GameObject Obj_LockDark;

	public GameObject Obj_ArrowsLight;
	public GameObject Obj_ArrowsDark;

	public GameObject Obj_BorderLocked;
	public GameObject Obj_BorderUnlocked;
	public GameObject Obj_LabelLocked;
	public GameObject Obj_LabelUnlocked;

	internal void Init_LevelLoaded()
	{
		SetScrollLockState(Game.Instance.ScrollLock_SavedState);

		// Score-puzzle event areas hide the button, but the saved lock state has already been
		// applied to the camera above.
		if (Game.InAnEventArea_Type2_ScorePuzzle)
		{
			this.gameObject.SetActive(false);
		}
	}

	public void SetScrollLockState(bool setScrollLockActive)
	{
		if (setScrollLockActive)
		{
			ActivateScrollLock();
		}
		else
		{
			DeactivateScrollLock();
		}
	}

	public void Event_ButtonPressed()
	{
		gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "121");
        BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("HUD", "ScrollLockButton");

		SetScrollLockState(!Game.Instance.ScrollLock_SavedState);
        TomeTip.ShowGameTip(GameTipTypeID.Tip_ScreenDragLock);
        BouncingArrow.Disable(HelpArrowTypeID.ScrollLock);
    // Reads the state SetScrollLockState just wrote: a newly locked camera plays
    // SFX_OptionToggleOff, an unlocked one SFX_OptionToggleOn.
    if (Game.Instance.ScrollLock_SavedState)
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff, 1);
    }
    else
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn, 1);
    }


	}

	private void ActivateScrollLock()
	{
		// Refresh the image
		Obj_ArrowsDark.SetActive(true);
		Obj_ArrowsLight.SetActive(false);

		Obj_LockBright.SetActive(true);
		Obj_LockDark.SetActive(false);

        Obj_BorderLocked.SetActive(true);
        Obj_BorderUnlocked.SetActive(false);

        Obj_LabelLocked.SetActive(true);
        Obj_LabelUnlocked.SetActive(false);


        // Refresh the state
        Game.Instance.ScrollLock_SavedState = true;
		CameraManager.Instance.isLocked = true;

		// Do the punchy!
		Tween.PunchScale(Obj_LabelLocked, "ScrollLock_Active", 0.65f);
	}

	private void DeactivateScrollLock()
	{
		// Refresh the image
		Obj_ArrowsDark.SetActive(false);
		Obj_ArrowsLight.SetActive(true);

		Obj_LockBright.SetActive(false);
		Obj_LockDark.SetActive(true);

        Obj_BorderLocked.SetActive(false);
        Obj_BorderUnlocked.SetActive(true);

        Obj_LabelLocked.SetActive(false);
        Obj_LabelUnlocked.SetActive(true);

        // Refresh the state
        Game.Instance.ScrollLock_SavedState = false;
		CameraManager.Instance.isLocked = false;

		// Do the punchy!
		Tween.PunchScale(Obj_LabelUnlocked, "ScrollLock_DeActive", 0.65f);
	}
}
