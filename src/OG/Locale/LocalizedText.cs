/*
 * A UI Text that replaces its contents with the string for its id in the current language, and
 * again whenever the language changes while it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OG.Locale
{
	[AddComponentMenu("UI/Localized Text")]
	public class LocalizedText : Text
	{
	    [Header("Localization")]
		public string id;

		public string TextID {
			get {
				return id;
			}
			set {
				id = value;
				ApplyLocalizedText();
			}
		}

		private void OnLanguageChanged(SystemLanguage newLanguage)
		{
			ApplyLocalizedText(newLanguage);
		}

		public void ApplyLocalizedText()
		{
			ApplyLocalizedText(LangManager.CurrentLanguage);
		}

		public void ApplyLocalizedText(SystemLanguage language)
		{
			// An empty id, a missing LangManager instance or a missing string leave the current
			// text in place.
			if (string.IsNullOrEmpty(id))
			{
				return;
			}

			string newText = null;

			if (LangManager.Instance)
			{
				newText = LangManager.Instance.Get(id, language);
			}

			if (newText != null)
			{
				text = newText;
			}
		}

		override protected void Start()
		{
			base.Start();
			ApplyLocalizedText();
		}

		override protected void OnEnable()
		{
			base.OnEnable();
			// Subscribing only while enabled keeps disabled components out of the static event.
			LangManager.onLanguageChanged += OnLanguageChanged;

			if (LangManager.Instance)
			{
				ApplyLocalizedText();
			}
		}

		override protected void OnDisable()
		{
			LangManager.onLanguageChanged -= OnLanguageChanged;
			base.OnDisable();
		}
	}
}
