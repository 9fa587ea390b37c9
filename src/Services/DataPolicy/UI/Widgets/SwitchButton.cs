/*
 * Toggle widget: clicks on its Button flip IsChecked, and each real change moves the handle, swaps
 * the on and off backgrounds and raises onToggle with the new value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwitchButton: MonoBehaviour
{
	[SerializeField]
	private GameObject backgroundOff;
	[SerializeField]
	private GameObject backgroundOn;
	[SerializeField]
	private GameObject handle;
	[SerializeField]
	private bool InitiallyChecked;

	public event Action<bool> onToggle;

	private bool checkedStatus = false;

	public bool IsChecked {
		get { return checkedStatus; }
		set {
			// Setting the current value again does nothing, so onToggle fires only on real
			// changes.
			if (value != checkedStatus) {
				checkedStatus = value;
				ChangedCheckedStatus();
			}
		}
	}

	void Awake()
	{
		// When not initially checked nothing runs, so the visuals stay as authored in the scene.
		if (InitiallyChecked) {
			IsChecked = true;
		}

		gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
	}

	private void ChangedCheckedStatus() {
		RectTransform rectTransform = handle.GetComponent<RectTransform>();
		Vector2 position = rectTransform.anchoredPosition;
		// Handle x is 46 when on and -2 when off; y is kept.
		rectTransform.anchoredPosition = new Vector2(checkedStatus ? 46 : -2, position.y);
		backgroundOff.SetActive(!checkedStatus);
		backgroundOn.SetActive(checkedStatus);

		if (onToggle != null) {
			onToggle(checkedStatus);
		}
	}

	private void OnClick()
	{
		IsChecked = !IsChecked;
	}
}
