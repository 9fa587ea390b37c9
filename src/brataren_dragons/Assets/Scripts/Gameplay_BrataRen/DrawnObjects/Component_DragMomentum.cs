using UnityEngine;

// Keeps a dragged object gliding a little after the finger lets go, slowing to a stop.
public class Component_DragMomentum : MonoBehaviour
{
	const float k_friction = 6f;
	const float k_minSpeed = 0.05f;

	Vector2 m_lastDragVelocity;
	Vector2 m_velocity;
	DrawnObject m_drawnObject;

	void Awake()
	{
		m_drawnObject = GetComponent<DrawnObject>();
	}

	public void OnDrag(Vector2 dragDelta)
	{
		m_velocity = Vector2.zero;
		if (Time.deltaTime > 0f)
			m_lastDragVelocity = dragDelta / Time.deltaTime;
	}

	public void DragReleased()
	{
		m_velocity = m_lastDragVelocity;
		m_lastDragVelocity = Vector2.zero;
	}

	void Update()
	{
		if (m_velocity.magnitude < k_minSpeed || m_drawnObject == null)
			return;
		Vector2 pos = m_drawnObject.Position2D + m_velocity * Time.deltaTime;
		m_drawnObject.SetRootPosition(pos.x, pos.y);
		m_velocity = m_velocity * (1f - Mathf.Clamp01(k_friction * Time.deltaTime));
	}
}
