/*
 * Keeps this GameObject alive across scene loads, starting from Start.
 */
using UnityEngine;

public class Component_SurvivesBetweenScenes : MonoBehaviour
{
	void Start ()
	{
		GameObject.DontDestroyOnLoad(this.gameObject);
	}
}
