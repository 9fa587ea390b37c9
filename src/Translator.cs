/*
 * Holds the active phrase table as a lazily created singleton and turns keys into display text; a
 * missing key is shown as a braced placeholder instead of failing. A language change replaces the
 * singleton. It happens either directly or by matching a SystemLanguage name against the numeric
 * values of the supported languages. A JSON payload can switch the language and then overwrite
 * existing phrases of the resulting instance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    public class Translator
    {
        private static BrataRen.Framework.Logger.LogWriter logger = BrataRen.Framework.Logger.GGLogger.GetLogWriter(typeof(Translator), false);
        internal Dictionary<string, string> phraseMap = new Dictionary<string, string>();
        private TMPro.TextMeshProFont customFontAsset;

        public virtual SupportedLanguage Language { get { return SupportedLanguage.EN; } }

        public virtual bool NeedsCustomFont { get { return false; } }
        public string GetPhrase(string phraseKey)
        {
            // A missing key yields the key in braces, for example "{Consent_Title}", so
            // untranslated text is visible rather than empty.
            string phrase = phraseMap.ContainsKey(phraseKey) ? phraseMap[phraseKey] : "{" + phraseKey + "}";
            return phrase;
        }

        public string GetPhrase(string phraseKey, params object[] parameters)
        {
            string updatedPhrase = null;
            if (phraseMap.ContainsKey(phraseKey))
            {
                updatedPhrase = phraseMap[phraseKey];
            }
            int num = parameters.Length;
            if (updatedPhrase == null)
            {
                // For a missing key the fallback is built as a format string with one slot per
                // argument. Key K with arguments a and b becomes "{{K with ARGS  {0}, {1}}}" and
                // formats to "{K with ARGS  a, b}".
                if (num > 0)
                {
                    updatedPhrase = "{{" + phraseKey + " with ARGS ";
                    for (int i = 0; i < num; i++)
                    {
                        updatedPhrase = updatedPhrase + (i == 0 ? string.Empty : ",") + " {" + i + "}";
                    }
                    updatedPhrase += "}}";
                }
                else
                {
                    updatedPhrase = "{" + phraseKey + "}";
                }
            }

            // With no arguments the phrase is returned unformatted, so braces in it are not
            // interpreted.
            if (num > 0)
            {
                updatedPhrase = string.Format(updatedPhrase, parameters);
            }

            return updatedPhrase;
        }

        public void SetTranslationsFromJSON(string jsonText)
        {
            Dictionary<string, object> jsonDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonText);
            // The SupportedLanguage value is cast to SystemLanguage so that its enum name can be
            // compared with the JSON language field.
            SystemLanguage refSystemLang = (SystemLanguage)Language;
            // Expects a top-level languageText object of string values that includes language; a
            // missing key makes the dictionary indexer throw KeyNotFoundException.
            Dictionary<string, string> translationsDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonDictionary["languageText"].ToString());
            string jsonSystemLang = translationsDictionary["language"];
            Dictionary<string, string> targetMap = phraseMap;
            if (refSystemLang.ToString() != jsonSystemLang)
            {
                SwitchTranslationViaSystemLanguageString(jsonSystemLang);
                // After a switch the phrases go into whichever instance is now current, not into
                // this object.
                targetMap = Instance.phraseMap;
            }
            foreach (KeyValuePair<string, string> keyValueTranslation in translationsDictionary)
            {
                if (keyValueTranslation.Key == "language")
                {
                    continue;
                }
                // Only keys already in the table are updated; unknown keys are logged and dropped.
                if (targetMap.ContainsKey(keyValueTranslation.Key))
                {
                    targetMap[keyValueTranslation.Key] = keyValueTranslation.Value;
                }
                else
                {
                    logger.Warning("Key is not exists in translation: " + keyValueTranslation.Key);
                }
            }
        }

        public TMPro.TextMeshProFont GetCustomFontAsset()
        {
            // Loaded once per translator instance and cached; if the resource is missing the field
            // stays null and the next call tries again.
            if (customFontAsset == null)
            {
                customFontAsset = Resources.Load<TMPro.TextMeshProFont>("GDPRCustomFontAsset_Legacy");
            }
            return customFontAsset;
        }

        private static Translator instance;

        public static Translator Instance
        {
            get
            {
                if (instance == null)
                {
                    // The first access without a prior switch creates an English translator.
                    instance = SupportedLanguagePrototype.CreateTranslator(SupportedLanguage.EN);
                }
                return instance;
            }
        }

        public static void SwitchTranslation(SupportedLanguage language)
        {
            // Switching to the language already active keeps the current instance, so phrases
            // loaded from JSON survive.
            if (instance == null || instance.Language != language)
            {
                instance = SupportedLanguagePrototype.CreateTranslator(language);
                logger.Debug("Switching to language: " + language);
            }
        }

        public static void SwitchTranslationViaSystemLanguage(UnityEngine.SystemLanguage systemLanguage)
        {
            SwitchTranslationViaSystemLanguageString(systemLanguage.ToString());
        }

        public static void SwitchTranslationViaSystemLanguageString(string systemLanguage)
        {
            SupportedLanguage? supportedLanguage = null;
            int[] systemLanguageInt = SupportedLanguagePrototype.ToIntArray();

            // The name is matched against every SystemLanguage value, and the number of the match
            // is then looked up among the supported ones. A known but unsupported language falls
            // back to EN, while a name that is no SystemLanguage leaves the language unchanged.
            foreach (SystemLanguage systemLang in Enum.GetValues(typeof(UnityEngine.SystemLanguage)))
            {
                if (systemLang.ToString() == systemLanguage)
                {
                    int index = Array.IndexOf(systemLanguageInt, (int)systemLang);
                    if(index > -1)
                    {
                        supportedLanguage = (SupportedLanguage)(systemLanguageInt[index]);
                    }
                    else
                    {
                        supportedLanguage = SupportedLanguage.EN;
                    }
                }
            }

            if (supportedLanguage.HasValue)
            {
                Translator.SwitchTranslation(supportedLanguage.Value);
            }
        }
    }
}
