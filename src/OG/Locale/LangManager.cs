/*
 * Loads one XML string table from Resources at Awake and answers lookups by id and language. The
 * chosen language is kept in prefs, and each change is broadcast through a static event.
 */
using System;
using System.Xml;
using UnityEngine;

namespace OG.Locale
{
    public class LangManager : MonoBehaviour
    {
        const string LANGUAGE_PREF = "language";

        public string langFile = "Lang/Strings";

        public static LangManager Instance { get; private set; }

        public static event Action<SystemLanguage> onLanguageChanged;

        public static LocalizationSettings Settings
        {
            get { return LocalizationSettings.GetSettings(); }
        }

        public static SystemLanguage CurrentLanguage
        {
            get
            {
                // With no saved choice, the device language is used if the settings list it;
                // otherwise the settings' default language is used.
                SystemLanguage first = Settings.languages.Contains(Application.systemLanguage) ? Application.systemLanguage : Settings.defaultLanguage;
                return (SystemLanguage)PlayerPrefs.GetInt(LANGUAGE_PREF, (int)first);
            }
            private set { PlayerPrefs.SetInt(LANGUAGE_PREF, (int)value); }
        }

        XmlDocument document;

        void Awake()
        {
            // Instance points to the manager that woke most recently.
            Instance = this;
            document = LangDocumentUtil.LoadFile(Resources.Load<TextAsset>(langFile));
        }

        public string Get(string id, SystemLanguage language)
        {
            return LangDocumentUtil.GetValueFrom(document, id, language);
        }

        public void ChangeLanguage(SystemLanguage language)
        {
            // The choice is saved before listeners run, so a handler reading CurrentLanguage sees
            // the new value.
            CurrentLanguage = language;
            if (onLanguageChanged != null)
            {
                onLanguageChanged(language);
            }
        }
    }
}
