using UnityEngine;

// Sits on a progress bar prefab and names the labels that ride with it (a header and a time).
public class Component_ProgressMeterRider : MonoBehaviour
{
	public UILabel OptionalLabel_1;
	public UILabel OptionalLabel_2;
}
