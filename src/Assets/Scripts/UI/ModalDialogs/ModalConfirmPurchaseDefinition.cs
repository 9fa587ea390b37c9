/*
 * Definition for the confirm-purchase modal. The constructor picks that prefab and fills in cost
 * and currency, texts, the obscure-screen and external-tap flags, the focal object and the
 * callbacks. The dialog reads CurrencyType and Cost to format the price and to check
 * affordability.
 */
using UnityEngine;
using System;

public class ModalConfirmPurchaseDefinition : ModalGeneric1ButtonDefinition
{
    public CurrencyID CurrencyType;
    public int Cost;
    public ModalConfirmPurchaseDefinition
    (
        string headerText,
        string bodyText,
        CurrencyID currencyType,
        int cost,
        bool obscureScreen,
        bool externalTapClose,
        MatchObjectDefinition focalObject,
        bool showSpinningRaysForFocalObject,
        Action eventPlayerConfirmed,
        Action eventCancelled
    )
    : base("ModalDialogConfirmPurchase")
    {
        SetCost(cost, currencyType);
        SetTexts(headerText, bodyText);
        SetObscureScreen(obscureScreen);
        SetExternalTapClose(externalTapClose);
        SetFocalObject(focalObject, showSpinningRaysForFocalObject);
        // The argument order follows the presets, confirm first and then closed, so eventCancelled
        // becomes the closed callback.
        SetCallbacks(eventPlayerConfirmed, eventCancelled);
    }

    private ModalDialogDefinition SetCost(int value, CurrencyID currencyType)
    {
        Cost = value;
        CurrencyType = currencyType;
        return this;
    }
}
