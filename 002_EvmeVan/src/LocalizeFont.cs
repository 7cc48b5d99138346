/*
 * Applies a per-language font, font size, line spacing and vertical offset to this object's
 * TextMesh. Awake records the starting local position and registers onChangeLanguage with
 * FontSystem, and OnDestroy unregisters it. Start applies the font once unless m_doItOnceOnly is
 * set; in that case the font changes only through the language callback.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(TextMesh))]
public class LocalizeFont : MonoBehaviour
{
	[System.Serializable]
	public class FontProperties
	{
		public LocalizationSystem.Languages m_language;
		public int m_fontSize;
		public float m_yOffset;
		public float m_lineSpacing = 1f;
	}
	
	public GlobalDefination.FontDefination m_defination;
	public bool m_doItOnceOnly;
	
	private TextMesh m_textMesh = null;
	private Transform m_transform = null;
	private Vector3 m_oriPosition;
	FontSettings.FontDict fontSettings;
	public List<FontProperties> m_fontProperties;
	
	void Awake()
	{
		m_textMesh = GetComponent<TextMesh>();		
		// The offset in changeFont is added to this stored position, so repeated language changes
		// don't pile up offsets.
		m_oriPosition = gameObject.transform.localPosition;
		FontSystem.getInstance().registerCallback(onChangeLanguage);
	}
	
	void Start()
	{
		if(m_doItOnceOnly)
			return;
		
		if(m_fontProperties.Count==0)
			Debug.Log("GameObject: " + gameObject.name + " did not initialize size text mesh.");
		
		changeFont(FontSystem.getInstance().getFont(m_defination));
	}
	
	void changeFont(Font font)
	{		       
		m_textMesh.font = font;
        m_textMesh.GetComponent<Renderer>().sharedMaterial = font.material;
		
		FontProperties curSetting = GetFontProperties();
		
		// With no entry for the current language, only the font and material change; size, spacing
		// and position stay as they were.
		if(curSetting != null)
		{
			m_textMesh.fontSize = curSetting.m_fontSize;
			m_textMesh.lineSpacing = curSetting.m_lineSpacing;
			gameObject.transform.localPosition = m_oriPosition + Vector3.up * curSetting.m_yOffset;						
		}
	}
	
	FontProperties GetFontProperties()
	{
		for(int i=0; i<m_fontProperties.Count; i++)
		{
			// The first entry whose language matches wins, so later duplicates are ignored.
			if(m_fontProperties[i].m_language == LocalizationSystem.getCurrentLanguage())
				return m_fontProperties[i];
		}
		
		return null;
	}
	
	public void onChangeLanguage()
	{
		if(m_textMesh != null)
			changeFont(FontSystem.getInstance().getFont(m_defination));
	}
	
	void OnDestroy()
	{
		FontSystem.getInstance().unRegisterCallback(onChangeLanguage);
	}
}
