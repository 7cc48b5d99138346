using UnityEngine;

// an on/off button (sound, music, sign-in): shows the on or the off sprite; its handler flips the setting
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButtonToggle : SpriteButtonBasic
{
	public string m_onSpriteName;
	public string m_offSpriteName;

	public void setTexture(bool _on)
	{
		setSpriteByName(_on ? m_onSpriteName : m_offSpriteName, false);
	}
}
