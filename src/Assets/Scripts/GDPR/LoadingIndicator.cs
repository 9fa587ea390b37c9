using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spins its object about Z at 200 degrees per second, independent of frame rate; one full turn
/// takes 1.8 s.
/// </summary>
public class LoadingIndicator : MonoBehaviour
{
	private float speed = 200f;

	// Update is called once per frame
	void Update () {

		transform.Rotate(0, 0, speed * Time.deltaTime);
	}
}
