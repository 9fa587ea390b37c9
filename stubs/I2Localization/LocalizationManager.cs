// Stand-in for I2 Localization's LocalizationManager: terms are looked up in the table Resources/I2Languages (tab-separated: a "Term" column, then one column per language headed "Name (code)"); the current language can be set (every enabled Localize then takes it); a term missing in the current language gives the first language's text, a term missing in both answers itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> s_names, s_codes;
        static Dictionary<string, string[]> s_terms;
        static int s_current;

        static void Load()
        {
            if (s_terms != null) return;
            s_names = new List<string>();
            s_codes = new List<string>();
            s_terms = new Dictionary<string, string[]>();
            TextAsset table = Resources.Load<TextAsset>("I2Languages");
            if (table == null) { s_names.Add("English"); s_codes.Add("en"); return; }
            string[] lines = table.text.Replace("\r", "").Split('\n');
            string[] header = lines[0].Split('\t');
            for (int i = 1; i < header.Length; i++)
            {
                int open = header[i].LastIndexOf('(');
                s_names.Add(open > 0 ? header[i].Substring(0, open).Trim() : header[i].Trim());
                s_codes.Add(open > 0 ? header[i].Substring(open + 1).TrimEnd(')', ' ') : header[i].Trim());
            }
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split('\t');
                if (cells[0].Length > 0) s_terms[cells[0]] = cells;
            }
        }

        public static string CurrentLanguage
        {
            get { Load(); return s_names[s_current]; }
            set { Load(); int i = s_names.IndexOf(value); if (i >= 0) s_current = i; LocalizeAll(); }
        }

        public static string CurrentLanguageCode
        {
            get { Load(); return s_codes[s_current]; }
            set { Load(); int i = s_codes.FindIndex(c => string.Equals(c, value, StringComparison.OrdinalIgnoreCase)); if (i >= 0) s_current = i; LocalizeAll(); }
        }

        // A new language: every enabled Localize sets its label again.
        public static void LocalizeAll()
        {
            foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>()) localize.OnLocalize();
        }

        // Only the right-to-left scripts; none ships in the table.
        public static bool IsRight2Left
        {
            get { string code = CurrentLanguageCode; return code.StartsWith("ar") || code.StartsWith("he") || code.StartsWith("fa") || code.StartsWith("ur"); }
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Load();
            int lang = overrideLanguage == null ? s_current : Math.Max(0, s_names.IndexOf(overrideLanguage));
            if (Term != null && s_terms.TryGetValue(Term, out string[] cells))
            {
                // a language without this translation falls back to the first language's
                if (lang + 1 >= cells.Length || cells[lang + 1].Length == 0) lang = 0;
                if (cells.Length > 1 && cells[lang + 1].Length > 0) return cells[lang + 1].Replace("\\n", "\n");
            }
            return Term;
        }
    }
}
