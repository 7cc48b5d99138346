using UnityEngine;

// a language in the language pop-up: a tap sends the button itself
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButtonLanguage : SpriteButtonBasic
{
	public LocalizationSystem.Languages m_correspondingId;

	protected override void onClicked()
	{
		sendMessageWithValue(this);
	}
}
