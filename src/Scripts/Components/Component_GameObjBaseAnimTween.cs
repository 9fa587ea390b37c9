using UnityEngine;

/// <summary>
/// The idle animation of a UI object (an icon, a bauble): it pulses its scale gently about its own.
/// </summary>
public class Component_GameObjBaseAnimTween : MonoBehaviour
{
	public float m_pulseAmount = 0.05f;
	public float m_pulseSeconds = 1.5f;

	private Vector3 m_baseScale;
	private float m_time;

	void OnEnable()
	{
		m_baseScale = transform.localScale;
		m_time = 0f;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		transform.localScale = m_baseScale * (1f + m_pulseAmount * Mathf.Sin(m_time * 2f * Mathf.PI / m_pulseSeconds));
	}

	void OnDisable()
	{
		transform.localScale = m_baseScale;
	}
}
