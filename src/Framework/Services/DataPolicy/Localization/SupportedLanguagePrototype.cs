/*
 * Maps SupportedLanguage values to freshly built Translator objects and lists the enum's values as
 * integers.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;
using UnityEngine;

namespace BrataRen.Framework.Services.DataPolicy
{
    public static class SupportedLanguagePrototype
    {
        /// <summary>
        /// Extension method, called as language.CreateTranslator(); each call constructs a new
        /// translator and its dictionary, so repeated calls repeat that work.
        /// </summary>
        public static Translator CreateTranslator(this SupportedLanguage language)
        {
            Translator translator = null;
            switch(language) {
                case SupportedLanguage.CH:
                    translator = new CH();
                    break;
                case SupportedLanguage.RU:
                    translator = new RU();
                    break;
                case SupportedLanguage.DE:
                    translator = new DE();
                    break;
                case SupportedLanguage.EN:
                    translator = new EN();
                    break;
                case SupportedLanguage.ES:
                    translator = new ES();
                    break;
                case SupportedLanguage.CH_TW:
                    translator = new CH_TW();
                    break;
                case SupportedLanguage.FR:
                    translator = new FR();
                    break;
                case SupportedLanguage.IT:
                    translator = new IT();
                    break;
                case SupportedLanguage.JP:
                    translator = new JP();
                    break;
                case SupportedLanguage.KR:
                    translator = new KR();
                    break;
            }
            // Stays null for any value with no case above, so callers must handle a null
            // translator.
            return translator;
        }

        /// <summary>
        /// Not an extension; returns every declared SupportedLanguage as its integer value, in
        /// Enum.GetValues order, which is sorted by value, including any value CreateTranslator has
        /// no case for.
        /// </summary>
        public static int[] ToIntArray()
        {
            List<int> supportedIndexes = new List<int>();
            foreach (SupportedLanguage supportedLanguage in System.Enum.GetValues(typeof(SupportedLanguage)))
            {
                supportedIndexes.Add((int)supportedLanguage);
            }
            return supportedIndexes.ToArray();
        }
    }
}
