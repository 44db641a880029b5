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
                SystemLanguage first = Settings.languages.Contains(Application.systemLanguage) ? Application.systemLanguage : Settings.defaultLanguage;
                return (SystemLanguage)PlayerPrefs.GetInt(LANGUAGE_PREF, (int)first);
            }
            private set { PlayerPrefs.SetInt(LANGUAGE_PREF, (int)value); }
        }

        XmlDocument document;

        void Awake()
        {
            Instance = this;
            TextAsset asset = Resources.Load<TextAsset>(langFile);
            document = asset ? LangDocumentUtil.LoadFile(asset) : null;
        }

        public string Get(string id, SystemLanguage language)
        {
            if (document == null)
            {
                return null;
            }
            return LangDocumentUtil.GetValueFrom(document, id, language) ?? LangDocumentUtil.GetValueFrom(document, id, Settings.defaultLanguage);
        }

        public void ChangeLanguage(SystemLanguage language)
        {
            CurrentLanguage = language;
            if (onLanguageChanged != null)
            {
                onLanguageChanged(language);
            }
        }
    }
}
