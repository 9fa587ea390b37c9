/*
 * Keeps the x and y local position of the owner's local-position animation target inside the
 * movement bounds supplied by the tween component. Start caches the owner and the tween, and
 * removes this component if either is missing. Update removes this component once a needed
 * reference is gone, waits some frames before it reads the bounds, and then clamps the target's
 * position each frame.
 */
using UnityEngine;

//Simply looks for the object to leave zones an adjusts
public class Component_LocalPositionFixer : MonoBehaviour
{
	private GameObject m_localPositionAnimTarget;
	private Component_BaseAnimTween m_baseTween;
	private DrawnObject m_owner;
	private UberBounds m_allowedTweenMovementBounds;
    private int m_frameDelay = 5;

	void Start()
	{
		m_owner = GetComponent<DrawnObject>();
		m_baseTween = GetComponent<Component_BaseAnimTween>();

		if (m_owner == null || m_baseTween == null)
		{
			Destroy(this);
			return;
		}

		m_localPositionAnimTarget = m_owner.LocalPositionAnimTarget;
	}

	void Update()
	{
		if (m_owner == null || gameObject == null || m_localPositionAnimTarget == null || m_baseTween == null || m_localPositionAnimTarget == null)
		{
			Destroy(this);
			return; 
		}
            

        // Counts down five frames before it reads the bounds. If the tween returns null bounds,
        // the countdown restarts at five, so no clamping happens until the bounds are valid.
        if (m_frameDelay > 0)
        {
            m_frameDelay--;
            if (m_frameDelay == 0)
            {
                m_allowedTweenMovementBounds = m_baseTween.GetMovementBounds();
                if (m_allowedTweenMovementBounds == null)
                    m_frameDelay = 5;
            }
            return;
        }

		//Verify the position
		bool adjust = false;
		float newPosX = m_localPositionAnimTarget.transform.localPosition.x;
		float newPosY = m_localPositionAnimTarget.transform.localPosition.y;

		if (m_localPositionAnimTarget.transform.localPosition.x < m_allowedTweenMovementBounds.Left)       //Left
		{
			newPosX = m_allowedTweenMovementBounds.Left;
			adjust = true;
		}
		else if (m_localPositionAnimTarget.transform.localPosition.x > m_allowedTweenMovementBounds.Right) //Right
		{
			newPosX = m_allowedTweenMovementBounds.Right;
			adjust = true;
		}

		if (m_localPositionAnimTarget.transform.localPosition.y < m_allowedTweenMovementBounds.Bottom)      //Bottom
		{
			newPosY = m_allowedTweenMovementBounds.Bottom;
			adjust = true;
		}
		else if (m_localPositionAnimTarget.transform.localPosition.y > m_allowedTweenMovementBounds.Top)    //Top
		{
			newPosY = m_allowedTweenMovementBounds.Top;
			adjust = true;
		}
        
		// Writes the position only when an axis was out of range, and keeps z unchanged. For
		// example, an x of 12 with Right at 10 becomes 10.
		if (adjust)
			m_localPositionAnimTarget.transform.localPosition = new Vector3(newPosX, newPosY, m_localPositionAnimTarget.transform.localPosition.z);
	}
}
