/*
 * Yes/no or OK pop-up that reports the answer through an onConfirm callback set with
 * setTheCallback. readyThePop labels whichever buttons are assigned, re-enables No and clears the
 * callback. Yes and No both pass their answer to the callback and then close.
 */
using UnityEngine;

public class PopUpConfirmation : PopUpBase {

	
	//---------- protected variables ----------//
	//********** protected variables **********//
	protected onConfirm m_callback;
	
	
	
	//---------- public variables ----------//
	//********** public variables **********//
	public TextMesh m_textMesh;
	public SpriteButtonWithText m_btnYes;
	public SpriteButtonWithText m_btnNo;
	public SpriteButtonWithText m_btnOk;
	
	
	
	//---------- functions ----------//
	//********** mono overwrite **********//
	public override void readyThePop() {
		if(m_btnYes != null) m_btnYes.setTextStr(StringTable.getString(80).ToUpper());
		if(m_btnNo != null) m_btnNo.setTextStr(StringTable.getString(81).ToUpper());
		if(m_btnOk != null) m_btnOk.setTextStr(StringTable.getString(StringTableKey.OK).ToUpper());
		base.readyThePop();
		if(m_btnNo != null) m_btnNo.setAvailable(true);
		// Cleared after the base reset, so a callback from a previous use never fires.
		m_callback = null;
	}
	
	
	//----- public -----//
	//********** tool **********//
	public void setTheCallback(onConfirm _callback) {
		m_callback = _callback;
	}

	//********** button callback **********//
	protected void onConfirmationYes() {
		// closeThePop sets m_isAnimating through destroyThePop, so a second tap during the exit
		// cannot fire the callback again.
		if(m_isAnimating) return;
		
		if(m_callback != null) m_callback(true);

		closeThePop();
	}
	
	protected void onConfirmationNo() {
		if(m_isAnimating) return;
		
		if(m_callback != null) m_callback(false);
		
		closeThePop();
	}
	
	public override void onBackPressed()
	{
		// Back answers No only when there is no No button or it is clickable.
		if(m_btnNo == null || m_btnNo.isClickable) onConfirmationNo();
	}
	//********** end **********//


	public void setTextMessage(string _str) {
		if(m_textMesh != null) m_textMesh.text = _str;
	}

	public void disableNoButton() {
		// Assumes m_btnNo is assigned, unlike readyThePop, which checks it for null.
		m_btnNo.setAvailable(false);
	}
	
	public Vector3 getYesBtnLocation() {
		return m_btnYes.m_transform.position;
	}
}
