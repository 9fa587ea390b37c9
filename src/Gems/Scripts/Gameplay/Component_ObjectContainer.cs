using UnityEngine;

// The holder drawn around an object (the tome tip's bubble): shown or hidden as a whole.
public class Component_ObjectContainer : MonoBehaviour
{
	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
}
