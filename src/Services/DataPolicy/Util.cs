/*
 * Static helpers: Markdown to TextMeshPro rich text through CommonMark with a custom formatter,
 * and an EEA check on the country part of a locale string.
 */
using System;
using CommonMark;
using CommonMark.Syntax;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.DataPolicy.Plugin;
using UnityEngine;

namespace BrataRen.Framework.Services.DataPolicy {
	public static class Util {

		private static CommonMark.Action<Block, System.IO.TextWriter, CommonMarkSettings> OutputDelegate = (doc, output, settings) => new TextMeshProFormatter(output, settings).WriteDocument(doc);

		public static string MarkDownToTextMeshProRichText(string markdownText) {
			// This changes the shared default settings, so any later conversion using the defaults
			// also goes through the TextMeshPro formatter.
			CommonMarkSettings.Default.OutputDelegate = OutputDelegate;
			string html = CommonMarkConverter.Convert(markdownText);
			return html.Trim();
		}

		public static string[] EEACountries {
			get {
				// A new 32-entry array is built on each get, so changes by a caller do not affect
				// later reads.
				return new string[] {
					"BE", "BG", "CZ", "DK", "DE", "EE", "IE", "GR", "ES",
					"FR", "HR", "IT", "CY", "LV", "LT", "LU", "HU", "MT",
					"NL", "AT", "PL", "PT", "RO", "SI", "SK", "FI", "SE",
					"GB", "IS", "LI", "NO", "CH"
				};
			}
		}

		public static bool IsEEAUser(string currentLocale = null) {
			currentLocale = currentLocale ?? AppSettings.CurrentLocale;
			if (string.IsNullOrEmpty(currentLocale)) {
				throw new ArgumentException("Locale is not a valid string.", "currentLocale");
			}

			// The country is the second underscore-separated part, upper-cased: fr_FR and de_de
			// give true, de gives false, and zh_Hant_TW checks HANT and gives false. A null locale
			// falls back to the app locale; an empty one throws.
			string[] parts = currentLocale.Split('_');
			return parts.Length > 1 && Array.IndexOf(EEACountries, parts[1].ToUpper()) > -1;
		}
		
	}
}
