/*
 * Keeps the confirm and cancel callbacks passed to Init and runs the matching one when a button
 * handler is called. A handler whose callback is null does nothing.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;

public class Component_NGUI_GenericPopup : MonoBehaviour
{
    System.Action onConfirm;
    System.Action onCancel;

    public void Init(System.Action onConfirm, System.Action onCancel)
    {
        this.onConfirm = onConfirm;
        this.onCancel = onCancel;
    }

    public void OnConfirmClicked()
    {
        if (onConfirm != null)
        {
            onConfirm();
        }
    }

    public void OnCancelClicked()
    {
        if (onCancel != null)
        {
            onCancel();
        }
    }
}
