/*
 * Toggles the picture object on or off and writes both text meshes in one call; all three
 * references must be assigned first.
 */
using UnityEngine;

// a picture with two texts beside it
public class UiWithDoubleText : MonoBehaviour
{
	public GameObject m_picture;
	public TextMesh m_textStr1;
	public TextMesh m_textStr2;

	public void setPictureEnable(bool _enable)
	{
		m_picture.SetActive(_enable);
	}

	public void setTextStr(string _str1, string _str2)
	{
		m_textStr1.text = _str1;
		m_textStr2.text = _str2;
	}
}
