using I2.Loc;
using UnityEngine;

/// <summary>
/// Puts a text, given as is or as a localization key, on the text object (label) under it. A text given by key is
/// translated again when the language changes, if m_pollForLanguageUpdate is set.
/// </summary>
public class Localization_TextObjectToggler : MonoBehaviour
{
    public UILabel m_label;
    public bool m_pollForLanguageUpdate;

    private string m_locKey;
    private string m_prefix = string.Empty;
    private string m_suffix = string.Empty;
    private string m_parameter = string.Empty;
    private string m_language;

    private UILabel Label
    {
        get
        {
            if (m_label == null)
                m_label = GetComponentInChildren<UILabel>();
            return m_label;
        }
    }

    public string GetText()
    {
        return Label != null ? Label.text : string.Empty;
    }

    public void SetText(string text)
    {
        SetText(text, string.Empty, string.Empty);
    }

    public void SetText(string text, string prefix, string suffix)
    {
        m_locKey = null;
        Show(prefix + text + suffix);
    }

    public void SetText_ByLocKey(string locKey)
    {
        SetText_ByLocKey(locKey, string.Empty, string.Empty, string.Empty);
    }

    // The key's translation between prefix and suffix, with parameter in place of its {#} (a level's chain number, as LevelData substitutes it).
    public void SetText_ByLocKey(string locKey, string prefix, string suffix, string parameter)
    {
        m_locKey = locKey;
        m_prefix = prefix ?? string.Empty;
        m_suffix = suffix ?? string.Empty;
        m_parameter = parameter ?? string.Empty;
        ShowLocKey();
    }

    void Update()
    {
        if (m_pollForLanguageUpdate && m_locKey != null && m_language != LocalizationManager.CurrentLanguage)
            ShowLocKey();
    }

    private void ShowLocKey()
    {
        m_language = LocalizationManager.CurrentLanguage;
        string text = LocalizationManager.GetTermTranslation(m_locKey);
        if (m_parameter != string.Empty)
            text = text.Replace("{#}", m_parameter);
        Show(m_prefix + text + m_suffix);
    }

    private void Show(string text)
    {
        if (Label != null)
            Label.text = text;
    }
}
