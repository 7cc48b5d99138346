using UnityEngine;

// a text button with a second text, its label (the spin button: label and price)
public class SpriteButtonWith2Text : SpriteButtonWithText
{
	public TextMesh m_labelMesh;

	public void setLabelStr(string _str)
	{
		m_labelMesh.text = _str;
	}
}
