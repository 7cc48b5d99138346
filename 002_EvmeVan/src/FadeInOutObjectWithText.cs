/*
 * Extends FadeInOutObject with a TextMesh label whose color reset() restores to opaque white.
 */
using UnityEngine;

public class FadeInOutObjectWithText : FadeInOutObject {
	public TextMesh m_textStr;

	public void setTextStr(string _str)
	{
		m_textStr.text = _str;
	}

	override public void reset ()
	{
		m_textStr.gameObject.GetComponent<Renderer> ().material.color = Color.white;

		base.reset ();
	}
}
