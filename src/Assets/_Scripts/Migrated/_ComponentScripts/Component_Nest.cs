/*
 * Shows as many egg models in the nest as eggs remain, both at start and after each tap.
 */
using UnityEngine;

public class Component_Nest : MonoBehaviour
{
	public GameObject[] m_eggGameObjectRenderers;

	void Start()
	{
		DrawnObject drawnObject = GetComponent<DrawnObject>();
		if ( drawnObject != null && drawnObject.HasTapsAvailable )
		    UpdateEggVisibility(drawnObject.m_tapsLeft);
	}

	public void Tapped( int eggsLeftInNest )
	{
		UpdateEggVisibility(eggsLeftInNest);
	}

	/// <summary>
	/// Activates the first N renderers and hides the rest; for example, with 3 renderers and 2 eggs
	/// left, the first two are shown. With more eggs than renderers, all renderers are shown.
	/// </summary>
	private void UpdateEggVisibility( int eggsLeftInNest )
	{
		int visibleEggCount = 0;

        foreach ( GameObject egg in m_eggGameObjectRenderers )
		{
			if ( eggsLeftInNest > visibleEggCount )
			{
				egg.SetActive(true);
				visibleEggCount++;
			}
			else
			{
				egg.SetActive(false);
			}
		}
	}
}
