/*
 * Tests lookups in the string table by key, by enum and by plain number, and checks that switching
 * language reloads the table and restyles fonts through the FontSystem callbacks.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StringsTests
{
	/// <summary>
	/// Subclasses StringTable only to reach m_Strings and empty it.
	/// </summary>
	class TableProbe : StringTable
	{
		public static void clear() { m_Strings.Clear(); }
	}

	public StringsTests()
	{
		EngineLoop.Reset();
		// Each test instance gets its own temporary data folder.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "evmevan-strings-" + System.Guid.NewGuid().ToString("N"));
		LocalizationSystem.init();
		FontSystem.getInstance().init();
		StringTable.init();
	}

	[Fact]
	public void ShippedTableGivesTheCallersTexts()
	{
		Assert.Equal("OK", StringTable.getString(StringTableKey.OK));
		Assert.Equal("High Scores", StringTable.getString(StringTableKey.HIGHSCORES));
		Assert.Equal("Not enough sparks", StringTable.getString(StringTable.RD_ENUM.FP_ENR_NOTENOUGH_SPARK));
		Assert.Equal("Home", StringTable.getString(StringTable.RD_ENUM.FP_HOME_BTN));
		Assert.Equal("Cancel", StringTable.getString(263));
		// The looked-up text fills its placeholder with 3, giving "Level 3".
		Assert.Equal("Level 3", string.Format(StringTable.getString(StringTableKey.POP_MAXALIEN_LEVEL), 3));
		Assert.Equal("Out of energy! Spend 5000 gold for 50 more energy?", string.Format(StringTable.getString(225), 5000, 50));
		Assert.Equal("Unknown", StringTable.getString(325));
	}

	[Fact]
	public void SwitchingLanguageReloadsTableAndRestylesFonts()
	{
		GameObject go = new GameObject("label");
		TextMesh textMesh = go.AddComponent<TextMesh>();
		go.AddComponent<MeshRenderer>();
		LocalizeFont localizeFont = go.AddComponent<LocalizeFont>();
		localizeFont.m_fontProperties = new List<LocalizeFont.FontProperties> { new LocalizeFont.FontProperties { m_language = LocalizationSystem.Languages.ENGLISH, m_fontSize = 30, m_yOffset = 5f } };
		int calls = 0;
		GlobalDefination.onVoidFunction counter = () => calls++;
		FontSystem.getInstance().registerCallback(counter);
		// One tick lets LocalizeFont apply the system's font to the TextMesh.
		EngineLoop.Tick();
		Assert.Same(FontSystem.getInstance().getFont(localizeFont.m_defination), textMesh.font);

		TableProbe.clear();
		// With the table emptied, a lookup falls back to "Unknown".
		Assert.Equal("Unknown", StringTable.getString(49));
		LocalizationSystem.switchLanguage(LocalizationSystem.Languages.ENGLISH);
		StringTable.switchLang();
		// Zeroed so the later check proves invokeFontChange set the size back to 30.
		textMesh.fontSize = 0;
		FontSystem.getInstance().invokeFontChange();
		FontSystem.getInstance().unRegisterCallback(counter);

		Assert.Equal("OK", StringTable.getString(49));
		// The counter ran once, for the single invokeFontChange.
		Assert.Equal(1, calls);
		Assert.Equal(30, textMesh.fontSize);
		Assert.Equal(5f, go.transform.localPosition.y);	// the offset is applied once, however often the language changes
		Assert.Equal("ENGLISH", PlayerPrefs.GetString("hLang"));
		Object.DestroyImmediate(go);
	}
}
