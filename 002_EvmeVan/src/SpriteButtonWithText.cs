using UnityEngine;

// a sprite button with a text on it
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButtonWithText : SpriteButtonBasic
{
	public TextMesh m_textMesh;

	public void setTextStr(string _str)
	{
		m_textMesh.text = _str;
	}
}
