using UnityEngine;

// a Unity sprite shown by name; m_spriteName is the one it shows
[RequireComponent(typeof(SpriteRenderer))]
public class BasicUnitySpriteSetup : MonoBehaviour
{
	public string m_spriteName;

	public void setSprite(string _name, bool _isLocalized = false)
	{
		m_spriteName = _name;
		setSprite(Util.getSpriteByName(_name, _isLocalized));
	}

	public void setSprite(Sprite _sprite)
	{
		GetComponent<SpriteRenderer>().sprite = _sprite;
	}
}
