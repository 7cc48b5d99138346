using System.Collections;
using UnityEngine;

// the gold booster offer at the end of a game: its art (with words, so localized), the bonus gold as its text,
// greyed once the booster is owned, and a shake to draw the eye
public class SpriteButtonEndGoldBooster : SpriteButtonWithText
{
	protected const float SHAKE_DISTANCE = 5f;

	public string m_goldBoosterSpriteName;

	public void setGoldBoosterSprite()
	{
		setSpriteByName(m_goldBoosterSpriteName, true);
	}

	public void setButtonEnabled(bool _enabled)
	{
		if (_enabled)
			setButtonEnabled();
		else
			setButtonDisabled();
	}

	public void startShaking(float _delay, float _time)
	{
		StartCoroutine(shaking(_delay, _time));
	}

	protected IEnumerator shaking(float _delay, float _time)
	{
		yield return new WaitForSeconds(_delay);
		Vector3 position = m_transform.localPosition;
		float endTime = Time.time + _time;
		while (Time.time < endTime)
		{
			m_transform.localPosition = position + new Vector3(Random.Range(-SHAKE_DISTANCE, SHAKE_DISTANCE), Random.Range(-SHAKE_DISTANCE, SHAKE_DISTANCE), 0f);
			yield return null;
		}
		m_transform.localPosition = position;
	}
}
