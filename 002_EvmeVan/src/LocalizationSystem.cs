/*
 * Holds the current language in a static field, restored from PlayerPrefs by init and written back
 * by switchLanguage. The remaining methods load assets from Resources by name.
 */
using UnityEngine;

public static class LocalizationSystem
{
	public enum Languages
	{
		ENGLISH
	}

	private const string PREFS_LANGUAGE = "hLang";
	private static Languages m_currentLanguage = Languages.ENGLISH;

	public static void init()
	{
		// A saved name that doesn't parse leaves the out value at the enum default, which is
		// ENGLISH (0).
		System.Enum.TryParse(PlayerPrefs.GetString(PREFS_LANGUAGE, Languages.ENGLISH.ToString()), out m_currentLanguage);
	}

	public static Languages getCurrentLanguage()
	{
		return m_currentLanguage;
	}

	public static void switchLanguage(Languages _language)
	{
		m_currentLanguage = _language;
		PlayerPrefs.SetString(PREFS_LANGUAGE, _language.ToString());
		// Saves at once, so the choice survives a crash before the next automatic save.
		PlayerPrefs.Save();
	}

	public static Object getStrTable(string _name)
	{
		return Resources.Load(_name);
	}

	public static GameObject getAssetPrefab(string _name)
	{
		GameObject prefab = Resources.Load(_name) as GameObject;
		// A missing asset, or one that is not a GameObject, gives null instead of an instance.
		if (prefab == null)
			return null;
		return Object.Instantiate(prefab);
	}
}
