// Small replacement for the I2 Localization plug-in (I2.Loc.LocalizationManager): no translation table ships, so a term comes back as itself.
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

        /// <summary>The translation of a term in the current language; with no table here, the term itself.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return Term;
        }
    }
}
