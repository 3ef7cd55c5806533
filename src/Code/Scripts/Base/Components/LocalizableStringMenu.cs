/*
 * Edits one LocalizableString through a toggle, a dropdown of localization keys and a free-text
 * field. Awake wires the three controls to SetLocalized, SetKey and SetContent. Unless the
 * category is chosen at bind time, Awake also loads and filters the key list once through
 * InitTerms. Bind attaches a string and a change callback and pushes the string's state into the
 * controls via UpdateMenu; Unbind detaches it and resets the controls. Developers can switch
 * between key and text, while other users only get the text field and their strings are forced to
 * non-localized.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SOLVAZO.LevelEditor
{
    public class LocalizableStringMenu : UIBehaviour
    {
        /// <summary>
        /// The string currently being edited, null while unbound; every handler checks it, so
        /// control events fired outside a binding change nothing.
        /// </summary>
        private LocalizableString localizable;

        /// <summary>
        /// When set, the first UpdateMenu replaces category with "Tutorials" and the term list is
        /// built there instead of in Awake.
        /// </summary>
        [SerializeField] private bool useStringCategory;
        [SerializeField] private string category;
        /// <summary>
        /// Each filter pair works the same way: a non-empty phrase keeps only terms that match it,
        /// or with the invert flag only terms that don't, and an empty phrase skips that filter.
        /// </summary>
        [SerializeField] private bool invertStartsWith;
        [SerializeField] private string startsWith;
        [SerializeField] private bool invertEndsWith;
        [SerializeField] private string endsWith;
        [SerializeField] private bool invertContains;
        [SerializeField] private string contains;

        [SerializeField] private GameObject keysMenuContainer;
        [SerializeField] private GameObject contentFieldContainer;
        [SerializeField] private CanvasGroup toggleGroup;
        [SerializeField] private Toggle localizeToggle;
        [SerializeField] private Dropdown keysMenu;
        [SerializeField] private InputField contentField;

        /// <summary>
        /// Filtered keys in the same order as the dropdown options, so a dropdown index maps
        /// straight to a key; null until InitTerms runs.
        /// </summary>
        private List<string> terms;
        private System.Action onChanged;

        protected override void Awake()
        {
            localizeToggle.onValueChanged.AddListener(SetLocalized);
            keysMenu.onValueChanged.AddListener(SetKey);
            contentField.onValueChanged.AddListener(SetContent);

            if (!useStringCategory)
            {
                InitTerms();
            }

            var isUserDev = UserManager.IsUserDev;

            // Runs after the listeners are added, but SetLocalized ignores the resulting event
            // because nothing is bound yet.
            localizeToggle.isOn = false;
            keysMenuContainer.SetActive(isUserDev);
            contentFieldContainer.SetActive(!isUserDev);
            toggleGroup.interactable = isUserDev;
            // Non-developers get the toggle hidden and unclickable, so they cannot switch to keys.
            toggleGroup.alpha = isUserDev ? 1 : 0;
        }

        private void InitTerms()
        {
            // Builds the list only once; later calls, including each UpdateMenu, reuse it even if
            // category has changed since.
            if (terms == null)
            {
                terms = new List<string>(ComponentSingleton<LanguageManager>.Instance.GetTermsByCategory(category));

                // Filter terms by start, end and contained phrases
                for (var i = terms.Count - 1; i >= 0; i--)
                {
                    // Walks backwards so RemoveAt only shifts entries that were already checked.
                    var check = terms[i];

                    // Check StartsWith invert flag and result
                    var startsWithResult = check.StartsWith(startsWith);
                    if (!startsWith.IsNullOrEmpty())
                    {
                        // A term is dropped when the match result equals the invert flag:
                        // startsWith "UI_" without invert keeps "UI_Play" and drops "Menu_Play",
                        // and with invert it does the reverse.
                        if (invertStartsWith && startsWithResult || !invertStartsWith && !startsWithResult)
                        {
                            terms.RemoveAt(i);
                            // continue stops a second failing filter from removing index i again,
                            // which would now hold a term that was already kept.
                            continue;
                        }
                    }

                    // Check EndsWith invert flag and result
                    var endsWithResult = check.EndsWith(endsWith);
                    if (!endsWith.IsNullOrEmpty())
                    {
                        if (invertEndsWith && endsWithResult || !invertEndsWith && !endsWithResult)
                        {
                            terms.RemoveAt(i);
                            continue;
                        }
                    }

                    // Check Contains invert flag and result
                    var containsResult = check.Contains(this.contains);
                    if (!this.contains.IsNullOrEmpty())
                    {
                        if (invertContains && containsResult || !invertContains && !containsResult)
                        {
                            terms.RemoveAt(i);
                        }
                    }
                }

                // Options are appended in the filtered order, which SetKey relies on when it
                // indexes terms.
                keysMenu.AddOptions(terms);
            }
        }

        /// <summary>
        /// Stores the reference and callback, stamps the menu's category onto the string, then
        /// refreshes the controls; the callback can also run during that refresh, because assigning
        /// control values can raise their change events.
        /// </summary>
        public void Bind(ref LocalizableString locString, System.Action onLocChanged = null)
        {
            onChanged = onLocChanged;
            localizable = locString;
            localizable.Category = category;
            UpdateMenu();
        }

        public void Unbind()
        {
            // Clears the binding before resetting the controls, so the events those resets raise
            // find localizable null and leave the old string untouched.
            onChanged = null;
            localizable = null;
            localizeToggle.isOn = true;
            keysMenu.value = 0;
            contentField.text = "";
            keysMenuContainer.SetActive(true);
            contentFieldContainer.SetActive(false);
        }

        private void UpdateMenu()
        {
            if (useStringCategory)
            {
                category = "Tutorials";
            }
            InitTerms();

            // Non-developers can only edit plain text, so the bound string is switched off
            // localization here, before the controls read it.
            if (!UserManager.IsUserDev)
            {
                localizable.Localize = false;
            }

            localizeToggle.isOn = localizable.Localize;
            // IndexOf yields -1 for a key not in the filtered list, so the index passes through
            // ClampIndex before becoming the dropdown value.
            keysMenu.value = terms.ClampIndex(terms.IndexOf(localizable.Key));
            contentField.text = localizable.Content;

            keysMenuContainer.SetActive(localizable.Localize);
            contentFieldContainer.SetActive(!localizable.Localize);
        }

        #region Event Handlers

        public void SetLocalized(bool localize)
        {
            if (localizable != null)
            {
                localizable.Localize = localize;
                UpdateMenu();

                // Force reevaluating current field
                if (localize)
                {
                    // Re-raises the newly visible control's event so its current value is written
                    // into Key or Content; that handler also calls onChanged, so the callback runs
                    // twice per toggle.
                    keysMenu.onValueChanged.Invoke(keysMenu.value);
                }
                else
                {
                    contentField.onValueChanged.Invoke(contentField.text);
                }

                if (onChanged != null)
                {
                    onChanged();
                }
            }
        }

        public void SetKey(int keyIndex)
        {
            if (localizable != null)
            {
                // keyIndex is a dropdown option index and picks the right key only while the
                // options and terms stay aligned.
                localizable.Key = terms[keyIndex];

                if (onChanged != null)
                {
                    onChanged();
                }
            }
        }

        public void SetContent(string content)
        {
            if (localizable != null)
            {
                localizable.Content = content;

                if (onChanged != null)
                {
                    onChanged();
                }
            }
        }

        #endregion
    }
}
