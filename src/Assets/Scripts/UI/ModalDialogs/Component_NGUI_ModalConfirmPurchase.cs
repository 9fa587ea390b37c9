/*
 * Sets up and runs a modal that asks the player to confirm spending an amount of a currency.
 * InitFromDefinition casts the definition and fills the header, cost and body. It optionally draws
 * a focal object with rays and a loot info button, draws the currency icon and shows the
 * transition. Confirm checks affordability again before it runs the confirm callback. The close
 * box, an external tap and the back button all lead to the cancel callback. The object destroys
 * itself when it is disabled, so each instance serves one dialog.
 */
using UnityEngine;
using System;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalConfirmPurchase : MonoBehaviour,IModalDialog
{
    public Component_NGUI_UITransition m_uiTransitioner;

    public UILabel m_header;
    public UILabel m_body_tall;
    public UILabel m_body_short;
    public UILabel m_costLabel;
    public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;

    public UIButton m_confirmButton;

    public GameObject m_spinningRays;
    public Component_NGUI_DrawnObjectIcon m_drawnFocalObject;
    public Component_NGUI_LootInfoButton m_lootInfoButton;

    /// <summary>
    /// Both come from the definition. The cancel one is the definition's CloseCallback and is
    /// reached only through Cancelled.
    /// </summary>
    private System.Action m_purchaseConfirmedCallback;
    private System.Action m_purchaseCancelledCallback;
    /// <summary>
    /// Type and amount are kept so the confirm press can check affordability at press time, not
    /// only at setup.
    /// </summary>
    private CurrencyID m_currencyType;
    private int m_currencyAmount;

    public void InitFromDefinition(ModalDialogDefinition def)
    {
        ModalConfirmPurchaseDefinition definition = def as ModalConfirmPurchaseDefinition;
        {
            // A definition of another type deactivates the object. If it was active, OnDisable
            // then destroys it, so nothing is shown.
            if (definition == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            m_header.text = definition.HeaderText;

            m_currencyType = definition.CurrencyType;
            m_currencyAmount = definition.Cost;
            // The "n0" format adds group separators and drops decimals. For example, 12500 shows
            // as "12,500" under an English culture.
            m_costLabel.text = string.Format("{0:n0}", definition.Cost);

            m_purchaseConfirmedCallback = definition.ConfirmCallback;
            m_purchaseCancelledCallback = definition.CloseCallback;

            // With no focal object the tall body label is used. With one, the short label leaves
            // room for the drawn object.
            if (definition.FocalObjectDefinition == null)
            {
                //Default case - no focal object
                m_body_tall.text = definition.BodyText;
                m_body_short.enabled = false;
                m_body_tall.enabled = true;
                m_lootInfoButton.gameObject.SetActive(false);
            }
            else
            {
                m_body_short.text = definition.BodyText;
                m_body_short.enabled = true;
                m_body_tall.enabled = false;

                // The loot info button appears only when all three hold: the focal object lacks
                // the HideLootInfoButtonInBuyConf category, it has a TapBehavior, and the app
                // config enables loot box info.
                if (!definition.FocalObjectDefinition.HasCategory(CategoryID.HideLootInfoButtonInBuyConf) && definition.FocalObjectDefinition.TapBehavior != null && MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED)
                {
                    m_lootInfoButton.gameObject.SetActive(true);
                    m_lootInfoButton.SetObject(definition.FocalObjectDefinition);
                }
                else
                {
                    m_lootInfoButton.gameObject.SetActive(false);
                }

                DrawnObject.CreateIcon_ForNGUI(definition.FocalObjectDefinition.PrefabName, m_drawnFocalObject);
                m_spinningRays.SetActive(definition.ShowRaysForFocalObject);

                //If this is set to act like an inventory item box,
                //which happens for beings
                //then disable the script which animates it in place (it checks the box state)
                Component_GameObjBaseAnimTween theBaseAnim = m_drawnFocalObject.GetComponent<Component_GameObjBaseAnimTween>();
                if (theBaseAnim != null && definition.FocalObjectDefinition is BeingDefinition)
                {
                    theBaseAnim.enabled = false;
                }
            }

            // When the player can't afford the cost, the confirm button is disabled for every
            // currency but Premium. For Premium it stays pressable, so the press can reach the
            // not-enough-premium prompt.
            if (!Currencies.CanAfford(definition.CurrencyType, definition.Cost))
            {
                if (definition.CurrencyType != CurrencyID.Premium)
                {
                    m_confirmButton.enabled = false;
                }
            }

            // The icon table is indexed by currency type, so every CurrencyType used here needs an
            // entry.
            DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[definition.CurrencyType], m_drawnCurrencyIcon);

            //Show the thing
            if (m_uiTransitioner == null)
            {
                m_uiTransitioner = this.GetComponent<Component_NGUI_UITransition>();
            }
            m_uiTransitioner.Show();

            // This error is reported after the dialog has already been shown, so the dialog still
            // appears without a confirm callback.
            if (definition.ConfirmCallback == null)
            {
                GuiManager.ErrorMessage("A purchase confirmation callback must be passed in to the Purchase Confirmation Modal dialog. Currently, null is being passed.");
            }
        }
    }

    void Awake()
    {
        // Routes external-tap and back-button dismissals to Cancelled, so they run the cancel
        // callback just as the close box does. Either component may be missing from the prefab.
        Component_NGUI_CloseWithExternalTap theCloseExternalTap = this.GetComponent<Component_NGUI_CloseWithExternalTap>();
        if (theCloseExternalTap != null)
        {
            theCloseExternalTap.Event_ToCallWhenHideIsActivated = () =>
            {
                Cancelled();
            };
        }

        Component_NGUI_CloseWithBackButton theCloseWithBackButton = this.GetComponent<Component_NGUI_CloseWithBackButton>();
        if (theCloseWithBackButton != null)
        {
            theCloseWithBackButton.HideCallback = () =>
            {
                Cancelled();
            };
        }
    }

    void OnDestroy()
    {
        // Clears the lambdas so the close components no longer refer to this dialog once it is
        // gone.
        Component_NGUI_CloseWithExternalTap theCloseExternalTap = this.GetComponent<Component_NGUI_CloseWithExternalTap>();
        if (theCloseExternalTap != null)
        {
            theCloseExternalTap.Event_ToCallWhenHideIsActivated = null;
        }

        Component_NGUI_CloseWithBackButton theCloseWithBackButton = this.GetComponent<Component_NGUI_CloseWithBackButton>();
        if (theCloseWithBackButton != null)
        {
            theCloseWithBackButton.HideCallback = null;
        }
    }

    public void ConfirmButtonPressed()
    {
        // Hides before checking funds. When funds are short, only Premium opens the
        // not-enough-currency prompt, and the confirm callback is skipped for any currency.
        m_uiTransitioner.Hide();
        if (!Currencies.CanAfford(m_currencyType, m_currencyAmount))
        {
            if (m_currencyType == CurrencyID.Premium)
            {
                Currencies.ShowNotEnoughPremiumCurrency(false);
            }

            m_uiTransitioner.Hide();
            return;
        }

        // This is reached only when the player can still afford the cost. A null callback just
        // means nothing more happens.
        if (m_purchaseConfirmedCallback != null)
        {
            m_purchaseConfirmedCallback();
        }
    }

    public void CloseBoxPressed()
    {
        // The close box hides the dialog and then runs the cancel callback itself.
        m_uiTransitioner.Hide();
        Cancelled();
    }

    private void Cancelled()
    {
        if (m_purchaseCancelledCallback != null)
        {
            m_purchaseCancelledCallback();
        }
    }

    /// <summary>
    /// Any deactivation destroys the object, so a hidden instance is never shown again. A new
    /// dialog needs a new instance.
    /// </summary>
    void OnDisable()
    {
        GameObject.Destroy(this.gameObject);
    }
}
