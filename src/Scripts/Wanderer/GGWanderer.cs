/*
 * Moves a GameObject in straight lines toward destinations from a supplied callback, pausing a
 * random idle time between legs. Init must be called with the callback before StartWandering. Loop
 * alternates WanderLoop and IdleLoop while the component is enabled. StopWandering clears enabled
 * and stops the coroutines.
 */
using System.Collections;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class GGWanderer : MonoBehaviour
	{
		public float speed;
		public float speedFactor;
		public RangeF idleTimeRange;
		public System.Func<GGDestination> getDestination;
		
		void Awake( )
		{
			// Starts idle; nothing moves until StartWandering is called.
			StopWandering();
		}

		public void Init( float speed, float speedFactor, RangeF idleTimeRange, System.Func<GGDestination> getDestination )
		{
			this.speed = speed;
			this.speedFactor = speedFactor;
			this.idleTimeRange = idleTimeRange;
			this.getDestination = getDestination;
		}

		public void StartWandering( )
		{
			enabled = true;
			StartCoroutine( "Loop" );
		}
		
		public void StopWandering( )
		{
			enabled = false;
			StopAllCoroutines( );
		}
		
		IEnumerator Loop( )
		{
			while ( enabled )
			{
				yield return StartCoroutine( WanderLoop( ) );
				yield return StartCoroutine( IdleLoop( ) );
			}
		}
		
		IEnumerator WanderLoop( )
		{
            var destination = getDestination();
			// Direction is fixed at the start of the leg, so a destination that moves afterward is
			// not followed until the final snap.
			var direction = ( destination.position - transform.position ).normalized;

			var travelledDistance = float.MaxValue;
			var distanceToTravel = 0.0f;

			// Stops once one frame's step reaches the remaining distance, then snaps to the
			// destination. With speed 2, factor 1.5 and a frame time of 0.02 the step is 0.06, so
			// the leg ends when 0.06 or less remains.
			while ( distanceToTravel < travelledDistance )
			{
				distanceToTravel = speed * speedFactor * Time.deltaTime;
				travelledDistance = ( destination.position - transform.position ).magnitude;
				transform.position += ( direction * distanceToTravel );
				yield return null;
			}
			transform.position = destination.position;
		}
		
		IEnumerator IdleLoop( )
		{
			yield return new WaitForSeconds( idleTimeRange.Random( ) );
		}
	}
}
