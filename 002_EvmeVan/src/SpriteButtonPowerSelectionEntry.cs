using UnityEngine;

// a blitz power-up: its icon, its price and a mark while it is selected; a tap sends its PowerSelection
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButtonPowerSelectionEntry : SpriteButtonBasic
{
	public PowerSelection m_powerSelectionId;
	public TextMesh m_textMesh;
	public GameObject m_selectedMark;

	public void setTextureByName(string _name)
	{
		setSpriteByName(_name, false);
	}

	public void setText(string _str)
	{
		m_textMesh.text = _str;
	}

	public void setSelected(bool _selected)
	{
		m_selectedMark.SetActive(_selected);
	}

	protected override void onClicked()
	{
		sendMessageWithValue(m_powerSelectionId);
	}
}
