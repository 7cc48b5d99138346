/*
 * Runs a fade loop on this GameObject with iTween. startAnimate stores the callbacks and timings
 * and fades in from alpha 0; onFadeIn holds for the stay time and then fades out; onFadeOut either
 * resets a one-time object or fades back to alpha 1 and repeats. iTween calls both handlers by
 * name on this object when each tween ends, so renaming them breaks the chain.
 */
using UnityEngine;

public class FadeInOutObject : MonoBehaviour
{
	protected GlobalDefination.onVoidFunction m_onFadeInDone;
	protected GlobalDefination.onVoidFunction m_onFadeOutDone;
	protected float m_fadeInTime;
	protected float m_stayTime;
	protected float m_fadeOutTime;
	protected bool m_isOneTime;

	public void startAnimate(GlobalDefination.onVoidFunction _onFadeInDone, GlobalDefination.onVoidFunction _onFadeOutDone, float _fadeInTime, float _stayTime, float _fadeOutTime, bool _isOneTime)
	{
		m_onFadeInDone = _onFadeInDone;
		m_onFadeOutDone = _onFadeOutDone;
		m_fadeInTime = _fadeInTime;
		m_stayTime = _stayTime;
		m_fadeOutTime = _fadeOutTime;
		m_isOneTime = _isOneTime;
		iTween.FadeFrom(gameObject, iTween.Hash("alpha", 0f, "time", m_fadeInTime, "oncomplete", "onFadeIn"));
	}

	protected void onFadeIn()
	{
		if (m_onFadeInDone != null)
			m_onFadeInDone();
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", m_fadeOutTime, "delay", m_stayTime, "oncomplete", "onFadeOut"));
	}

	protected void onFadeOut()
	{
		if (m_onFadeOutDone != null)
			m_onFadeOutDone();
		if (m_isOneTime)
			reset();
		else
			iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "time", m_fadeInTime, "oncomplete", "onFadeIn"));
	}

	public virtual void reset()
	{
		Renderer _renderer = GetComponent<Renderer>();
		if (_renderer != null)
			_renderer.material.color = Color.white;
		gameObject.SetActive(false);
	}
}
