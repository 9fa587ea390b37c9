/*
 * Drives an event progress bar made of a slider and label for progress within the current reward
 * tier, a row of indicator sprites for tiers reached, the event currency icon and the next reward
 * icon. AnimateIncrease tweens a combined score, the tier index plus the fraction within it. Each
 * time the score crosses a tier, the tween pauses and a reward popup opens, and the popup's button
 * callback resumes the tween. While the component is enabled, a coroutine checks once per second
 * whether to show the offline icon.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Component_NGUI_EventBar : Singleton<Component_NGUI_EventBar>
{
	public UILabel progressLabel;
	public UISlider uiSlider;

	public UISprite[] progressIndicators;

    public UISprite resourceIcon;

    public Component_NGUI_DrawnObjectIcon nextReward;

    public GameObject offlineIcon;

    public string indicator_circle_unfilled_name;
    public string indicator_circle_filled_name;
    public string indicator_star_unfilled_name;
    public string indicator_star_filled_name;
    int fullWidth;
	/// <summary>
	/// Id of the latest tween started by AnimateIncrease, which ShowRewardReceived uses to pause
	/// and resume that tween.
	/// </summary>
	int tweenId;

    private void Awake()
    {
        // Both icons start hidden until SetEventCurrencyIcon or SetReward decides there is
        // something to show.
        resourceIcon.gameObject.SetActive(false);
        nextReward.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        StartCoroutine(CheckOnlineStatus());
    }

    private void OnDisable()
    {
        // Stops the polling loop, and OnEnable starts a new one, so toggling the object does not
        // stack loops.
        StopAllCoroutines();
    }

    IEnumerator CheckOnlineStatus()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            if (offlineIcon != null)
            {
                // The icon follows the timer service's isDirty flag, read after each one-second
                // wait, so it can lag by up to a second.
                offlineIcon.SetActive(LorraVex.GetTimerService().isDirty);
            }
        }
    }

    public void SetEventCurrencyIcon(GGEventDefinition eventDefinition)
	{
        // The icon shows only when the event has a resource id; its atlas and sprite are then set
        // once the async load returns.
        resourceIcon.gameObject.SetActive(!string.IsNullOrEmpty(eventDefinition.GetEventResourceId()));

        if (resourceIcon.gameObject.activeSelf)
        {
            string atlasName = eventDefinition.GetEventAtlasName();

            if (!string.IsNullOrEmpty(atlasName))
            {
                PrefabDB.GetPrefabAsync<GameObject>(atlasName, (atlasObj) =>
                {
                    // The load callback can run after this component is gone, so resourceIcon is
                    // checked along with the loaded object.
                    if (atlasObj != null && resourceIcon != null)
                    {
                        resourceIcon.atlas = atlasObj.GetComponent<UIAtlas>();
                        resourceIcon.spriteName = eventDefinition.GetEventResourceIconSpriteName();
                    }
                });

            }
        }
    }

    public void SetReward(string nextRewardId)
    {
        // An empty or null reward id hides the icon and skips building it.
        nextReward.gameObject.SetActive(!string.IsNullOrEmpty(nextRewardId));

        if(nextReward.gameObject.activeSelf)
        {
            DrawnObject.CreateIcon_ForNGUI(nextRewardId, nextReward);
        }
    }

    public void SetOverallRewardProgress(int val)
	{
		// Indices below val get filled sprites and the rest unfilled; with 4 indicators and val 2,
		// indices 0 and 1 are filled, 2 is an unfilled circle and 3 an unfilled star.
		for (int i = 0; i < progressIndicators.Length; i++)
		{
			progressIndicators[i].spriteName = GetSpriteName(i, val);
		}
	}

	public void SetCurrentRewardProgress(int val, int outOf)
	{
		// Float division, so 3 of 10 sets the slider to 0.3 and the label to "3/10".
		SetBarFraction((float)val / (float)outOf);
		progressLabel.text = string.Format("{0}/{1}", val, outOf);
    }

    void SetBarFraction(float fraction)
    {
        // Clamping keeps the slider within 0..1 even when the value passed exceeds the tier total.
        uiSlider.value = Mathf.Clamp01(fraction);
    }

	public void AnimateIncrease(GGEventProgress oldProgress, GGEventProgress newProgress, List<GGEventRewardTier> rewards)
	{
		// Level 2 with 0.4 of the tier done gives a score of 2.4.
		float oldScore = (float)oldProgress.level + oldProgress.relativeProgressInCurrentTier;
		float newScore = (float)newProgress.level + newProgress.relativeProgressInCurrentTier;

		// Duration is 0.3 s plus 0.3 s per whole unit gained; from 2.4 to 4.1, floor(1.7) is 1, so
		// 0.6 s.
		float time = 0.3f + Mathf.Floor(newScore - oldScore) * 0.3f;
		LTDescr tween = LeanTween.value(oldScore, newScore, time);
		tweenId = tween.id;

		// The update lambda captures level and moves it forward as tier boundaries are crossed.
		int level = (int)oldScore;
		// If the old level is already past the last tier, the tween still runs but has no update
		// or completion handlers.
		if (level >= rewards.Count)
		{
			return;
		}

		tween.setOnUpdate((float value) =>
		{
			// don't support incrementing multiple tiers for now
			int valueLevel = (int)value;
			float valueFlat = value % 1;

			// Clamping the index keeps currentTier valid once level has reached rewards.Count.
			GGEventRewardTier currentTier = rewards[Mathf.Min(level, rewards.Count - 1)];
			// On a crossing, level jumps straight to valueLevel, the popup shows the reward of the
			// tier just left, and the next tier's reward becomes the displayed one.
			if (valueLevel > level)
			{
				level = valueLevel;

				SetOverallRewardProgress(valueLevel);

                ShowRewardReceived(currentTier.rewardId);

                if (level < rewards.Count)
				{
					currentTier = rewards[level];
                    SetReward(currentTier.rewardId);
                }
				else
				{
					// Past the final tier the bar is pinned full, since there is no next tier to
					// measure against.
					valueFlat = 1;
				}
			}

			// Turns the fraction into points; 0.4 of a 50-point tier shows "20/50".
			int amount = Mathf.RoundToInt(valueFlat * currentTier.pointsInTier);
			SetCurrentRewardProgress(amount, currentTier.pointsInTier);
			// Overrides the bar set by SetCurrentRewardProgress so the slider follows the raw
			// tween fraction, not the rounded amount.
			SetBarFraction(valueFlat);
        });

		// on complete, highlight received rewards
		tween.setOnComplete(() =>
		{
			GGEventManager.HighlightReceivedRewards();
		});
	}

    private void ShowRewardReceived(string rewardId)
	{
        // Pausing stops the bar from moving behind the popup until its button resumes the same
        // tween id.
        LeanTween.pause(tweenId);

        MatchObjectDefinition reward = MatchObjectDefinition.Definitions[rewardId];
        // The description is formatted with a count of 1 and the reward's name.
        ModalDialogDefinition modalDefinition = ModalGeneric1ButtonDefinition.Presets.Simple1Button(
            I2.Loc.ScriptLocalization.Script.Event_Reward_Title,
            string.Format(I2.Loc.ScriptLocalization.Script.Event_Reward_Description, 1, reward.Name),
            I2.Loc.ScriptLocalization.Script.Button_Okay,
            true, reward, true, () =>
            {
                LeanTween.resume(tweenId);
            }, null);

        PopupManager.Show(modalDefinition, PopupAdditionMode.STACK);
    }

	/// <summary>
	/// An index at or beyond progress is unfilled, so progress 0 leaves every indicator unfilled.
	/// </summary>
	string GetSpriteName(int index, int progress)
	{
		if (index >= progress)
		{
			return GetUnfilledSprite(index);
		}

		return GetFilledSprite(index);
	}

	string GetUnfilledSprite(int index)
	{
		return IsStar(index) ? indicator_star_unfilled_name : indicator_circle_unfilled_name;
	}

	string GetFilledSprite(int index)
	{
		return IsStar(index) ? indicator_star_filled_name : indicator_circle_filled_name;
	}

	bool IsStar(int index)
	{
		// Only the last indicator uses star sprites, and all others use circles.
		return index == progressIndicators.Length - 1;
	}
}
