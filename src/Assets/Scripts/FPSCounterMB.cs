/*
 * Measures frame rate: Update adds timeScale divided by deltaTime to a running sum each frame, and
 * the coroutine started in Start averages that sum every frequency seconds into a formatted
 * string, then resets it.
 */
using System.Collections;
using UnityEngine;


namespace BrataRen.MergeDragons
{
	public class FPSCounterMB : MonoBehaviour
	{ 
		
		private float accum = 0;
		private int frames = 0;
		private string sFPS = string.Empty;

		public int nbDecimal = 1;
		public float frequency = 0.5F;
	
		public string FramePerSecond { get { return sFPS; } }

			
		#region MonoBehaviour component
		public void Awake()
		{
			DontDestroyOnLoad (transform.gameObject);
		}
		
		public void Start()
		{
			StartCoroutine( FPS());
		}
		
		public void Update()
		{
			accum += Time.timeScale/ Time.deltaTime;
			++frames;
		}
		#endregion


		#region IEnumerator	
		public IEnumerator FPS ()
		{
			while( true)
			{
				float fps = accum/frames;
				// Decimals are clamped to 0..10, so nbDecimal 1 formats an average like 59.83 as
				// "59.8".
				sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));			 
				
				accum = 0F;
				frames = 0;			
				
				yield return new WaitForSeconds(frequency);
			}
		}
		#endregion
		
			
	}
}
