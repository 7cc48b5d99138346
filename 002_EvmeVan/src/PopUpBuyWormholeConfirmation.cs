/*
 * Confirmation pop-up for a purchase that shows two text lines plus gold and energy amounts;
 * setTextMessage writes the amounts as plain integers.
 */
using UnityEngine;

public class PopUpBuyWormholeConfirmation : PopUpConfirmation {
	public TextMesh m_popTextLine2;
	public TextMesh m_goldText;
	public TextMesh m_energyText;
	
	public void setTextMessage(string _popText,  string _popTextLine2, int _goldAmount, int _energyAmount ) {
		m_textMesh.text = _popText;
		m_popTextLine2.text = _popTextLine2;
		m_goldText.text = _goldAmount.ToString();
		m_energyText.text = _energyAmount.ToString();		
	}	
}
