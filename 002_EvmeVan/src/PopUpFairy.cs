/*
 * Shows a fairy offer of gold or sparks in one of two modes: a yes/no confirmation whose answer
 * goes to a bool callback, or a single claim button whose callback becomes the base close
 * callback. The confirmation callback fires at most once and is cleared after use, and closing in
 * confirmation mode without an answer reports false.
 */
using System;
using UnityEngine;

public class PopUpFairy : PopUpBase
{
	public SpriteRenderer m_picRenderer;

	public TextMesh m_textMesh;

	public SpriteButtonWithText m_btnYes;

	public SpriteButtonWithText m_btnNo;

	public SpriteButtonWithText m_btnClaim;

	public Sprite m_spriteSpark;

	public Sprite m_spriteGold;

	/// <summary>
	/// True in claim mode, where closeThePop leaves the confirmation callback untouched.
	/// </summary>
	protected bool m_isClaim;

	protected GlobalDefination.onBoolFunction m_onConfirmationCallback;

	public override void readyThePop()
	{
		if (m_btnYes != null)
		{
			m_btnYes.setTextStr(StringTable.getString(316));
		}
		if (m_btnNo != null)
		{
			// English text is uppercased; other languages keep their case.
			if (LocalizationSystem.getCurrentLanguage() == LocalizationSystem.Languages.ENGLISH)
			{
				m_btnNo.setTextStr(StringTable.getString(130).ToUpper());
			}
			else
			{
				m_btnNo.setTextStr(StringTable.getString(130));
			}
		}
		if (m_btnClaim != null)
		{
			m_btnClaim.setTextStr(StringTable.getString(319));
		}
		m_isClaim = false;
		m_onConfirmationCallback = null;
		base.readyThePop();
	}

	public void setPopUpContent(bool _isGold, int _amount)
	{
		if (_isGold)
		{
			if (LocalizationSystem.getCurrentLanguage() == LocalizationSystem.Languages.ENGLISH)
			{
				// Text is a prefix, the amount with group separators, then a unit string; gold
				// shows the gold sprite, otherwise the spark sprite.
				m_textMesh.text = string.Format("{0} {1} {2}", StringTable.getString(320), _amount.ToString("N0"), StringTable.getString(275).ToUpper());
			}
			else
			{
				m_textMesh.text = string.Format("{0} {1} {2}", StringTable.getString(320), _amount.ToString("N0"), StringTable.getString(275));
			}
			m_picRenderer.sprite = m_spriteGold;
		}
		else
		{
			m_textMesh.text = string.Format("{0} {1} {2}", StringTable.getString(320), _amount.ToString("N0"), StringTable.getString(321));
			m_picRenderer.sprite = m_spriteSpark;
		}
	}

	public void setFairyPopUp(GlobalDefination.onBoolFunction _callback)
	{
		m_isClaim = false;
		m_btnYes.gameObject.SetActive(true);
		m_btnNo.gameObject.SetActive(true);
		m_btnClaim.gameObject.SetActive(false);
		m_onConfirmationCallback = _callback;
		// Clears any close callback left from a claim showing so it does not run when this
		// confirmation closes.
		setCloseCallback(null);
	}

	public void setClaimPopUp(GlobalDefination.onVoidFunction _callback)
	{
		m_isClaim = true;
		m_btnYes.gameObject.SetActive(false);
		m_btnNo.gameObject.SetActive(false);
		m_btnClaim.gameObject.SetActive(true);
		setCloseCallback(_callback);
	}

	private void onConfirmationYes()
	{
		// Yes does not close the pop-up; clearing the callback keeps a later close from also
		// reporting false.
		if (m_onConfirmationCallback != null)
		{
			m_onConfirmationCallback(true);
			m_onConfirmationCallback = null;
		}
	}

	private void onConfirmationNo()
	{
		if (m_onConfirmationCallback != null)
		{
			m_onConfirmationCallback(false);
			m_onConfirmationCallback = null;
			closeThePop();
		}
	}

	public override void closeThePop()
	{
		if (!m_isClaim && m_onConfirmationCallback != null)
		{
			m_onConfirmationCallback(false);
			m_onConfirmationCallback = null;
		}
		base.closeThePop();
	}
}
