/*
 * Info pop-up with a title, a message and a continue button. readyThePop labels the button from
 * string 264 before the base reset, and each setTextMessage fills only the text meshes that are
 * assigned.
 */
using UnityEngine;

public class PopUpBoostInfo : PopUpBase {
	
	//Comp
	public TextMesh m_txtTitle;
	public TextMesh m_txtMessage;
	public SpriteButtonWithText m_continueButton;
	
	//********** pop base **********//
	public override void readyThePop() {
		m_continueButton.setTextStr(StringTable.getString(264).ToUpper());
		
		base.readyThePop();
	}
	
	public void setTextMessage(string _msg) {
		if(m_txtMessage != null) m_txtMessage.text = _msg;
	}
	public void setTextMessage(string _title, string _msg) {
		if(m_txtTitle != null) m_txtTitle.text = _title;
		if(m_txtMessage != null) m_txtMessage.text = _msg;
	}
}
