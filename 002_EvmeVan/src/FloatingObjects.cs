/*
 * Animates a floating pickup label. Callers set its text and pick an icon by type. startAnimate
 * then raises the object 60 units over two seconds and fades the icon and text out at the end.
 * When the rise ends, the object is destroyed or only deactivated, depending on
 * m_onAnimateDoneDestory; setEverythingToOpaque restores alpha so a kept instance can be shown
 * again.
 */
using UnityEngine;
using Holoville.HOTween;

public class FloatingObjects : MonoBehaviour {
	public TextMesh m_textMesh;
	public SpriteRenderer m_object;
	public Sprite m_energy;
	public Sprite m_gold;
	public Sprite m_spark;

	public bool m_onAnimateDoneDestory = true;

	public void setFloatingText(string _str)
	{
		m_textMesh.text = _str;
	}

	public void setFloatingText(string _str, Color _color)
	{
		m_textMesh.text = _str;
		m_textMesh.color = _color;
	}

	public void setPicture( GlobalDefination.FloatingType _type )
	{
		switch (_type) {
			case GlobalDefination.FloatingType.ENERGY:
				m_object.sprite =m_energy;
				break;
			case GlobalDefination.FloatingType.GOLD:
				m_object.sprite =m_gold;
				break;
			case GlobalDefination.FloatingType.FP_TICKET:
				m_object.sprite =m_spark;
				break;
			default:
				// Types without a sprite hide the icon and move the text to the icon's x, anchored
				// left, so the label sits where the icon was.
				m_object.gameObject.SetActive(false);
				Vector3 _tempPos = m_textMesh.transform.position;
				_tempPos.x = m_object.transform.position.x;
				m_textMesh.transform.position = _tempPos;
				m_textMesh.anchor =TextAnchor.MiddleLeft;
				break;
		}
	}

	public void setEverythingToOpaque()
	{
		Color _color = m_textMesh.gameObject.GetComponent<Renderer> ().material.color;
		_color.a = 1.0f;
		m_textMesh.gameObject.GetComponent<Renderer> ().material.color = _color;

		m_object.material.color = Color.white;
	}

	public void startAnimate()
	{
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		Vector3 _endPos = gameObject.transform.position + new Vector3 (0, 60, 0); 
		HOTween.To (this.transform, 2, new TweenParms ()
		           .Prop ("position", _endPos)
		           .OnComplete(onMoveComplete)
		           .Ease (EaseType.Linear));
		
		if (m_object != null) {
			// The 1.5 s delay plus the 0.5 s fade ends together with the 2 s rise. The target is
			// transparent white, so a color from setFloatingText is replaced while fading.
			HOTween.To ( m_object.material, 0.5f, new TweenParms ().Prop ("color", new Color(1, 1, 1, 0))
			           .Ease (EaseType.Linear)
			           .Delay (1.5f));
		}
		if (m_textMesh != null) {
			HOTween.To ( m_textMesh, 0.5f, new TweenParms ().Prop ("color", new Color(1, 1, 1, 0))
			           .Ease (EaseType.Linear)
			           .Delay (1.5f));
		}
	}

	private void onMoveComplete(){

		if (m_onAnimateDoneDestory) {
			DestroyImmediate (this.gameObject);
		} else {
			gameObject.SetActive(false);
		}
	}
}
