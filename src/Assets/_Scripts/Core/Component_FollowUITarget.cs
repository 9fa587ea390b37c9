using UnityEngine;

/// <summary>
/// Keeps an object (UI particles) at the world place of a piece of UI as the UI moves; goes away with its target.
/// </summary>
public class Component_FollowUITarget : MonoBehaviour
{
	private GameObject m_follower;
	private GameObject m_uiTarget;

	public void Init(GameObject follower, GameObject uiTarget)
	{
		m_follower = follower;
		m_uiTarget = uiTarget;
	}

	void LateUpdate()
	{
		if (m_follower == null)
			return;
		if (m_uiTarget == null)
		{
			Destroy(m_follower);
			return;
		}
		m_follower.transform.position = GuiManager.GetUIParticleWorldSpacePositionOfGUI(m_uiTarget);
	}
}
