/*
 * Links a level's tome tip to an in-world DrawnObject that the player taps to read it. Awake looks
 * up the tip and sets the bouncing arrow, and Start decides whether the object's container shows.
 * Tapping shows the tip. When the tip is completed, the object is deselected and, if the tip asks
 * for it, destroyed.
 */
using UnityEngine;

public class Component_TomeTipObj : MonoBehaviour
{
	public GameObject m_bouncingArrow = null;
	public DrawnObject m_drawnObject = null;
	public GameObject m_blockAllInputObject = null;

	public TomeTip m_tomeTip = null;

	void Awake()
	{
		if(Game.Instance.CurrentLevel.Data.HasTomeTip)
		{
			m_tomeTip = TomeTip.Tips[Game.Instance.CurrentLevel.Data.TomeTipID];
		}
		else
		{
			GuiManager.ErrorMessage("TomeTipObj is reporting that there is no TomeTip set for this level in Level Data!");
			enabled = false;
			return;
		}

		if(m_tomeTip.EverViewed)
		{
			m_bouncingArrow.SetActive(false);
		}

		// This branch always sets the arrow again, overriding the EverViewed check above. A viewed
		// tip still shows the arrow when the tutorial is on and the level requests it.
		if(!Game.TutorialOn && !m_tomeTip.ForceEvenIfTutorialIsOff)
		{
			m_bouncingArrow.SetActive(false);
		}
		else
		{
			m_bouncingArrow.SetActive(Game.Instance.CurrentLevel.Data.ShowArrowOnTomeTip);
		}
	}

	// Use this for initialization
	void Start () 
	{
		if(m_tomeTip == null)
		{
			return;
		}

		UpdateQuestionMarkAndEffectsState();
	}

	public void UpdateQuestionMarkAndEffectsState()
	{
		bool shouldShowContainer = false;

		if(m_tomeTip.EverViewed == false)
		{
			if(Game.TutorialOn || m_tomeTip.ForceEvenIfTutorialIsOff)
			{
				shouldShowContainer = true;
				if(m_tomeTip.LockInput)
				{
					m_blockAllInputObject.SetActive(true);
				}
			}
		}

		m_drawnObject.ObjContainer.SetActive(shouldShowContainer);
	}

	public void DrawnObjectTapped()
	{
		if(m_tomeTip == null)
		{
			return;
		}

		m_tomeTip.Show(this, true, true);

        BouncingArrow.Disable(HelpArrowTypeID.TomeTipPointer);
	}

	public void CompletedTheTip()
	{
		m_drawnObject.Deselect();

		if(m_tomeTip.DeleteOnDone)
		{
			m_drawnObject.DestroyDrawnObject(DeathReasonID.PurposeFulfilled);
		}
	}
}
