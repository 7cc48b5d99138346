/*
 * Loads localized text lines from the "stringtable" asset supplied by LocalizationSystem into a
 * static list, and serves them by index, returning "Unknown" for indices past the end. switchLang
 * clears and refills that list, so init must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml.Serialization;

public class StringTable 
{
	protected static string[] m_stringTable;
	protected static List<string> m_Strings;
	
	public static void init()
	{
		m_Strings = new List<string>();
		
		TextAsset tableAsset =  LocalizationSystem.getStrTable("stringtable") as TextAsset;
		
		StringReader sr = new StringReader(tableAsset.text);
		string strLine = null;
		
		while (true)
		{
			strLine = sr.ReadLine();
			// The first null or empty line ends reading, so lines after a blank one are never
			// loaded and indices count only lines before it.
			if(strLine != null && strLine != string.Empty)
			{
				// A literal backslash-n becomes a newline before Trim, so a line ending in
				// backslash-n loses that newline again.
				strLine = strLine.Replace("\\n", "\n");
				strLine = strLine.Trim();
				m_Strings.Add(strLine);
			}
			else
				break;
		}
		sr.Dispose();
		Debug.Log("StringTable Count: " + m_Strings.Count);
	}
	
	public static string getString( int index )
	{
		if(m_Strings.Count  > index)
			return m_Strings[index];
		return "Unknown";
	}
	private static void resetCache()
	{
		m_Strings.Clear();
	}
	
	public static void switchLang()
	{
		resetCache();
		TextAsset tableAsset =  LocalizationSystem.getStrTable("stringtable") as TextAsset;
		
		StringReader sr = new StringReader(tableAsset.text);
		string strLine = null;
		
		while (true)
		{
			strLine = sr.ReadLine();
			if(strLine != null && strLine != string.Empty)
				m_Strings.Add(strLine.Replace("\\n", "\n").Trim());
			else
				break;
		}
		sr.Dispose();
		Debug.Log("StringTable Count: " + m_Strings.Count);
	}

	/// <summary>
	/// Constant indices into the loaded list, for use with getString.
	/// </summary>
	public static class RD_ENUM
	{
		public const int RD_NOT_ENOUGH_GOLD = 77;
		public const int FP_HOME_BTN = 259;
		public const int FP_PLAY_BTN = 261;
		public const int FP_ENR_COST = 282;
		public const int FP_ENR_ACTIVE = 283;
		public const int FP_ENR_PASSIVE = 284;
		public const int FP_SELECT_POWERUP = 285;
		public const int FP_ENR_NOTENOUGH_SPARK = 286;
	}
}
