/*
 * Keeps a Dropdown in step with the LangManager settings list. On enable it selects the current
 * language's index, or the first entry when that language is not listed. Each later pick asks the
 * assigned LangManager to switch to the language at that index.
 */
using UnityEngine;
using UnityEngine.UI;
using OG.Locale;

[RequireComponent(typeof(Dropdown))]
public class LanguageDropDown : MonoBehaviour
{
    public LangManager langManager;

    private Dropdown dropdown;

    private void OnEnable()
    {
        dropdown = GetComponent<Dropdown>();
        // The value is set before the listener is added, so this initial selection does not
        // trigger a language change.
        dropdown.value = LangManager.Settings.languages.Contains(LangManager.CurrentLanguage) ? LangManager.Settings.languages.IndexOf(LangManager.CurrentLanguage) : 0;
        dropdown.onValueChanged.AddListener(OnLanguageChanged);
    }

    private void OnLanguageChanged(int value)
    {
        if (langManager)
        {
            langManager.ChangeLanguage(LangManager.Settings.languages[value]);
        }
    }

    private void OnDisable()
    {
        dropdown.onValueChanged.RemoveListener(OnLanguageChanged);
    }
}
