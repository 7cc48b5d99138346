/*
 * Pointer events recolor the renderer through showLook, which takes its color from the shared
 * flags in getLookColor, and a release sends onClicked only while isClickable holds. Subclasses
 * override onClicked to send a value with sendMessageWithValue, or getLookColor to add a look.
 */
using System;
using UnityEngine;

// a button drawn by its renderer: available (clickable or not, no look), enabled, disabled (grey) or dimmed (half seen),
// darker while the pointer is on it
public class SpriteButtonBasic : ButtonBasic
{
	protected static readonly Color PRESSED_COLOR = new Color(0.7f, 0.7f, 0.7f, 1f);
	protected static readonly Color DISABLED_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);
	protected static readonly Color DIM_COLOR = new Color(1f, 1f, 1f, 0.5f);

	[NonSerialized]
	public Transform m_transform;
	[NonSerialized]
	public Renderer m_renderer;

	protected bool m_isAvailable = true;
	protected bool m_isEnabled = true;
	protected bool m_isDim = false;
	protected bool m_noMouseOver = false;

	protected virtual void Awake()
	{
		m_transform = transform;
		m_renderer = GetComponent<Renderer>();
	}

	public bool isClickable
	{
		get { return m_isAvailable && m_isEnabled; }
	}

	public void setAvailable(bool _available)
	{
		m_isAvailable = _available;
	}

	public void setButtonEnabled()
	{
		m_isEnabled = true;
		m_isDim = false;
		showLook(false);
	}

	public void setButtonDisabled()
	{
		m_isEnabled = false;
		m_isDim = false;
		showLook(false);
	}

	public void setButtonEnabledDim(bool _enabled)
	{
		m_isEnabled = _enabled;
		// disabling this way also dims the button; enabling clears the dim.
		m_isDim = !_enabled;
		showLook(false);
	}

	public void setButtonNoMouseOver()
	{
		m_noMouseOver = true;
	}

	public override void onMouseDown()
	{
		showLook(true);
	}

	public override void onMouseUp()
	{
		showLook(false);
		// the look is always restored, but the click only goes out while both available and
		// enabled, so a dimmed button stays silent too.
		if (isClickable)
			onClicked();
	}

	public override void onMouseEnter()
	{
		showLook(true);
	}

	public override void onMouseExit()
	{
		showLook(false);
	}

	// sends the message; the buttons that carry a value send it with the message
	protected virtual void onClicked()
	{
		// the default click falls to ButtonBasic's own release handling, which this class's
		// onMouseUp overrides.
		base.onMouseUp();
	}

	protected void sendMessageWithValue(object _value)
	{
		// nothing is sent and no sound plays without a receiver or with NONE; the action's name is
		// the method called on messagee.
		if (messagee != null && message != GlobalDefination.ControllerAction.NONE)
		{
			messagee.SendMessage(message.ToString(), _value);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUTTON);
		}
	}

	protected void showLook(bool _pointerOn)
	{
		if (m_renderer != null)
			m_renderer.material.color = getLookColor(_pointerOn);
	}

	protected virtual Color getLookColor(bool _pointerOn)
	{
		// dim is checked before disabled, so a dimmed button is half transparent, not grey.
		if (m_isDim)
			return DIM_COLOR;
		if (!m_isEnabled)
			return DISABLED_COLOR;
		if (_pointerOn && m_isAvailable && !m_noMouseOver)
			return PRESSED_COLOR;
		return Color.white;
	}

	protected void setSpriteByName(string _name, bool _isLocalized)
	{
		((SpriteRenderer)m_renderer).sprite = Util.getSpriteByName(_name, _isLocalized);
	}
}
