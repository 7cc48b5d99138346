/*
 * Runs a tutorial prompt pop with a message, a continue button, an optional attached object and
 * callbacks. Awake captures the starting layout, and each readyThePop restores it, destroys the
 * previous attachment and clears both callbacks. The setters then adjust the layout for one
 * showing. A continue click runs the callback and closes the pop.
 */
using UnityEngine;

public class PopUpTutorialSmallPrompt : PopUpBase
{
	protected Sprite m_oriBg;

	protected GlobalDefination.onVoidFunction m_callback;

	protected GlobalDefination.onVoidFunction m_onAppearingCallback;

	protected GameObject m_attachment;

	public TextMesh m_textMesh;

	public Vector3 m_textPos;

	public SpriteButtonWithText m_btnDone;

	protected Vector3 m_btnDoneOriPos;

	/// <summary>
	/// The positions and background saved here are what readyThePop restores, because several
	/// setters shift the layout with +=.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_textPos = m_textMesh.transform.localPosition;
		m_oriBg = m_popBgRenderer.sprite;
		m_btnDoneOriPos = m_btnDone.transform.localPosition;
	}

	public override void readyThePop()
	{
		base.readyThePop();
		if (m_attachment != null)
		{
			Object.Destroy(m_attachment);
			m_attachment = null;
		}
		changePopUpBg(m_oriBg);
		m_btnDone.setTextStr(StringTable.getString(264).ToUpper());
		m_btnDone.gameObject.SetActive(true);
		m_btnDone.m_transform.localPosition = m_btnDoneOriPos;
		m_textMesh.transform.localPosition = m_textPos;
		m_callback = null;
		m_onAppearingCallback = null;
	}

	public void setTheCallback(GlobalDefination.onVoidFunction _callback)
	{
		m_callback = _callback;
	}

	public void setAppearingCallback(GlobalDefination.onVoidFunction _callback)
	{
		m_onAppearingCallback = _callback;
	}

	/// <summary>
	/// Clicks are ignored while the pop animates; the callback runs before the pop closes.
	/// </summary>
	protected void onTutorialContinueClick()
	{
		if (!m_isAnimating)
		{
			if (m_callback != null)
			{
				m_callback();
			}
			closeThePop();
		}
	}

	public void setTextMessage(string _str)
	{
		if (m_textMesh != null)
		{
			m_textMesh.text = _str;
		}
	}

	public void setPos(Vector3 _pos)
	{
		m_transform.position = _pos;
	}

	public void rePositionContinueButton()
	{
		// Centres the button horizontally and places it 10 units above the bottom edge of the
		// background. For a background 300 high and a button 60 high, y = -150 + 30 + 10 = -110.
		m_btnDone.m_transform.position = new Vector3(0f, 0f - m_popBgSize.y / 2f + m_btnDone.m_renderer.bounds.size.y / 2f + 10f, -1f);
	}

	public void destroyContinueButton()
	{
		m_btnDone.gameObject.SetActive(false);
	}

	public void setMsgOffsetPos(Vector3 _vec)
	{
		m_textMesh.gameObject.transform.localPosition += _vec;
	}

	public void setbgScale(Vector3 _vec)
	{
		m_popBg.transform.localScale = _vec;
	}

	public void setContinueButtonOffset(Vector3 _vec)
	{
		m_btnDone.m_transform.localPosition += _vec;
	}

	/// <summary>
	/// The appearing callback runs only once and is cleared before the base handler continues.
	/// </summary>
	protected override void onAppearingDone()
	{
		if (m_onAppearingCallback != null)
		{
			m_onAppearingCallback();
			m_onAppearingCallback = null;
		}
		base.onAppearingDone();
	}

	public void changePopUpBg(Texture2D _tex)
	{
		m_popBg.GetComponent<Renderer>().material.mainTexture = _tex;
	}

	/// <summary>
	/// Only this overload updates m_popBgSize, which rePositionContinueButton reads.
	/// </summary>
	public void changePopUpBg(Sprite _tex)
	{
		m_popBgRenderer.sprite = _tex;
		m_popBgSize = _tex.bounds.size;
	}

	/// <summary>
	/// The attachment is parented to the pop and destroyed by the next readyThePop.
	/// </summary>
	public void setAttachment(GameObject _attachment, Vector3 _pos)
	{
		m_attachment = _attachment;
		m_attachment.transform.parent = m_transform;
		m_attachment.transform.localPosition = _pos;
	}
}
