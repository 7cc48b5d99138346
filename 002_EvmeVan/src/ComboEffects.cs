/*
 * Shows a combo number sprite that grows in from zero scale, fades out and then hides itself.
 */
using UnityEngine;

public class ComboEffects : MonoBehaviour
{
	public SpriteRenderer m_number;

	public void setComboCount(int _combo)
	{
		m_number.sprite = Util.getSpriteByName("combo_number_" + _combo, false);
	}

	public void startAnimate()
	{
		// Stopping running tweens and restoring opaque white lets a new combo restart the effect
		// mid-fade.
		iTween.Stop(gameObject);
		m_number.material.color = Color.white;
		gameObject.SetActive(true);
		iTween.ScaleFrom(gameObject, Vector3.zero, 0.3f);
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 0.5f, "delay", 0.8f, "oncomplete", "onAnimateDone"));
	}

	protected void onAnimateDone()
	{
		gameObject.SetActive(false);
	}
}
