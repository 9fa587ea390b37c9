/*
 * Runs a modal that confirms a starter pack purchase whose price arrives as a localized string.
 * InitFromDefinition stores the callbacks and the obscure-screen flag, fills the texts and finds
 * the transition, but it does not show the dialog. Start then turns the backdrop on and stretches
 * it, or turns it off. Confirm runs its callback once and hides. Whenever the object is disabled,
 * the close callback runs once and the object destroys itself.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalConfirmStarterPackPurchase : MonoBehaviour, IModalDialog
{
	//initialised in Unity
    public Component_NGUI_UITransition m_uiTransitioner;

    public UILabel m_header;
    public UILabel m_body_tall;
    public UILabel m_body_short;
    public UILabel m_costLabel;

    public UIButton m_confirmButton;
    public UISprite m_screenBackdrop;

    public GameObject m_spinningRays;
    public Component_NGUI_DrawnObjectIcon m_drawnFocalObject;

    //Members
    private System.Action m_purchaseConfirmedCallback;
    private System.Action m_purchaseWindowCloseCallback;
    /// <summary>
    /// This is read in Start, so InitFromDefinition has to run before Start for the backdrop choice
    /// to take effect.
    /// </summary>
    private bool m_obscureScreen;

    public void InitFromDefinition(ModalDialogDefinition def)
    {
        ModalConfirmStarterPackDefinition definition = def as ModalConfirmStarterPackDefinition;
        if (definition == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        m_purchaseConfirmedCallback = definition.ConfirmCallback;
        m_purchaseWindowCloseCallback = definition.CloseCallback;
        m_header.text = definition.HeaderText;
        // The price is shown exactly as given, with no number formatting, unlike the numeric cost
        // in the regular purchase dialog.
        m_costLabel.text = definition.LocalizedCost;
        m_obscureScreen = definition.ObscureScreen;

        // This dialog always uses the short body and keeps the tall one disabled, whether or not
        // there is a focal object.
        m_body_short.text = definition.BodyText;
        m_body_short.enabled = true;
        m_body_tall.enabled = false;

        //If this is set to act like an inventory item box,
        //which happens for beings
        //then disable the script which animates it in place (it checks the box state)
        Component_GameObjBaseAnimTween theBaseAnim = m_drawnFocalObject.GetComponent<Component_GameObjBaseAnimTween>();
        if (theBaseAnim != null && definition.FocalObjectDefinition is BeingDefinition)
        {
            theBaseAnim.enabled = false;
        }

        if (definition.ConfirmCallback == null)
        {
            GuiManager.ErrorMessage("A purchase confirmation callback must be passed in to the Purchase Confirmation Modal dialog. Currently, null is being passed.");
        }

        if (m_uiTransitioner == null)
        {
            m_uiTransitioner = this.GetComponent<Component_NGUI_UITransition>();
        }
    }
	
	void Start () 
    {
        if (m_obscureScreen)
        {
            m_screenBackdrop.gameObject.SetActive(true);
            // Sizes the backdrop to cover the screen, relative to the modal panel's transform.
            GuiManager.StretchBackdropSpriteAcrossScreen(m_screenBackdrop, Singleton<UIPanelManager>.Instance.ModalPanel.transform);
        }
        else
        {
            m_screenBackdrop.gameObject.SetActive(false);
        }
	}

    public void ConfirmButtonPressed()
    {
        m_uiTransitioner.Hide();

        if (m_purchaseConfirmedCallback != null)
        {
            m_purchaseConfirmedCallback();
            m_purchaseConfirmedCallback = null; //clear it out so it won't be called from the call in OnDisable
        }
    }

    public void CloseBoxPressed()
    {
        // The close box only hides. The close callback runs from OnDisable, not from here.
        m_uiTransitioner.Hide();
    }

    /// <summary>
    /// The close callback runs on any disable, including one after a confirmed purchase. It is
    /// cleared so a later disable doesn't run it again.
    /// </summary>
    void OnDisable()
    {
        if (m_purchaseWindowCloseCallback != null)
        {
            m_purchaseWindowCloseCallback();
            m_purchaseWindowCloseCallback = null;
        }

        GameObject.Destroy(this.gameObject);
    }
}
