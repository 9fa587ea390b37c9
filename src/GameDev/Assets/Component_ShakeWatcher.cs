/*
 * Reports in ShakeAmountThisFrame how far the object's local x and y moved since the previous
 * Update. Start records the starting position, so the first reading is a real difference.
 */
using UnityEngine;

public class Component_ShakeWatcher : MonoBehaviour
{
	public Vector2 ShakeAmountThisFrame = Vector2.zero;
	private Vector2 m_lastFramePosition;

	void Start()
	{
		RecordPosition();
	}

	void Update()
	{
		ShakeAmountThisFrame =
			new Vector2(
				base.gameObject.transform.localPosition.x - m_lastFramePosition.x,
				base.gameObject.transform.localPosition.y - m_lastFramePosition.y);
		
		RecordPosition();
	}

	void RecordPosition()
	{
		m_lastFramePosition = new Vector2(
			base.gameObject.transform.localPosition.x,
			base.gameObject.transform.localPosition.y);
	}
}
