using UnityEngine;

/// <summary>
/// Shown only when manual waking of sleeping monsters is turned off; Start hides it otherwise.
/// </summary>
public class Component_SpeedUpButton : MonoBehaviour
{
	private Component_ProgressMeter m_progressMeter;

	// Use this for initialization
	void Start () 
	{
		// hide the button if the player is allowed to manually wake monsters
		gameObject.SetActive(!BrataRen.MergeDragons.MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED);
	}

	public void Init(Component_ProgressMeter progressMeter)
	{
		m_progressMeter = progressMeter;
	}
	
	/// <summary>
	/// Init must run before any click, or the click only reports an error and does nothing.
	/// </summary>
	public void Clicked()
	{
		if(m_progressMeter == null)
		{
			GuiManager.ErrorMessage("Component_SpeedUpButton didn't have m_progressMeter set.");
			return;
		}
		
		m_progressMeter.SpeedUpButtonClicked();
	}
}
