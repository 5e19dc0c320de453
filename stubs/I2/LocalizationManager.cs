// Small replacement for the I2 Localization plug-in (I2.Loc.LocalizationManager): terms are translated from the table
// Resources/I2Languages.json (language → term → text); a term it does not hold comes back as itself.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        /// <summary>Raised when the current language changes, so open screens can re-read their texts.</summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        private const string DefaultLanguage = "English";
        private static string currentLanguage = DefaultLanguage;
        private static Dictionary<string, Dictionary<string, string>> table;

        static LocalizationManager()
        {
            Engine.Resetting += () =>
            {
                currentLanguage = DefaultLanguage;
                OnLocalizeEvent = null;
            };
        }

        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                if (string.IsNullOrEmpty(value) || value == currentLanguage)
                    return;
                currentLanguage = value;
                if (OnLocalizeEvent != null)
                    OnLocalizeEvent();
            }
        }

        /// <summary>The translation of a term in the current language; a term the table does not hold, the term itself.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            if (table == null)
            {
                string file = Path.Combine(Resources.Folder, "I2Languages.json");
                table = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) : new Dictionary<string, Dictionary<string, string>>();
            }
            return Term != null && table.TryGetValue(currentLanguage, out var terms) && terms.TryGetValue(Term, out var text) ? text : Term;
        }
    }
}
