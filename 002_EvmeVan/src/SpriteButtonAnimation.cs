using UnityEngine;

// the golden alien (fairy) button: when refused it flies off the screen and hides, ready to come back where it was
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButtonAnimation : SpriteButtonBasic
{
	protected static readonly Vector3 FLY_AWAY_OFFSET = new Vector3(0f, 1000f, 0f);
	protected const float FLY_AWAY_TIME = 1f;

	protected Vector3 m_startPosition;

	public void setFlyAway()
	{
		m_isAvailable = false;
		m_startPosition = m_transform.position;
		iTween.MoveTo(gameObject, iTween.Hash("position", m_startPosition + FLY_AWAY_OFFSET, "time", FLY_AWAY_TIME, "easeType", iTween.EaseType.easeInQuad, "oncomplete", "onFlyAwayDone"));
	}

	private void onFlyAwayDone()
	{
		gameObject.SetActive(false);
		m_transform.position = m_startPosition;
		m_isAvailable = true;
	}
}
