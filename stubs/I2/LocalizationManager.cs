// Stand-in for I2 Localization: LocalizationManager reads the terms from Resources/I2Languages.txt.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	// The terms file is tab separated: a header "Term<TAB>English|en<TAB>Russian|ru..." and then one
	// line per term, "TERM<TAB>english text<TAB>russian text...". Cells are taken as written.
	public static class LocalizationManager
	{
		static List<string> sNames, sCodes;
		static Dictionary<string, string[]> sTerms;
		static int sLang;

		static void Load()
		{
			if (sTerms != null) return;
			sNames = new List<string>();
			sCodes = new List<string>();
			sTerms = new Dictionary<string, string[]>();
			string lPath = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.txt");
			if (!File.Exists(lPath)) return;
			string[] lLines = File.ReadAllLines(lPath);
			string[] lHeader = lLines[0].Split('\t');
			for (int i = 1; i < lHeader.Length; i++)
			{
				string[] lParts = lHeader[i].Split('|');
				sNames.Add(lParts[0]);
				sCodes.Add(lParts.Length > 1 ? lParts[1] : "");
			}
			for (int i = 1; i < lLines.Length; i++)
			{
				string[] lCells = lLines[i].Split('\t');
				if (lCells[0].Length > 0) sTerms[lCells[0]] = lCells;
			}
		}

		static LocalizationManager() { Headless.OnReset += () => sLang = 0; }

		public static string CurrentLanguage
		{
			get { Load(); return sNames.Count > 0 ? sNames[sLang] : ""; }
			set { Load(); sLang = Math.Max(0, sNames.IndexOf(value)); }
		}

		public static string CurrentLanguageCode
		{
			get { Load(); return sCodes.Count > 0 ? sCodes[sLang] : ""; }
			set { Load(); sLang = Math.Max(0, sCodes.IndexOf(value)); }
		}

		// Like I2, a term that is not in the file (or has no cell for the language) gives null.
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
			bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			Load();
			return Term != null && sTerms.TryGetValue(Term, out string[] lCells) && lCells.Length > sLang + 1 ? lCells[sLang + 1] : null;
		}
	}
}
