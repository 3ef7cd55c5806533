/*
 * A singleton front end to the I2 localization manager that persists across scenes. It relays the
 * library's localize event to the static OnLanguageChanged and translates terms. It also builds
 * default keys for mutation unlock texts, caches term lists per category, and sets or lists
 * languages with a fallback and an exclusion list.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

public class LanguageManager : ComponentSingleton<LanguageManager>
{
    readonly Dictionary<string, List<string>> termsByCategory = new Dictionary<string, List<string>>();

    [SerializeField] MutationTypeStrings mutationUnlockText;

    /// <summary>
    /// Names removed from the language list by GetSupportedLanguages.
    /// </summary>
    private static string[] excludedLanguages = new string[] {
        "",
        "Description/Notes"
    };

    #region Unity

    protected override void OnAwake()
    {
        base.OnAwake();

        DontDestroyOnLoad();

        // From here on every localize event raised by the library reaches OnLanguageChanged
        // subscribers.
        LocalizationManager.OnLocalizeEvent += OnLocalized;
    }

    #endregion

    #region Events

    private void OnLocalized()
    {
        if (OnLanguageChanged != null)
            OnLanguageChanged();
    }

    #endregion

    #region Properties

    public string CurrentLanguage
    {
        get
        {
            return LocalizationManager.CurrentLanguage;
        }
    }

    #endregion

    #region Methods

    public string GetText(string key)
    {
        return LocalizationManager.GetTermTranslation(key, true, 0, true, false, null, null, true);
    }

    /// <summary>
    /// A type missing from the serialized map gets the key "Mutations/Unlock_" plus its enum name,
    /// and that key is added to the map so later calls reuse it.
    /// </summary>
    public string GetMutationUnlockText(MutationType type)
    {
        if (!mutationUnlockText.ContainsKey(type))
        {
            mutationUnlockText.Add(type, "Mutations/Unlock_" + type.ToString());
        }

        return LocalizationManager.GetTermTranslation(mutationUnlockText[type], true, 0, true, false, null, null, true);
    }

    /// <summary>
    /// Returns null for a category the library does not know. Otherwise, terms starting with
    /// "category/" are stripped of that prefix by splitting at the first slash only, so
    /// "Menu/Play/Title" under "Menu" gives "Play/Title". The list is cached per category, and the
    /// same instance is returned on later calls.
    /// </summary>
    public List<string> GetTermsByCategory(string categorie)
    {
        if (!LocalizationManager.GetCategories().Contains(categorie))
            return null;

        if (termsByCategory.ContainsKey(categorie))
            return termsByCategory[categorie];

        var terms = LocalizationManager.GetTermsList();
        var result = new List<string>();

        for (int i = 0; i < terms.Count; i++)
        {
            var term = terms[i];
            if (term.StartsWith(categorie + "/"))
            {
                result.Add(term.Split(new[] { '/' }, 2)[1]);
            }
        }

        termsByCategory.Add(categorie, result);
        return result;
    }

    /// <summary>
    /// A null, empty or unknown language name sets English instead.
    /// </summary>
    public void SetLanguage(string language)
    {
        if (!language.IsNullOrEmpty() && LocalizationManager.HasLanguage(language))
        {
            LocalizationManager.CurrentLanguage = language;
        }
        else // Fall back to default language
        {
            LocalizationManager.CurrentLanguage = "English";
        }
    }

    public List<string> GetSupportedLanguages()
    {
        var supportedLanguages = LocalizationManager.GetAllLanguages();

        foreach (var excluded in excludedLanguages)
        {
            supportedLanguages.Remove(excluded);
        }

        return supportedLanguages;
    }

    #endregion

    #region Events

    public static System.Action OnLanguageChanged;

    #endregion
}
