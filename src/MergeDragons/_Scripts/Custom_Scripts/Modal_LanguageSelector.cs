/*
 * Lists every localized language in a grid, lets the player highlight one, and applies it on save.
 * The grid items are created once, on the first InitFromDefinition. The current language is then
 * matched by code and highlighted. After items are added, Update resets the parent scroll view one
 * frame later. Event_LanguageSelected only moves the highlight; nothing changes until
 * Event_SaveAndExit passes the chosen item's displayed name to LanguageManager.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class Modal_LanguageSelector: MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{
	/// <summary>
	/// Set when grid items are created, so the scroll view reset happens in Update rather than
	/// during the same frame.
	/// </summary>
	private bool								m_needsReposition;

	/// <summary>
	/// Holds the created items in the order the language dictionary's keys were enumerated. The
	/// same list is reused on later openings.
	/// </summary>
	private List<LanguageSelectorItem>			GridChildren = new List<LanguageSelectorItem>();
	private LanguageSelectorItem				m_currentSelection;

    public Component_NGUI_UITransition			m_transitioner;
	public UIGrid								m_grid;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        AddLanguageSelections();
        SetCurrentLanguage();
        HighlightCurrentLanguage();
    }

    void SetCurrentLanguage()
    {
        foreach (LanguageSelectorItem item in GridChildren)
        {
            // If no item matches the current code, m_currentSelection keeps its previous value.
            if (item.LanguageCode == LanguageManager.CurrentLangaugeCode)
            {
                m_currentSelection = item;
                break;
            }
        }
    }

    void AddLanguageSelections()
    {
        // Prevents duplicate rows when the dialog is opened again.
        if (GridChildren.Count > 0)
            return;

        GameObject globalLanguageItem;
        LanguageSelectorItem currentItem;

        var languages = LanguageManager.LocalizedLanguageNameToCode;
        var langNameKeys = languages.Keys;

        foreach (string name in langNameKeys)
        {
            globalLanguageItem = NGUITools.AddChild(m_grid.gameObject, PrefabDB.GetPrefab("LanguageSelectorItem"));
            currentItem = globalLanguageItem.GetComponent<LanguageSelectorItem>();
            currentItem.SetInfo(name);

            GridChildren.Add(currentItem);
        }

        m_needsReposition = true;
    }
    
    void Update()
    {
		if( m_needsReposition )
		{
			m_needsReposition = false;
			// Requires the grid's parent to carry a UIScrollView. Resetting it snaps the freshly
			// filled list back to its start.
			m_grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		}
    }

    void HighlightCurrentLanguage()
    {
        foreach (LanguageSelectorItem item in GridChildren)
        {
            if (item == m_currentSelection)
            {
                item.ShowSelectionHighlight();
            }
            else
            {
                item.HideSelectionHighlight();
            }
        }
    }

	public void Event_LanguageSelected( LanguageSelectorItem languageItem )
	{
        m_currentSelection = languageItem;
        HighlightCurrentLanguage();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn);
    }

	public void Event_SaveAndExit()
	{
        // The transitioner is fetched from this GameObject on each call, replacing whatever was
        // assigned in the inspector.
        m_transitioner = GetComponent<Component_NGUI_UITransition>();
        LanguageManager.PlayerSelectedNewLanguage(m_currentSelection.label_languageName.text);
        m_transitioner.Hide();
	}

    public void Event_CancelCloseBox()
	{
        m_transitioner = GetComponent<Component_NGUI_UITransition>();
        m_transitioner.Hide();
    }
}
