using UnityEngine;

// a stamp: drops from a bigger scale onto its own, and sounds when it lands
public class SpriteStampingEffect : MonoBehaviour
{
	protected Vector3 m_oriScale;
	protected Audio m_sfx;

	void Awake()
	{
		m_oriScale = transform.localScale;
	}

	public void startAnimate(float _delay, float _time, float _fromScale, Audio _sfx)
	{
		m_sfx = _sfx;
		iTween.Stop(gameObject);
		transform.localScale = m_oriScale * _fromScale;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", m_oriScale, "time", _time, "delay", _delay, "easeType", iTween.EaseType.easeInQuad, "oncomplete", "onStamped"));
	}

	protected void onStamped()
	{
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(m_sfx);
	}
}
