using UnityEngine;

// the help page: sends one message on press, one when the pointer leaves it and its message on release,
// so the pop-up can turn the page by the side held; the pop-up plays the sound when the page turns
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButtonHelpPage : SpriteButtonBasic
{
	public GlobalDefination.ControllerAction m_downMessage;
	public GlobalDefination.ControllerAction m_exitMessage;

	public void setSprite(string _name)
	{
		setSpriteByName(_name, false);
	}

	public override void onMouseDown()
	{
		sendPageMessage(m_downMessage);
	}

	public override void onMouseUp()
	{
		sendPageMessage(message);
	}

	public override void onMouseEnter()
	{
	}

	public override void onMouseExit()
	{
		sendPageMessage(m_exitMessage);
	}

	protected void sendPageMessage(GlobalDefination.ControllerAction _message)
	{
		if (isClickable && messagee != null && _message != GlobalDefination.ControllerAction.NONE)
			messagee.SendMessage(_message.ToString());
	}
}
