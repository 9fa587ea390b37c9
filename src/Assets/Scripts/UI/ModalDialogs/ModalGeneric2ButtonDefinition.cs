/*
 * Definition for the generic two-button modal. It adds a decline label and callback to the
 * one-button fields and always names the two-button prefab. Create hides the base Create so that
 * chains start from this type. The decline setters return this type, while the inherited setters
 * return the base type. The dialog puts the decline label on its inherited Button label and the
 * confirm label on its action label.
 */
using UnityEngine;
using System;
using BrataRen.MergeDragons;

public class ModalGeneric2ButtonDefinition : ModalGeneric1ButtonDefinition
{
    public string DeclineButtonLabel;
    public Action DeclineCallback;

    /// <summary>
    /// Private, so instances come only from Create.
    /// </summary>
    ModalGeneric2ButtonDefinition()
        : base("ModalDialogGeneric2Button")
    {
    }

    /// <summary>
    /// new hides the base static method. Calling ModalGeneric1ButtonDefinition.Create instead gives
    /// a one-button definition.
    /// </summary>
    public static new ModalGeneric2ButtonDefinition Create()
    {
        return new ModalGeneric2ButtonDefinition();
    }

    public ModalGeneric2ButtonDefinition SetDeclineLabel(string value)
    {
        DeclineButtonLabel = value;
        return this;
    }

    public ModalGeneric2ButtonDefinition SetDeclineCallback(Action declineCallback)
    {
        DeclineCallback = declineCallback;
        return this;
    }

    /// <summary>
    /// Hides the base Presets, so this nested class lists only the two-button builders.
    /// </summary>
    public new class Presets
    {
        public static ModalDialogDefinition Simple2Button(
            string headerText,
            string bodyText,
            string actionButtonText,
            bool obscureScreen,
            Action confirmCallback)
        {
            // The decline setter must come first in the chain, because the inherited setters
            // return the base type, which has no decline methods. Here the decline label is the
            // localized Cancel and no decline callback is set, so the red button only hides.
            return ModalGeneric2ButtonDefinition.Create()
                .SetDeclineLabel(I2.Loc.ScriptLocalization.Script.Button_Cancel)
                .SetConfirmLabel(actionButtonText)
                .SetTexts(headerText, bodyText)
                .SetCallbacks(confirmCallback, null)
                .SetObscureScreen(obscureScreen);
        }

        public static ModalDialogDefinition Simple2Button(
            string headerText,
            string bodyText,
            string greenButtonText,
            string redButtonText,
            Action greenButtonCallback,
            Action redButtonCallback = null,
            Action closedCallback = null,
            bool closeWithExternalTap = true,
            bool obscureScreen = true)
        {
            // Green maps to confirm and red to decline. The closed callback runs when the dialog
            // is disabled. External-tap close and the obscured screen are on by default.
            return ModalGeneric2ButtonDefinition.Create()
                .SetDeclineLabel(redButtonText)
                .SetDeclineCallback(redButtonCallback)
                .SetTexts(headerText, bodyText)
                .SetConfirmLabel(greenButtonText)
                .SetCallbacks(greenButtonCallback, closedCallback)
                .SetObscureScreen(obscureScreen)
                .SetExternalTapClose(closeWithExternalTap);
        }

        public static ModalDialogDefinition Simple2Button(
            string headerText,
            string bodyText,
            string greenButtonText,
            string redButtonText,
            Action greenButtonCallback,
            Action redButtonCallback,
            Action closedCallback,
            bool closeWithExternalTap,
            bool obscureScreen,
            MatchObjectDefinition focalObject,
            bool showSpinningRaysForFocalObject = false)
        {
            // SetFocalObject keeps the two-button prefab name, since only the plain one-button
            // name is swapped. The dialog then moves the body to its lower label.
            return ModalGeneric2ButtonDefinition.Create()
                .SetDeclineLabel(redButtonText)
                .SetDeclineCallback(redButtonCallback)
                .SetTexts(headerText, bodyText)
                .SetFocalObject(focalObject, showSpinningRaysForFocalObject)
                .SetConfirmLabel(greenButtonText)
                .SetCallbacks(greenButtonCallback, closedCallback)
                .SetObscureScreen(obscureScreen)
                .SetExternalTapClose(closeWithExternalTap);
        }
    }
}
