// Stand-in for I2 Localization: the manager of languages and translated terms. No language source is shipped here,
// so the table holds English with no terms until terms are added; an unknown term has no translation (null).
using System.Collections.Generic;

namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    public static class LocalizationManager
    {
        private const string DefaultLanguage = "English";

        private static readonly List<string> languages = new List<string> { DefaultLanguage };
        private static readonly Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();
        private static string currentLanguage = DefaultLanguage;

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get
            {
                return currentLanguage;
            }
            set
            {
                if (!HasLanguage(value) || value == currentLanguage)
                    return;
                currentLanguage = value;
                LocalizeAll();
            }
        }

        public static bool HasLanguage(string language)
        {
            return !string.IsNullOrEmpty(language) && languages.Contains(language);
        }

        public static List<string> GetAllLanguages()
        {
            return new List<string>(languages);
        }

        public static List<string> GetTermsList()
        {
            return new List<string>(terms.Keys);
        }

        public static List<string> GetCategories()
        {
            var categories = new List<string>();
            foreach (var term in terms.Keys)
            {
                var separator = term.LastIndexOf('/');
                var category = separator > 0 ? term.Substring(0, separator) : string.Empty;
                if (!categories.Contains(category))
                    categories.Add(category);
            }
            return categories;
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, UnityEngine.GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            Dictionary<string, string> translations;
            string translation;
            if (Term == null || !terms.TryGetValue(Term, out translations))
                return null;
            // Only Term and overrideLanguage are used. The RTL and parameter arguments are
            // ignored, so text is never fixed for right-to-left languages and no parameters are
            // filled in, as I2 Localization does when asked.
            return translations.TryGetValue(overrideLanguage ?? currentLanguage, out translation) ? translation : null;
        }

        public static void AddLanguage(string language)
        {
            if (!string.IsNullOrEmpty(language) && !languages.Contains(language))
                languages.Add(language);
        }

        public static void SetTermTranslation(string term, string language, string translation)
        {
            AddLanguage(language);
            Dictionary<string, string> translations;
            if (!terms.TryGetValue(term, out translations))
            {
                translations = new Dictionary<string, string>();
                terms.Add(term, translations);
            }
            translations[language] = translation;
        }

        public static void LocalizeAll()
        {
            if (OnLocalizeEvent != null)
                OnLocalizeEvent();
        }
    }
}
