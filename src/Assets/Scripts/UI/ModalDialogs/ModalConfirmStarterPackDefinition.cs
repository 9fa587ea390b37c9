/*
 * Definition for the starter pack confirm modal. It carries the price as a ready-made localized
 * string instead of a numeric cost and currency. The constructor picks that prefab and applies the
 * texts, flags, focal object and the confirm and cancel callbacks.
 */
using UnityEngine;
using System;

public class ModalConfirmStarterPackDefinition : ModalGeneric1ButtonDefinition
{
    public string LocalizedCost;
    public ModalConfirmStarterPackDefinition
    (
        string headerText,
        string bodyText,
        string localizedCost,
        bool obscureScreen,
        bool externalTapClose,
        MatchObjectDefinition focalObject,
        bool showSpinningRays,
        Action eventConfirmed,
        Action eventCancelled
    )
    : base("ModalDialogConfirmStarterPackPurchase")
    {
        SetLocalizedCost(localizedCost);
        SetTexts(headerText, bodyText);
        SetObscureScreen(obscureScreen);
        SetExternalTapClose(externalTapClose);
        SetFocalObject(focalObject, showSpinningRays);
        SetCallbacks(eventConfirmed, eventCancelled);
    }

    private ModalDialogDefinition SetLocalizedCost(string value)
    {
        LocalizedCost = value;
        return this;
    }
}
