/*
 * Two-button variant that reuses the one-button setup and then swaps the labels. The inherited
 * Button label shows the decline text, and ButtonActionLabel shows the confirm text. The red
 * button hides the dialog and runs the decline callback once. With a focal object, the body text
 * moves to the lower label.
 */
using UnityEngine;
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalDialog2ButtonPlain : Component_NGUI_ModalDialog1ButtonPlain
{
    public UILabel ButtonActionLabel;
    System.Action _buttonRedPressedCallback;
    public UILabel BodyBottom;

    public override void InitFromDefinition(ModalDialogDefinition def)
    {
        ModalGeneric2ButtonDefinition definition = def as ModalGeneric2ButtonDefinition;
        base.InitFromDefinition(definition);

        // Overwrites the label that the base set from ConfirmButtonLabel.
        Button.text = definition.DeclineButtonLabel;
        _buttonRedPressedCallback = definition.DeclineCallback;
        ButtonActionLabel.text = definition.ConfirmButtonLabel;
        ButtonPressed = definition.ConfirmCallback;

        if (definition.FocalObjectDefinition != null)
        {
            // Clearing the upper body also drops the colour prefix the base added. The plain text
            // goes to BodyBottom instead.
            Body.text = string.Empty;
            BodyBottom.text = definition.BodyText;
        }
        else
        {
            BodyBottom.text = string.Empty;
        }
    }

    public void RedButtonPressed()
    {
      gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "133");
        
      // The red button hides before running its callback. The closed callback from the base still
      // runs on disable.
      Hide();

		if ( _buttonRedPressedCallback != null )
		{
			_buttonRedPressedCallback();
		    _buttonRedPressedCallback = null;  //clear it out so it won't be called from the call in OnDisable
		}
    }
}
