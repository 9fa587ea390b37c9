/*
 * Closes its window on an Android back or Escape press. It hides through
 * Component_NGUI_UITransition if present, otherwise deactivates the object.
 */
using UnityEngine;
using System;

public class Component_NGUI_CloseWithBackButton : MonoBehaviour 
{
    Component_NGUI_UITransition _transition;

    public Action HideCallback;

    void OnEnable()
    {
        _transition = GetComponent<Component_NGUI_UITransition>();
    }

    // Update is called once per frame.
    void LateUpdate() 
	{
		if (Game.AndroidBackButtonOrESCPressed())
        {
            ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false;

            // HideCallback runs before the hide starts.
            if (HideCallback != null) HideCallback();

			if(_transition != null)
				_transition.Hide();
			else
				gameObject.SetActive(false);
		}
	}
}
