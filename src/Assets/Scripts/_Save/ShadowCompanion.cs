/*
 * Hides or shows its own GameObject on request; Start is empty.
 */
using UnityEngine;

public class ShadowCompanion : MonoBehaviour 
{
	void Start ()
	{
	
	}
	
	public void TurnOffShadow()
	{
		gameObject.SetActive(false);
	}

	public void TurnOnShadow()
	{
		gameObject.SetActive(true);
	}
}
