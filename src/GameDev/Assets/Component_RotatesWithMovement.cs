/*
 * Turns a DrawnObject to face left or right by rotating it about Y, once per LateUpdate. The
 * facing is chosen from horizontal movement since the last frame, or from the x offset to
 * FlipTarget when one is set. A change sets a Flipping state, and ContinueFlip then rotates toward
 * 0° (left) or 180° (right) at a fixed rate until it snaps to the end angle. The position is
 * recorded last, so the next frame compares against this one.
 */
using UnityEngine;

public class Component_RotatesWithMovement : MonoBehaviour
{
	/// <summary>
	/// At 900° per second a full 180° flip takes 0.2 seconds; at 60 fps each frame turns 15°.
	/// </summary>
	private const float k_degreesPerSecond = 900.0f;
	
	[HideInInspector]
	public FacingDirectionID m_facing;

	private DrawnObject m_drawnObject;
	private Vector3 m_previousPosition;
	private Quaternion m_unflippedRotation;

	[HideInInspector]
	public DrawnObject FlipTarget = null;
	[HideInInspector]
	public bool Enabled = true;

	private bool InTheMiddleOfAFlip
	{
		get
		{
			return m_facing == FacingDirectionID.FlippingLeft || m_facing == FacingDirectionID.FlippingRight;
		}
	}

	void Start()
	{
		m_drawnObject = GetComponent<DrawnObject>();
		m_previousPosition = m_drawnObject.transform.position;
		// Only the x and z of this rotation are used, to rebuild the rotation when a flip snaps to
		// its end angle.
		m_unflippedRotation = m_drawnObject.transform.localRotation;
	}

	void FlipIfNeeded()
	{
		if(!m_drawnObject.ShouldCheckForSpriteFlip())
		{
			return;
		}

		if(FlipTarget != null)
		{
			FlipIfNeeded_BasedOnTarget();
		}
		else
		{
			FlipIfNeeded_BasedOnMovement();
		}
	}

	void FlipIfNeeded_BasedOnMovement()
	{
		Vector3 directionThisFrame = m_drawnObject.Root.transform.position - m_previousPosition;
		// A zero x change keeps the current facing, so moving only vertically or standing still
		// never starts a flip.
		if(directionThisFrame.x > 0)
		{
			// Only a settled Right facing returns early; a flip already heading left is turned
			// around partway through.
			if(m_facing == FacingDirectionID.Right)
			{
				return;
			}

			m_facing = FacingDirectionID.FlippingRight;
		}
		else if(directionThisFrame.x < 0)
		{
			if(m_facing == FacingDirectionID.Left)
			{
				return;
			}
			
			m_facing = FacingDirectionID.FlippingLeft;
		}
	}

	void FlipIfNeeded_BasedOnTarget()
	{
		Vector2 directionThisFrame = FlipTarget.Position2D - m_drawnObject.Position2D;
		if(directionThisFrame.x > 0)
		{
			if(m_facing == FacingDirectionID.Right)
			{
				return;
			}
			
			m_facing = FacingDirectionID.FlippingRight;
		}
		else if(directionThisFrame.x < 0)
		{
			if(m_facing == FacingDirectionID.Left)
			{
				return;
			}
			
			m_facing = FacingDirectionID.FlippingLeft;
		}
	}

	void ContinueFlip()
	{
		// For example, at y 170 with 15° this frame, 185 ≥ 180, so the object snaps to exactly 180
		// and becomes Right instead of overshooting.
		float eulerYBeforeChange = m_drawnObject.transform.localEulerAngles.y;
		float changeAmount = k_degreesPerSecond * Time.deltaTime;
		bool endTransitionBecauseWeReachedDestination = false;

		if(m_facing == FacingDirectionID.FlippingRight)
		{
			changeAmount = k_degreesPerSecond * Time.deltaTime;
			if(eulerYBeforeChange + changeAmount >= 180f)
			{
				m_drawnObject.transform.eulerAngles = new Vector3(m_unflippedRotation.eulerAngles.x, 180f, m_unflippedRotation.eulerAngles.z);
				m_facing = FacingDirectionID.Right;
				endTransitionBecauseWeReachedDestination = true;
			}
		}
		else if(m_facing == FacingDirectionID.FlippingLeft)
		{
			changeAmount *= -1f;
			if(eulerYBeforeChange + changeAmount <= 0f)
			{
				m_drawnObject.transform.eulerAngles = new Vector3(m_unflippedRotation.eulerAngles.x, 0f, m_unflippedRotation.eulerAngles.z);
				m_facing = FacingDirectionID.Left;
				endTransitionBecauseWeReachedDestination = true;
			}
		}
		else
		{
			GuiManager.ErrorMessage("We are in Component_RotatesWithMovement::ContinueFlip() and the current flipping direction isn't Right or Left!. One of those is expected.");
			return;
		}

		if(!endTransitionBecauseWeReachedDestination)
		{
			SetYRotation(changeAmount);
		}
	}

	private void SetYRotation(float newDegrees)
	{
		m_drawnObject.transform.Rotate(0f, newDegrees, 0f);
	}

	void LateUpdate()
	{
		// clean up the FlipTarget if it doesn't have a game object
		VerifyFlipTarget();

		if(Enabled)
		{
			FlipIfNeeded();
		}

		// do a flip if one is in progress
		if(InTheMiddleOfAFlip)
		{
			ContinueFlip();
		}

		// record off the position
		m_previousPosition = m_drawnObject.Root.transform.position;
	}

	private void VerifyFlipTarget()
	{
        // Clears a target whose GameObject is gone, so flipping falls back to following movement.
        if (FlipTarget != null && FlipTarget.gameObject == null)
        {
            FlipTarget = null;
        }
	}
}
