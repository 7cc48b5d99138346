using UnityEngine;

// a tab with a text: shows the selected or the unselected sprite
public class SpriteButtonTab : SpriteButtonWithText
{
	public string m_selectedSpriteName;
	public string m_unselectedSpriteName;

	protected bool m_isSelected = false;

	public void setTexture(bool _selected)
	{
		m_isSelected = _selected;
		updateTexture();
	}

	public void updateTexture()
	{
		setSpriteByName(m_isSelected ? m_selectedSpriteName : m_unselectedSpriteName, false);
	}
}
