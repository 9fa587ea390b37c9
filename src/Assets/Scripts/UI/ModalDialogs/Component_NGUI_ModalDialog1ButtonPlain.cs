/*
 * Base class for the generic one-button modal. InitFromDefinition copies the header, body, button
 * label and both callbacks. It then either draws a focal object, with optional rays and a prefix
 * on the body, or turns those parts off. The main button runs the confirm callback and then hides;
 * the close box only hides. Whenever the object is disabled, the closed callback runs once and the
 * object destroys itself. Subclasses reuse the protected callbacks and Hide.
 */
using UnityEngine;
using System;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalDialog1ButtonPlain : MonoBehaviour, IModalDialog
{
    //members defined in Unity
    public Component_NGUI_UITransition m_uiTransitioner;
    public UILabel Header;
    public UILabel Body;
    public UILabel Button;
    public UIScrollView ScrollView;
    public GameObject SpinningRays;
    public Component_NGUI_DrawnObjectIcon DrawnFocalObject;
    
    //protected members
    [HideInInspector]
    protected System.Action ModalClosedCallback;
    [HideInInspector]
    protected System.Action ButtonPressed;

    public virtual void InitFromDefinition(ModalDialogDefinition def)
    {
        // The cast result is used without a check, so def must be a ModalGeneric1ButtonDefinition
        // or a subclass of it.
        ModalGeneric1ButtonDefinition definition = def as ModalGeneric1ButtonDefinition;
        Header.text = definition.HeaderText;
        Body.text = definition.BodyText;
        Button.text = definition.ConfirmButtonLabel;
        ModalClosedCallback = definition.CloseCallback;
        ButtonPressed = definition.ConfirmCallback;

        if (definition.FocalObjectDefinition != null)
        {
            DrawnFocalObject.enabled = true;
            DrawnObject.CreateIcon_ForNGUI(definition.FocalObjectDefinition.PrefabName, DrawnFocalObject);
            SpinningRays.SetActive(definition.ShowRaysForFocalObject);
            // In the focal-object layout, the body text is prefixed with
            // Globals.k_defaultDialogTextColorRed.
            Body.text = Globals.k_defaultDialogTextColorRed + Body.text;

            //If this is set to act like an inventory item box,
            //which happens for beings
            //then disable the script which animates it in place (it checks the box state)
            Component_GameObjBaseAnimTween theBaseAnim = DrawnFocalObject.GetComponent<Component_GameObjBaseAnimTween>();
            if (theBaseAnim != null && definition.FocalObjectDefinition is BeingDefinition)
            {
                theBaseAnim.enabled = false;
            }
        }
        else
        {
            // These null checks let prefabs that lack a focal icon or rays use this component.
            if (DrawnFocalObject != null)
            {
                DrawnFocalObject.enabled = false;
            }
            if (SpinningRays != null)
            {
                SpinningRays.SetActive(false);
            }
        }

        if (ScrollView != null)
        {
            // Resets the scroll view to its starting position, so long text starts from the
            // beginning.
            ScrollView.SetDragAmount(0, 0, false);
        }
    }

    void Start()
    {
        Body.ResizeCollider();
    }

    public void MainButtonPressed()
    {
        if (ButtonPressed != null)
        {
            // The confirm callback runs before Hide. The closed callback is separate and runs from
            // OnDisable.
            ButtonPressed();
        }
        Hide();
    }

    public void Event_CloseBoxPressed()
    {
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "113");
        Hide();
    }

    void OnDisable()
    {
        // Cleared after the call so a repeated disable doesn't run it twice. The destroy that
        // follows makes each instance single-use.
        if (ModalClosedCallback != null)
        {
            ModalClosedCallback();
            ModalClosedCallback = null;
        }

        GameObject.Destroy(this.gameObject);
    }

    protected void Hide()
    {
        // Looked up here for prefabs where the inspector field was left empty.
        if (m_uiTransitioner == null)
        {
            m_uiTransitioner = this.GetComponent<Component_NGUI_UITransition>();
        }

        m_uiTransitioner.Hide();
    }
}
