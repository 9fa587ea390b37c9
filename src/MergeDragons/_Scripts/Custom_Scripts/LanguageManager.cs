using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The player's language choice over I2's LocalizationManager: the languages offered (each under its own name), the one in
/// use, and the choice kept in PlayerPrefs from one run to the next.
/// </summary>
public static class LanguageManager
{
    private const string k_prefsKey = "LanguageManager_LanguageCode";
    private const string k_english = "English";

    // Each offered language under its own name, to its I2 language code.
    public static readonly Dictionary<string, string> LocalizedLanguageNameToCode = new Dictionary<string, string>
    {
        { "English", "en" },
        { "Deutsch", "de" },
        { "Français", "fr" },
        { "Español", "es" },
        { "Italiano", "it" },
        { "Русский", "ru" },
        { "日本語", "ja" },
        { "한국어", "ko" },
        { "简体中文", "zh-CN" },
        { "繁體中文", "zh-TW" },
    };

    public static string CurrentLangaugeCode
    {
        get { return LocalizationManager.CurrentLanguageCode; }
    }

    // Picks the language the player chose before; the first run keeps the localization's own starting language.
    public static void Initialize()
    {
        string code = PlayerPrefs.GetString(k_prefsKey, string.Empty);
        if (code != string.Empty)
        {
            LocalizationManager.CurrentLanguageCode = code;
        }
    }

    public static string GetCurrentLanguageName()
    {
        string code = CurrentLangaugeCode;
        foreach (KeyValuePair<string, string> pair in LocalizedLanguageNameToCode)
        {
            if (pair.Value == code)
            {
                return pair.Key;
            }
        }
        return LocalizationManager.CurrentLanguage;
    }

    public static void PlayerSelectedNewLanguage(string localizedLanguageName)
    {
        string code;
        if (!LocalizedLanguageNameToCode.TryGetValue(localizedLanguageName, out code))
        {
            GuiManager.ErrorMessage("LanguageManager: no language named " + localizedLanguageName);
            return;
        }

        LocalizationManager.CurrentLanguageCode = code;
        PlayerPrefs.SetString(k_prefsKey, code);
        PlayerPrefs.Save();
    }

    // The English text of a localization term, whatever language is in use.
    public static string GetEnglish(string term)
    {
        return LocalizationManager.GetTermTranslation(term, true, 0, true, false, null, k_english);
    }
}
