/*
 * Animates a tutorial hand that can tap at its start position, then slide to a target, optionally
 * looping. init must run first to record the start position and click-effect scale.
 * movePointerToPosition sets the target and the tap and repeat flags, then starts. A tap drops the
 * hand in and plays a growing, fading click ring. checkMove then slides the hand at a fixed speed;
 * a repeating pointer fades out on arrival, returns to start and runs again. Steps are chained by
 * iTween oncomplete names and Invoke strings, so renaming those methods silently breaks the
 * sequence.
 */
using UnityEngine;

public class HandPointer : MonoBehaviour {

	public GameObject m_handContainer;
	public GameObject m_clickObject;
	public GameObject m_handObject;

	protected Vector3 m_startPos;
	protected Vector3 m_targetPos;
	protected Vector3 m_clickObjectOriScale;
	
	protected bool m_isActionRepeat = false;
	protected bool m_isClickTrigger = false;
	protected float m_intervalTime = 0;

	void Start () 
	{
	
	}

	public void init()
	{
		m_startPos = gameObject.transform.position;
		m_targetPos = m_startPos;
		m_isActionRepeat = false;
		m_isClickTrigger = false;

		m_clickObject.SetActive (false);
		Color _tempColor = m_clickObject.GetComponent<Renderer> ().material.color;
		_tempColor.a = 0.0f;
		m_clickObject.GetComponent<Renderer> ().material.color = _tempColor;

		m_clickObjectOriScale =m_clickObject.transform.localScale;
	}

	protected void setBackToStartPos()
	{
		gameObject.transform.position = m_startPos;
		m_handContainer.transform.localPosition = new Vector3 (0, 0, 0);
	}

	protected void startAnimation()
	{
		if(!checkClick()){
			checkMove();
		}
	}

	protected bool checkClick()
	{
		if (m_isClickTrigger) { 
			// The hand only fades in when it will move; a tap in place keeps it visible.
			if(m_targetPos != m_startPos){
				iTween.FadeFrom(m_handObject, 0, 0.3f);
			}
			// MoveFrom starts 7 units above the start position and drops the container back with
			// an overshooting ease, so the tap looks like a press.
			iTween.MoveFrom(m_handContainer, iTween.Hash("position", m_startPos + new Vector3(0, 7, 0), "time", 0.3f,  "easeType", iTween.EaseType.easeInBack, "oncomplete", "onClickMoved", "oncompletetarget", this.gameObject));

			return true;
		}

		return false;
	}

	protected void onClickMoved()
	{
		m_clickObject.SetActive(true);
		// The ring grows to three times its scale over 1.2 s. It fades in during 0.3 s and fades
		// out from 0.6 s to 1.2 s, when onClickEffectCompleted restores its scale.
		iTween.ScaleTo (m_clickObject, iTween.Hash ("scale", m_clickObjectOriScale * 3, "time", 1.2f, "easeType", iTween.EaseType.linear));
		iTween.FadeTo (m_clickObject, iTween.Hash ("alpha", 1.0f, "time", 0.3f, "easeType", iTween.EaseType.easeInCubic));
		iTween.FadeTo (m_clickObject, iTween.Hash ("alpha", 0, "time", 0.6f, "oncomplete", "onClickEffectCompleted", "oncompletetarget", this.gameObject, "easeType", iTween.EaseType.linear, "delay", 0.6f));

		Invoke ("onCheckNextAnimation", 0.6f);
	}

	protected void onCheckNextAnimation()
	{
		// A move started here loops through onMoveComplete. A tap-only repeating pointer instead
		// taps again one second later.
		if (!checkMove () && m_isActionRepeat) {
			Invoke("startAnimation", 1.0f);
		}
	}

	protected void onClickEffectCompleted()
	{
		iTween.Stop (m_clickObject);
		m_clickObject.SetActive(false);
		m_clickObject.transform.localScale = m_clickObjectOriScale;
	}

	protected bool checkMove()
	{
		if (m_targetPos != m_startPos) {
			// Duration is distance over 140 units per second, so a 280-unit move takes 2 s.
			iTween.MoveTo(m_handContainer, iTween.Hash("position", m_targetPos, "time", (m_targetPos - m_startPos).magnitude / 140.0f, "oncomplete", "onMoveComplete", "oncompletetarget", this.gameObject,  "easeType", iTween.EaseType.linear));
			return true;
		}

		return false;
	}

	protected void onMoveComplete()
	{
		if (m_isActionRepeat) {
			iTween.FadeTo(m_handObject, iTween.Hash("alpha", 0, "time", 1, "oncomplete", "onHandFadeOut", "oncompletetarget", this.gameObject, "easeType", iTween.EaseType.linear));
		}

	}

	protected void onHandFadeOut()
	{
		resetAnimation ();
	}

	protected void resetAnimation()
	{
		Color _tempColor = m_handObject.GetComponent<Renderer> ().material.color;
		_tempColor.a = 1.0f;
		m_handObject.GetComponent<Renderer> ().material.color = _tempColor;

		setBackToStartPos ();
		if (m_isActionRepeat) {
			startAnimation();
		}
	}

	// public function
	public void setPointerPosition (Vector3 _pos)
	{
		// The pointer keeps its own depth, so only x and y come from the caller.
		_pos.z = this.gameObject.transform.position.z;
		m_startPos = _pos;
		m_targetPos = m_startPos;
		setBackToStartPos ();
	}
	public void movePointerToPosition(Vector3 _targetPos, bool _withClick, bool _repeat)
	{
		_targetPos.z = this.gameObject.transform.position.z;
		m_targetPos = _targetPos;
		m_isClickTrigger = _withClick;
		m_isActionRepeat = _repeat;

		startAnimation ();
	}

	public void destoryHandPointer()
	{
		DestroyImmediate (this.gameObject);
	}
}
