/*
 * Lets the player choose between high performance and battery saving, stored in the static
 * IsHighPerformance. The toggle only previews the choice on two bar labels. Okay commits it and
 * applies the frame rate, while X resets the toggle to the stored value. The static float helpers
 * let the flag be saved and restored as a number.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;

public class Modal_Battery : MonoBehaviour
{
	public UILabel Battery_Label;

	public UILabel FPS_Label;

	public static bool IsHighPerformance = true;

	public static string FillHigh = "||||||||||||";

	public static string FillLow = "||||||";

	public Component_NGUI_UITransition m_transitioner;

	public ToggleButton m_performanceToggle;

	private void Start()
	{
		m_performanceToggle.Turn(IsHighPerformance);
		SetLabelFills();
	}

	public void Event_PerformanceToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalBattery", "Performance");
		SetLabelFills();
		if (m_performanceToggle.isOn)
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn);
		}
		else
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff);
		}
	}

	public void Event_OkayPressed()
	{
		GGAnalyticsHelper.SendUIEvent("ModalBattery", "Okay");
		IsHighPerformance = m_performanceToggle.isOn;
		SetApplicationFrameRate();
		m_transitioner.Hide();
	}

	public void Event_XPressed()
	{
		GGAnalyticsHelper.SendUIEvent("ModalBattery", "X");
		m_performanceToggle.Turn(IsHighPerformance);
		m_transitioner.Hide();
	}

	public static void SetApplicationFrameRate()
	{
		// High performance targets 60 frames per second, otherwise 30.
		int targetFrameRate = ((!IsHighPerformance) ? 30 : 60);
		Debug.Log("Setting Target FPS to: " + targetFrameRate);
		Application.targetFrameRate = targetFrameRate;
	}

	private void SetLabelFills()
	{
		// With the toggle on, the battery bar shows the short fill and FPS the long one; off
		// reverses them.
		Battery_Label.text = (m_performanceToggle.isOn ? FillLow : FillHigh);
		FPS_Label.text = (m_performanceToggle.isOn ? FillHigh : FillLow);
	}

	public static float GetPerformanceAsFloat()
	{
		if (IsHighPerformance)
		{
			return 1f;
		}
		return 0f;
	}

	public static void InitPerformanceWithFloat(float performance)
	{
		// Any value of 0.5 or more restores high performance, so 1 from GetPerformanceAsFloat maps
		// back to true and 0 to false.
		if (performance >= 0.5f)
		{
			IsHighPerformance = true;
		}
		else
		{
			IsHighPerformance = false;
		}
	}
}
