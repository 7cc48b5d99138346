using UnityEngine;

// a mode button that fades out while its mode is locked; a tap still sends, so the handler can tell why it is locked
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButtonFadeInOut : SpriteButtonBasic
{
	protected bool m_isDisable = false;

	public bool isDisable
	{
		get { return m_isDisable; }
	}

	public void disableButtonFunc()
	{
		m_isDisable = true;
		showLook(false);
	}

	public void enableButtonFunc()
	{
		m_isDisable = false;
		showLook(false);
	}

	protected override Color getLookColor(bool _pointerOn)
	{
		if (m_isDisable)
			return DIM_COLOR;
		return base.getLookColor(_pointerOn);
	}
}
