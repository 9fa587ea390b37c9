/*
 * Turns an object to face its horizontal direction of travel by spinning its local Y rotation
 * between 0 (Left) and 180 (Right). LateUpdate compares the position with last frame's, and a
 * change in the sign of x starts a flip. The flip advances at 900 degrees per second until it
 * snaps to the target angle, keeping the starting rotation's x and z.
 */
using UnityEngine;

public class GGRotator : MonoBehaviour
{
	/// <summary>
	/// At 60 frames per second this is 15 degrees a frame, so a half turn takes 12 frames, or 0.2
	/// seconds.
	/// </summary>
	const float k_degreesPerSecond = 900.0f;

    Vector3				m_previousPosition;
	Quaternion			m_unflippedRotation;

	[HideInInspector]
	public FacingDirectionID m_facing;

	[HideInInspector]
	public bool Enabled = true;

	bool InTheMiddleOfAFlip
	{
		get
		{
			return m_facing == FacingDirectionID.FlippingLeft || m_facing == FacingDirectionID.FlippingRight;
		}
	}

	void Start ()
	{
		m_previousPosition = transform.position;
		m_unflippedRotation = transform.localRotation;
    }
	
	void FlipIfNeeded()
	{
		FlipIfNeeded_BasedOnMovement();
	}

	void FlipIfNeeded_BasedOnMovement()
	{
		var deltaMove = transform.position - m_previousPosition;
		// Zero horizontal motion keeps the current facing. Reversing mid-flip switches the flip
		// direction, and it continues from the current angle.
		if( deltaMove.x > 0 )	//if moving to the right
		{
			if( m_facing == FacingDirectionID.Right ) return;
			m_facing = FacingDirectionID.FlippingRight;
		}
		else if( deltaMove.x < 0 )	//if moving to the left
		{
			if( m_facing == FacingDirectionID.Left ) return;
			m_facing = FacingDirectionID.FlippingLeft;
		}
	}

	void ContinueFlip()
	{
		var currentDegrees = transform.localEulerAngles.y;
		float newDegrees = k_degreesPerSecond * Time.deltaTime;

		bool flipDone = false;
		if( m_facing == FacingDirectionID.FlippingRight )
		{
			newDegrees = k_degreesPerSecond * Time.deltaTime;
			// Snaps to exactly 180 rather than overshooting on a large frame step.
			if( currentDegrees + newDegrees >= 180.0f )
			{
				transform.eulerAngles = new Vector3( m_unflippedRotation.eulerAngles.x, 180.0f, m_unflippedRotation.eulerAngles.z );
				m_facing = FacingDirectionID.Right;
				flipDone = true;
			}
		}
		else if( m_facing == FacingDirectionID.FlippingLeft )
		{
			newDegrees *= -1f;
			if( currentDegrees + newDegrees <= 0.0f )
			{
				transform.eulerAngles = new Vector3( m_unflippedRotation.eulerAngles.x, 0, m_unflippedRotation.eulerAngles.z );
				m_facing = FacingDirectionID.Left;
				flipDone = true;
			}
		}
		else
		{
			GuiManager.ErrorMessage("We are in Component_RotatesWithMovement::ContinueFlip() and the current flipping direction isn't Right or Left!. One of those is expected.");
			return;
		}
				
		if( !flipDone )
		{
			SetYRotation( newDegrees );
		}
	}

	void SetYRotation( float newDegrees )
	{
		transform.Rotate( 0.0f, newDegrees, 0.0f );
	}

	void LateUpdate ()
	{
		// With Enabled off no new flip starts, but a flip already in progress still finishes.
		if( Enabled ) FlipIfNeeded();

		if( InTheMiddleOfAFlip )
		{
			ContinueFlip();
		}

		// Updated every frame even when disabled, so re-enabling does not react to movement made
		// while disabled.
		m_previousPosition = transform.position;
	}
}
