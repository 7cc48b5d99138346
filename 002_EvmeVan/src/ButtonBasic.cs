/*
 * Turns a press and release on the collider into a SendMessage call with the handler name in
 * message, sent to messagee, plus a button sound. The other mouse hooks are empty virtuals for
 * subclasses.
 */
using UnityEngine;

// a tap on the button's collider sends its message (a handler name) to its messagee
[RequireComponent(typeof(BoxCollider))]
public class ButtonBasic : MonoBehaviour
{
	public GlobalDefination.ControllerAction message;
	public GameObject messagee;

	private void OnMouseDown()
	{
		onMouseDown();
	}

	private void OnMouseUpAsButton()
	{
		onMouseUp();
	}

	private void OnMouseEnter()
	{
		onMouseEnter();
	}

	private void OnMouseExit()
	{
		onMouseExit();
	}

	public virtual void onMouseDown()
	{
	}

	public virtual void onMouseUp()
	{
		// Nothing is sent and no sound plays when there is no target or the action is NONE.
		if (messagee != null && message != GlobalDefination.ControllerAction.NONE)
		{
			messagee.SendMessage(message.ToString());
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUTTON);
		}
	}

	public virtual void onMouseEnter()
	{
	}

	public virtual void onMouseExit()
	{
	}
}
