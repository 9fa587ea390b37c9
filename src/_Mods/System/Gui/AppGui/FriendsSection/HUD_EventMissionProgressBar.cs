/*
 * Shows event mission progress as a bar and a count, polling the current level once a second while
 * the player is in an event area. The coroutine starts on enable with the bar hidden and stops on
 * disable. It ends by itself when the player leaves the event area, or when all goals are
 * complete, at which point the end-of-mission reward is attempted.
 */
using System.Collections;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class HUD_EventMissionProgressBar : MonoBehaviour
{
	public UISlider ProgressBar;

	public UILabel Label;

	public GameObject ChestIcon;

	public GameObject CompleteIcon;

	/// <summary>
	/// Starts at -1 so the first reading never counts as progress.
	/// </summary>
	private int _lastProgress = -1;

	private void OnEnable()
	{
		ProgressBar.gameObject.SetActive(value: false);
		StartCoroutine(UpdateMissionProgress());
	}

	private IEnumerator UpdateMissionProgress()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);
			if (!Game.InAnEventArea)
			{
				ProgressBar.gameObject.SetActive(value: false);
				break;
			}
			ProgressBar.gameObject.SetActive(value: true);
			LevelData currentLevel = Game.Instance.CurrentLevel.Data;
			ProgressBar.value = (float)currentLevel.GoalsCompleteInAllChains / (float)currentLevel.GoalChainTotalCount;
			Label.text = currentLevel.GoalsCompleteInAllChains + "/" + currentLevel.GoalChainTotalCount;
			if (currentLevel.GoalsCompleteInAllChains != currentLevel.GoalChainTotalCount)
			{
				CompleteIcon.SetActive(value: false);
				ChestIcon.SetActive(CurrentEventHasRewards());
				// A reward popup opens only on an increase from a previous nonzero reading, e.g. 2
				// to 3, and not when the event manager has already shown it.
				if (_lastProgress > 0 && currentLevel.GoalsCompleteInAllChains > _lastProgress && !GGEventManager.RewardPopupAutoShown)
				{
					PopupManager.Show("ModalFinalEventMissionReward", PopupAdditionMode.STACK);
				}
				_lastProgress = currentLevel.GoalsCompleteInAllChains;
				continue;
			}
			ChestIcon.SetActive(value: false);
			CompleteIcon.SetActive(value: true);
			if (GGEventManager.TryGiveEndMissionReward())
			{
				PopupManager.Show("ModalFinalEventMissionReward", PopupAdditionMode.STACK);
			}
			break;
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	public void OnClick()
	{
		if (CurrentEventHasRewards())
		{
			PopupManager.Show("ModalFinalEventMissionReward", PopupAdditionMode.STACK);
		}
	}

	private static bool CurrentEventHasRewards()
	{
		bool? flag = GGEventManager.GetCurrentEvent()?.HasFinalMissionRewards();
		if (flag.HasValue)
		{
			return flag.GetValueOrDefault();
		}
		return false;
	}
}
