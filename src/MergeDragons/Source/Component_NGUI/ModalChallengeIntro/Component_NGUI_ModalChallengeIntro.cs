/*
 * Shows a challenge level's goal: the target item icon and count, plus the time limit, all read
 * from the current level's data. Outside taps, the back button and Hide all lead to NotifyClose,
 * which fires the definition's close callback. OnDestroy clears those hooks.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalChallengeIntro : MonoBehaviour, IModalDialog
{
	public UILabel Title;
	public UILabel Make;
	public UILabel TimeLimit;
	public Component_NGUI_DrawnObjectIcon ItemTarget;
	public UILabel ItemTargetCount;

	private ModalDialogDefinition _definition;

	private void Awake()
	{
		var onClickDarkener = GetComponent<Component_NGUI_CloseWithExternalTap>();
		if (onClickDarkener != null)
		{
			onClickDarkener.Event_ToCallWhenHideIsActivated = NotifyClose;
		}

		var onBack = GetComponent<Component_NGUI_CloseWithBackButton>();
		if (onBack != null)
		{
			onBack.HideCallback = NotifyClose;
		}
	}

	private void OnDestroy()
	{
		var onClickDarkener = GetComponent<Component_NGUI_CloseWithExternalTap>();
		if (onClickDarkener != null)
		{
			onClickDarkener.Event_ToCallWhenHideIsActivated = null;
		}

		var onBack = GetComponent<Component_NGUI_CloseWithBackButton>();
		if (onBack != null)
		{
			onBack.HideCallback = null;
		}
	}

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		_definition = definition;

		var levelData = Game.Instance.CurrentLevel?.Data;
		// Without a current level the labels stay unset, but the definition is kept, so closing
		// still fires its callback.
		if (levelData == null) return;

		// Format values
		Title.text = ScriptLocalization.Script.Challenge_Start_Goal;
		Make.text = ScriptLocalization.Script.Challenge_Start_Make;

		DrawnObject.CreateIcon_ForNGUI(levelData.LevelCompletion_PrefabName, ItemTarget);
		ItemTargetCount.text = string.Format("x{0}", levelData.LevelCompletion_PrefabAmount);

		// The time limit comes from the level's challenge data and is formatted like the in-level
		// timer.
		TimeLimit.text = Component_NGUI_LevelTimer.FormatTimeSpan(levelData.GetChallengeV2Data().TimeLimit);
	}

	public void Hide()
	{
		var transitioner = GetComponent<Component_NGUI_UITransition>();
		if (transitioner != null)
		{
			transitioner.Hide();
		}
		else
		{
			gameObject.SetActive(false);
		}

		// NotifyClose returns early without a definition, so Hide before InitFromDefinition only
		// hides.
		NotifyClose();
	}

	private void NotifyClose()
	{
		if (_definition == null) return;
		_definition.CloseCallback?.Invoke();
	}
}
