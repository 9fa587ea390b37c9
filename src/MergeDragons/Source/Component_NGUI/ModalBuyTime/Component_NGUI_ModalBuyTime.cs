/*
 * Dialog that offers extra challenge time for gems. Awake routes outside taps and the back button
 * to OnCancel, and OnDestroy unhooks them. InitFromDefinition reads the cost and the seconds
 * awarded from the challenge level controller. OnConfirm and OnCancel fire the definition's
 * confirm or close callback before hiding.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using I2.Loc;
using System;
using UnityEngine;

public class Component_NGUI_ModalBuyTime : MonoBehaviour, IModalDialog
{
	public GameObject SpecialFreeBadge;

	public UILabel TimeAddedLabel;
	public UILabel GemCostLabel;

	private ModalDialogDefinition _definition;

	private void Awake()
	{
		var onClickDarkener = this.GetComponent<Component_NGUI_CloseWithExternalTap>();
		if (onClickDarkener != null)
		{
			onClickDarkener.Event_ToCallWhenHideIsActivated = OnCancel;
		}

		var onBack = this.GetComponent<Component_NGUI_CloseWithBackButton>();
		if (onBack != null)
		{
			onBack.HideCallback = OnCancel;
		}
	}

	private void OnDestroy()
	{
		var onClickDarkener = this.GetComponent<Component_NGUI_CloseWithExternalTap>();
		if (onClickDarkener != null)
		{
			onClickDarkener.Event_ToCallWhenHideIsActivated = null;
		}

		var onBack = this.GetComponent<Component_NGUI_CloseWithBackButton>();
		if (onBack != null)
		{
			onBack.HideCallback = null;
		}
	}

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		_definition = definition;
			
		var price = Singleton<GGChallengeLevelController>.Instance.GetTimeBoostCost();
		var timeAwarded = (int) Singleton<GGChallengeLevelController>.Instance.GetTimeAwarded();
		
		SpecialFreeBadge.SetActive(price == 0);

		// When the boost is free, 50 is shown struck through with NGUI [s] markup next to the free
		// badge.
		if (price == 0)
		{
			GemCostLabel.text = string.Format("[s] {0} [/s]", 50);
		}
		else
		{
			GemCostLabel.text = price.ToString();
		}

		var howMuchTimeSpan = TimeSpan.FromSeconds(timeAwarded);
		// Under a minute shows seconds only. A whole number of minutes picks the singular or
		// plural minute text. Anything else shows minutes and seconds, e.g. 90 seconds gives 1 and
		// 30. TimeSpan.Minutes wraps at 60, so a full hour or more drops the hours from the text.
		if (timeAwarded < MergeDragonsConstants.TIME_IN_SECONDS_ONE_MINUTE)
		{
			TimeAddedLabel.text = string.Format(ScriptLocalization.Script.GetTime_HowMuch, timeAwarded);
		}
		else if (howMuchTimeSpan.Seconds == 0)
		{
			if (timeAwarded == MergeDragonsConstants.TIME_IN_SECONDS_ONE_MINUTE)
			{
				TimeAddedLabel.text = string.Format(ScriptLocalization.Script.GetTime_HowMuch_JustMinute, howMuchTimeSpan.Minutes);
			}
			else
			{
				TimeAddedLabel.text = string.Format(ScriptLocalization.Script.GetTime_HowMuch_JustMinutes, howMuchTimeSpan.Minutes);
			}
		}
		else
		{
			TimeAddedLabel.text = string.Format(ScriptLocalization.Script.GetTime_HowMuch_MinutesSeconds, howMuchTimeSpan.Minutes, howMuchTimeSpan.Seconds);
		}
	}

	public void OnConfirm()
	{
		_definition.ConfirmCallback?.Invoke();
		Hide();
	}

	public void OnCancel()
	{
		_definition.CloseCallback?.Invoke();
		Hide();
	}

	/// <summary>
	/// Plays the hide transition if one is attached, otherwise just deactivates the object.
	/// </summary>
	private void Hide()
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
	}
}
