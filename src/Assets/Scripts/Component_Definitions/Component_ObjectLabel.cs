/*
 * Attaches floating, localized text above a DrawnObject. Create adds this component to the object,
 * creates the text prefab, sets the label and then positions the text. After positioning, the text
 * is parented to the object's animation target so that it moves with the object. The raw key is
 * kept alongside the displayed text so that saves store the key and not the translation.
 */
using UnityEngine;
using I2.Loc;
public class Component_ObjectLabel : MonoBehaviour
{
    public const float k_verticalSpacer = .05f;

    private Localization_TextObjectToggler m_textObjectToggler;
    /// <summary>
    /// The unlocalized label passed to SetLabel. This value, not the displayed text, is written to
    /// save data.
    /// </summary>
    private string _localeKey;

    public DrawnObject m_owner;

    public string Text
    {
        get
        {
            if (m_textObjectToggler == null)
            {
                GuiManager.ErrorMessage("Null Text Object Toggler in Component_ObjectLabel for text");
                return string.Empty;
            }

            return m_textObjectToggler.GetText();
        }

        private set
        {
            // Without a toggler the text is dropped and only an error is logged, so SetLabel fails
            // softly.
            if (m_textObjectToggler == null)
            {
                GuiManager.ErrorMessage("Null Text Object Toggler in Component_ObjectLabel for text: " + value);
            }
            else
			{
				m_textObjectToggler.SetText(value, string.Empty, string.Empty);
			}
        }
    }

    private void SetPosition()
    {	
		GameObject root = m_textObjectToggler.gameObject;

        // Places the text just above the top of the owner's combined bounds. For example, a bounds
        // top of 1.2 gives a text height of 1.25, at the owner's X and Z.
        Bounds rootBounds = Globals.GetTotalBounds(m_owner.Root);

        float textY = rootBounds.max.y + k_verticalSpacer;

		root.transform.position = new Vector3(m_owner.X, textY, m_owner.Z);

        //parent to the object
        root.transform.parent = m_owner.LocalPositionAnimTarget.transform;
    }


    public static Component_ObjectLabel Create(DrawnObject drawnObject, string newLabel)
    {
        //Main Component
        Component_ObjectLabel newObject_ObjectLabel = drawnObject.gameObject.AddComponent<Component_ObjectLabel>();
        newObject_ObjectLabel.m_owner = drawnObject;

        //Special GameObject for Rendering Text
        GameObject root = Globals.CreateFromPrefab("FloatingTextPro_ObjectLabel1");
        newObject_ObjectLabel.m_textObjectToggler = root.GetComponentInChildren<Localization_TextObjectToggler>();

        // The toggler must be assigned before SetLabel and SetPosition, because both use it.
        newObject_ObjectLabel.SetLabel(newLabel);

        //Spawn text object above the drawn object
        newObject_ObjectLabel.SetPosition();

        return newObject_ObjectLabel;
    }

    public void SetLabel(string newLabel)
    {
		_localeKey = newLabel;
        string localized = ScriptLocalization.Get(newLabel);
        // When the lookup gives an empty result, the key itself is shown.
        Text = string.IsNullOrEmpty(localized) ? newLabel : localized;
    }


    public void Destroy()
    {
        // The text object is a separate prefab instance, not part of this component, so it is
        // destroyed on its own before the component.
        Destroy(m_textObjectToggler.gameObject);
        Destroy(this);
    }


    //================== GAME OBJECT SAVING ==================//
    public SaveData_ObjectLabelComponent GetSaveDataObject()
    {
        SaveData_ObjectLabelComponent returnData = new SaveData_ObjectLabelComponent();

        returnData.m_labelText = _localeKey;

        return returnData;
    }
}
