/*
 * Draws the in-level countdown. Each call to SetTimerValue turns remaining over total seconds into
 * a clamped fraction that drives the slider, its colour band, the plus button and a clock shake,
 * and it arms OnTimerClicked to open the buy-time popup only while the fraction is below 0.25. For
 * example, 20 of 100 seconds is red, 40 is yellow and 60 is green.
 */
using UnityEngine;
using System;

public class Component_NGUI_LevelTimer : MonoBehaviour
{
	#region Fields (Transform, UIComponents, etc)
	public Transform PlusButtonTransform;

	public Transform ClockTransform;

	public UILabel TimerLabel;

	public UISlider Slider;

	public UISprite sliderFill;
	#endregion

	#region Stored Data
	private Vector3 initialClockPosition;
	private bool isBuyTimeActive;
	private float shakeAmplitude = 15;
	private float shakeFrequency = 60;
	#endregion


	void Start()
	{
		initialClockPosition = ClockTransform.localPosition;
	}

	public void SetTimerValue(float currentTimeInSeconds, float totalTimeInseconds, bool isPaused)
	{
		float currentTimePercentage = currentTimeInSeconds/totalTimeInseconds;
		currentTimePercentage = Mathf.Clamp01(currentTimePercentage);
		Slider.value = currentTimePercentage;
		isBuyTimeActive = false;
		if (currentTimePercentage < 0.25f)
		{
			sliderFill.color = Color.red;
			PlusButtonTransform.gameObject.SetActive(true);
			// The clock sways along x by the sine of shakeFrequency times Time.time, around the
			// position recorded in Start.
			ClockTransform.localPosition = (initialClockPosition + (Mathf.Sin(shakeFrequency * Time.time) * Vector3.right));
			isBuyTimeActive = true;
		}
		else if (currentTimePercentage < 0.5f)
		{
			sliderFill.color = Color.yellow;
			PlusButtonTransform.gameObject.SetActive(false);
		}
		else
		{
			sliderFill.color = Color.green;
			PlusButtonTransform.gameObject.SetActive(false);
		}

		if (isPaused)
		{
			TimerLabel.text = I2.Loc.ScriptLocalization.Script.Paused;
		}
		else
		{
			TimerLabel.text = FormatTimeSpan(System.TimeSpan.FromSeconds(Mathf.Max(currentTimeInSeconds, 0)));
		}
	}

	public void OnTimerClicked()
	{
		if (isBuyTimeActive)
		{
			Singleton<InLevel_UIEventHandler>.Instance.ShowBuyTimePopup();
		}
	}

	// static helper function
	static public string FormatTimeSpan(float timeInSeconds)
	{
		return FormatTimeSpan(System.TimeSpan.FromSeconds(timeInSeconds));
	}

	/// <summary>
	/// Only the minutes and seconds components of the span are used. For example, 75 seconds gives
	/// "1m 15s" and 42 seconds gives "42s".
	/// </summary>
	static public string FormatTimeSpan(System.TimeSpan timeSpan)
	{
		if (timeSpan.Minutes > 0)
		{
			return string.Format("{0}m {1}s", timeSpan.Minutes, timeSpan.Seconds);
		}
		else
		{
			return string.Format("{0}s", timeSpan.Seconds);
		}

	}
}
