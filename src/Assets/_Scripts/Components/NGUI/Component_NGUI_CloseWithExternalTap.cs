using UnityEngine;
using System;

public class Component_NGUI_CloseWithExternalTap : MonoBehaviour
{
    /// <summary>
    /// Skips the first Update after each enable, so the tap that opened the window can't also close
    /// it.
    /// </summary>
    bool _justCreated = true;

    Component_NGUI_UITransition m_uiTransition;

    public System.Action Event_ToCallWhenHideIsActivated;

    void OnEnable()
    {
        _justCreated = true;
        m_uiTransition = GetComponent<Component_NGUI_UITransition>();
    }

    void Update()
    {
        if (_justCreated)
        {
            _justCreated = false;
            return;
        }

        if (!InputManager.InputJustPressed(KeyInputID.MainAction)) return;

        // I can't figure out how to have this automatically transfer into a specific Ignore Raycast bottom-layer shim, so we have to
        // handle this specific thing here.
        if (InputManager.NGUI_TouchedObject == null)
        {
            Hide();
            return;
        }

        GameObject touchedObj = InputManager.NGUI_TouchedObject;

        // All other raycast-layer objects that have a collider will hide the window if not the object itself.
        if (!touchedObj.transform.IsChildOf(transform))
        {
            // A tap on a counter or its direct child keeps the modal open; deeper descendants of a
            // counter close it.
            if (touchedObj.GetComponent<BrataRen.MergeDragons.Components.ModalDialogCounter>() != null ||
                (touchedObj.transform.parent != null && touchedObj.transform.parent.gameObject.GetComponent<BrataRen.MergeDragons.Components.ModalDialogCounter>() != null))
            {
                // This tap was on a currency counter. Don't hide the modal, and let the tap pass through to the counter.
                return;
            }
            
            Hide();
            return;
        }                

        // User must have tapped the content area. Don't close at all.
    }

    /// <summary>
    /// The callback runs before the transition or deactivation.
    /// </summary>
    private void Hide()
    {
        if (Event_ToCallWhenHideIsActivated != null)
        {
            Event_ToCallWhenHideIsActivated();
        }

        if (m_uiTransition != null)
        {
            m_uiTransition.Hide();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
