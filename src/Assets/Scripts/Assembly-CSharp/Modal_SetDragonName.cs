using System.Linq;
using UnityEngine;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;

/// <summary>
/// Carries the dragon, the first-dragon flag and an optional callback into Modal_SetDragonName.
/// </summary>
public class SetDragonNamePopupDefinition : ModalDialogDefinition
{
    public bool IsFirstDragon;
    public Monster Dragon;
    public System.Action<string> Callback;

    public SetDragonNamePopupDefinition(bool isFirstDragon, Monster dragon, System.Action<string> callback = null) : base("ModalSetDragonName")
    {
        this.IsFirstDragon = isFirstDragon;
        this.Dragon = dragon;
        this.Callback = callback;
    }
}

/// <summary>
/// A modal that renames a dragon. InitFromDefinition takes the dragon and callback from a
/// SetDragonNamePopupDefinition and fills in the header, icon and input. Event_OkayPressed checks
/// the typed name's characters, wraps it in quotes and runs the profanity check before storing it
/// and calling back. Event_ClosePressed calls back with null.
/// </summary>
public class Modal_SetDragonName : MonoBehaviour, IModalDialog
{
    #region Fields
    public UILabel Header;
    public UILabel FirstDragonLabel;
    public UILabel NameInputText;
    public UIInput Input;
    public Component_NGUI_UITransition Transitioner;
    public Component_NGUI_DrawnObjectIcon DragonIconObj;

    private Monster _currentDragon;
    private System.Action<string> _callback;
    #endregion

    #region Properties
    /// <summary>
    /// Localized placeholder shown when the dragon has no usable name. As a property, it is read
    /// again on each use rather than stored.
    /// </summary>
    public static string k_NO_NAME_FLAG { get { return ScriptLocalization.Script.TapToSetName; } }
    #endregion

    #region IModalDialog Implementation
    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        var setDragonNameUIDef = definition as SetDragonNamePopupDefinition;

        if (setDragonNameUIDef == null)
        {
            // Any other definition type is ignored, leaving the fields unchanged.
            return;
        }

        if (setDragonNameUIDef.Dragon == null || !setDragonNameUIDef.Dragon.Verify())
        {
            GuiManager.ErrorMessage("Trying to rename a dragon, but the dragon is either null or destroyed.");
            return;
        }

        Header.text = (setDragonNameUIDef.IsFirstDragon) ? ScriptLocalization.Script.FirstDragon_Header : ScriptLocalization.Dialogs.Modal_RenameDragon_Header;
        FirstDragonLabel.gameObject.SetActive(setDragonNameUIDef.IsFirstDragon);
        _currentDragon = setDragonNameUIDef.Dragon;
        _callback = setDragonNameUIDef.Callback;
        DrawnObject.CreateIcon_ForNGUI(_currentDragon.Definition.PrefabName, DragonIconObj, true);
        ResetInputDefaults();
    }
    #endregion

    public void ResetInputDefaults()
    {
        string dragonName;

        // The placeholder is used when the dragon is missing, fails Verify, or has an empty name.
        if (_currentDragon == null || !_currentDragon.Verify() || _currentDragon.name == string.Empty)
        {
            dragonName = k_NO_NAME_FLAG;
        }
        else
        {
            dragonName = _currentDragon.FirstName;
        }

        NameInputText.text = dragonName;
        Input.value = dragonName;
        Input.defaultText = dragonName;
    }

    #region UI Callbacks
    public void Event_OkayPressed()
    {
        if (_currentDragon == null || !_currentDragon.Verify())
        {
            return;
        }

        string newName = NameInputText.text;

        // Rejects characters such as '+' or emoji, which are not letters, digits, punctuation or
        // whitespace. The error is stacked over this modal, so the player can edit and try again.
        if (newName.ToCharArray().Any(c => !char.IsLetterOrDigit(c) && !char.IsPunctuation(c) && !char.IsWhiteSpace(c)))
        {
            // We got something other than letters, digits, punctuation or whitespace
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Dialogs.Modal_RenameDragon_Header, ScriptLocalization.Script.String_Not_Valid, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
            return;
        }

        // Adds an opening quote unless the name already starts with one of the accepted marks. For
        // example, Ben becomes "Ben" and „Ben becomes „Ben".
        if (newName != string.Empty && !newName.StartsWith("\"") && !newName.StartsWith("„") && !newName.StartsWith("“") && !newName.StartsWith("”"))
        {
            newName = "\"" + newName;
        }

        if (newName != string.Empty && !newName.EndsWith("\"") && !newName.EndsWith("“") && !newName.EndsWith("”"))
        {
            newName += "\"";
        }

        // The check runs on the quoted form of the name.
        bool isProfane = ProfanityCheck.IsProfane(newName);

        if (isProfane)
        {
            // On a profane name, the input is restored to the dragon's current name and the
            // callback is not invoked.
            ResetInputDefaults();
            Transitioner.Hide();
            ProfanityCheck.ShowNameNotAllowedModal(newName);
            return;
        }

        if (_currentDragon.Selected)
        {
            // The label is updated only while the dragon is selected, but FirstName is always set.
            _currentDragon.SetLabel(newName);
        }

        _currentDragon.FirstName = newName;

        Transitioner.Hide();

        if (_callback == null)
        {
            return;
        }

        _callback(newName);
    }

    public void Event_ClosePressed()
    {
        Transitioner.Hide();

        if (_callback == null)
        {
            return;
        }

        // Null tells the caller the rename was cancelled, as opposed to the name string passed
        // back on success.
        _callback(null);
    }
    #endregion
}
