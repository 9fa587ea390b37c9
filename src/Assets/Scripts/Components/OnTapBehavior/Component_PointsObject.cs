using UnityEngine;

// An object worth points: tapping it sends its points to the level's score.
public class Component_PointsObject : MonoBehaviour
{
	private bool m_pointsGiven;

	public void Event_PointsHitUI()
	{
		if (m_pointsGiven || Game.Instance.CurrentLevel == null)
			return;
		m_pointsGiven = true;
		Game.Instance.CurrentLevel.UpdatePointsCount((int)GetComponent<DrawnObject>().Strength, true);
	}
}
