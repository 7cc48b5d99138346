/*
 * Credits pop-up; after the confirmation reset it relabels Yes with the OK string and formats
 * string 127 with the version name.
 */
using UnityEngine;

public class PopUpCredit : PopUpConfirmation {
	public override void readyThePop() {
		base.readyThePop();
		
		// set button str
		m_btnYes.setTextStr(StringTable.getString(StringTableKey.OK));
		
		// set credit string
		setTextMessage(string.Format(StringTable.getString(127), GameSystem.getInstance().m_versionName));
	}
}
