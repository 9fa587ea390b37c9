using UnityEngine;

/// <summary>
/// A board object's idle animation: its animation target (DrawnObject.LocalPositionAnimTarget) bobs up and down about
/// where it started. With m_pullOverallMovementScaleFactorFromRoot the bob is scaled as the object's root is (for icons).
/// </summary>
public class Component_BaseAnimTween : MonoBehaviour
{
	public float m_bobHeight = 0.05f;
	public float m_bobSeconds = 2f;
	public bool m_pullOverallMovementScaleFactorFromRoot;

	private Transform m_target;
	private Vector3 m_startLocalPosition;
	private float m_time;

	void Start()
	{
		DrawnObject owner = GetComponent<DrawnObject>();
		if (owner != null && owner.LocalPositionAnimTarget != null)
		{
			m_target = owner.LocalPositionAnimTarget.transform;
			m_startLocalPosition = m_target.localPosition;
		}
	}

	void Update()
	{
		if (m_target == null)
			return;
		m_time += Time.deltaTime;
		float height = Mathf.Sin(m_time * 2f * Mathf.PI / m_bobSeconds) * MovementRange;
		m_target.localPosition = m_startLocalPosition + new Vector3(0f, height, 0f);
	}

	// The local area the target may move in (null until the animation has its target).
	public UberBounds GetMovementBounds()
	{
		if (m_target == null)
			return null;
		float range = MovementRange;
		return new UberBounds
		{
			Left = m_startLocalPosition.x - range,
			Right = m_startLocalPosition.x + range,
			Bottom = m_startLocalPosition.y - range,
			Top = m_startLocalPosition.y + range
		};
	}

	private float MovementRange
	{
		get { return m_bobHeight * (m_pullOverallMovementScaleFactorFromRoot ? transform.root.localScale.y : 1f); }
	}
}
