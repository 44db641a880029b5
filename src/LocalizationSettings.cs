/*
 * Holds the default and supported languages in an asset loaded from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationSettings : ScriptableObject
{
    private const string SETTINGS_FILENAME = "Lang/Settings";
    private const string SETTINGS_PATH = "Assets/Resources/Lang/Settings.asset";

	public SystemLanguage defaultLanguage = SystemLanguage.English;
	[Space]
    public List<SystemLanguage> languages = new List<SystemLanguage>();

    private static LocalizationSettings settings = null;

	/// <summary>
	/// Loads the asset on first use and caches it; if none is found the result is null and the next
	/// call tries again.
	/// </summary>
	public static LocalizationSettings GetSettings()
	{
		if (settings == null)
		{
			settings = Resources.Load<LocalizationSettings>(SETTINGS_FILENAME);
		}

		return settings;
	}
}
