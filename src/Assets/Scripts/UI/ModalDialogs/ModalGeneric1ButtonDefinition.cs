/*
 * Definition data and chainable setters for the generic one-button modal, which the dialog
 * components read in InitFromDefinition. Each setter stores its values and returns this, so calls
 * can be chained. Presets builds common variants with an okay or custom label, an obscured screen,
 * callbacks and a focal object. Setting a focal object swaps the plain prefab for its focal-object
 * variant. Subclasses pass their own prefab name through the protected constructor.
 */
using System;

public class ModalGeneric1ButtonDefinition : ModalDialogDefinition
{
    public string HeaderText;
    public string BodyText;
    public string ConfirmButtonLabel;
    public MatchObjectDefinition FocalObjectDefinition;
    public bool ShowRaysForFocalObject;

    /// <summary>
    /// Protected, so outside code gets instances through Create or a subclass.
    /// </summary>
    protected ModalGeneric1ButtonDefinition(string prefabName) : base(prefabName)
    {
    }

    public static ModalGeneric1ButtonDefinition Create()
    {
        return new ModalGeneric1ButtonDefinition("ModalDialogGeneric1Button");
    }

    public ModalGeneric1ButtonDefinition SetTexts(string headerText, string bodyText)
    {
        HeaderText = headerText;
        BodyText = bodyText;
        return this;
    }

    public ModalGeneric1ButtonDefinition SetConfirmLabel(string value)
    {
        ConfirmButtonLabel = value;
        return this;
    }

    /// <summary>
    /// Only the plain prefab name switches to the FocalObj variant, and it switches even when value
    /// is null. Other names, such as ModalDialogGeneric2Button, stay unchanged.
    /// </summary>
    public ModalGeneric1ButtonDefinition SetFocalObject(MatchObjectDefinition value, bool enableRays)
    {
        FocalObjectDefinition = value;
        ShowRaysForFocalObject = enableRays;
        if (PrefabName == "ModalDialogGeneric1Button")
        {
            PrefabName = "ModalDialogGeneric1ButtonFocalObj";
        }

        return this;
    }

    public class Presets
    {
        /// <summary>
        /// Builds the simple okay dialog and then replaces the prefab name. The replacement must
        /// come after the build, because Create sets the plain name.
        /// </summary>
        public static ModalDialogDefinition Scrollable1Button(string headerText, string bodyText)
        {
            ModalDialogDefinition def = Simple1Button(
                headerText,
                bodyText,
                I2.Loc.ScriptLocalization.Script.Button_Okay
            );

            def.PrefabName = "ModalDialogGenericScrollableText";
            return def;
        }

        public static ModalDialogDefinition Simple1Button(
            string headerText,
            string bodyText)
        {
            return ModalGeneric1ButtonDefinition.Create()
                .SetTexts(headerText, bodyText)
                .SetConfirmLabel(I2.Loc.ScriptLocalization.Script.Button_Okay);
        }

        public static ModalDialogDefinition Simple1Button(
            string headerText,
            string bodyText,
            string closeButtonText)
        {
            return ModalGeneric1ButtonDefinition.Create()
                .SetTexts(headerText, bodyText)
                .SetConfirmLabel(closeButtonText);
        }

        public static ModalDialogDefinition Simple1Button(
            string headerText,
            string bodyText,
            string closeButtonText,
            bool obscureScreen)
        {
            return ModalGeneric1ButtonDefinition.Create()
                .SetTexts(headerText, bodyText)
                .SetConfirmLabel(closeButtonText)
                .SetObscureScreen(obscureScreen);
        }

        public static ModalDialogDefinition Simple1Button(
            string headerText,
            string bodyText,
            string closeButtonText,
            bool obscureScreen,
            Action modalClosedCallback,
            Action confirmCallback = null)
        {
            // SetCallbacks gets the confirm callback first and the closed callback second, the
            // reverse of this method's parameter order.
            return ModalGeneric1ButtonDefinition.Create()
                .SetTexts(headerText, bodyText)
                .SetConfirmLabel(closeButtonText)
                .SetCallbacks(confirmCallback, modalClosedCallback)
                .SetObscureScreen(obscureScreen);
        }

        public static ModalDialogDefinition Simple1Button(
            string headerText,
            string bodyText,
            string closeButtonText,
            bool obscureScreen,
            MatchObjectDefinition focalObject,
            bool showSpinningRaysForFocalObject = false,
            Action modalClosedCallback = null,
            Action confirmCallback = null)
        {
            // Because SetFocalObject is called on a plain definition, the prefab always becomes
            // ModalDialogGeneric1ButtonFocalObj, even when focalObject is null.
            return ModalGeneric1ButtonDefinition.Create()
                .SetTexts(headerText, bodyText)
                .SetConfirmLabel(closeButtonText)
                .SetFocalObject(focalObject, showSpinningRaysForFocalObject)
                .SetCallbacks(confirmCallback, modalClosedCallback)
                .SetObscureScreen(obscureScreen);
        }
    }
}
