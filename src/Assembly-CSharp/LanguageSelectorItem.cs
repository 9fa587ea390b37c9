/*
 * Represents one row of a language picker: SetInfo shows a localized language name and looks up
 * its code in LanguageManager.LocalizedLanguageNameToCode. A tap forwards this row to the parent
 * Modal_LanguageSelector, which is found once and cached.
 */
using I2.Loc;
using UnityEngine;

public class LanguageSelectorItem : MonoBehaviour
{
	public UILabel label_languageName;

	public GameObject m_selectionHighlight;

	[HideInInspector]
	public string LanguageCode = string.Empty;

	private Modal_LanguageSelector m_languageSelectorDialog;

	public void SetInfo(string languageName)
	{
		label_languageName.text = languageName;
		LanguageCode = LanguageManager.LocalizedLanguageNameToCode[languageName];
	}

	public void Event_Tapped()
	{
		CacheDialog();
		m_languageSelectorDialog.Event_LanguageSelected(this);
	}

	private void CacheDialog()
	{
		if (!(m_languageSelectorDialog != null))
		{
			m_languageSelectorDialog = GetComponentInParent<Modal_LanguageSelector>();
		}
	}

	public void ShowSelectionHighlight()
	{
		m_selectionHighlight.SetActive(value: true);
	}

	public void HideSelectionHighlight()
	{
		m_selectionHighlight.SetActive(value: false);
	}
}
