/*
 * Base behaviour for pooled pop-up windows. readyThePop resets state and deactivates the object,
 * openThePop activates it and plays the entry chosen by m_popMethod, and closeThePop removes it
 * from PopUpManager's list and plays the matching exit. iTween reaches the completion methods by
 * name on this object: onAppearingDone, onHidePop and terminatePop, each of which clears
 * m_isAnimating. hideThePop fades the pop out and sets m_tempHide, so a later open or return to
 * the pool fades it back in. terminatePop asks the manager for the next pop, despawns through
 * PoolBoss, then runs the close callback.
 */
using UnityEngine;

public class PopUpBase : MonoBehaviour {
	public delegate void onConfirm(bool _yes);

	//---------- define sub class ----------//
	//********** define sub class **********//
	
	
	
	//---------- public variables ----------//
	//********** public variables **********//
	public GameObject m_popBg;
	public GlobalDefination.PopUpMethod m_popMethod = GlobalDefination.PopUpMethod.DIRECT;
	public Vector3 m_oriPos;



	//---------- protected variables ----------//
	//********** protected variables **********//
	protected SpriteRenderer m_popBgRenderer;
	protected Vector3 m_popBgSize;
	protected bool m_tempHide;
	protected bool m_isAnimating;
	protected GlobalDefination.onVoidFunction m_closeCallback;
	protected Transform m_transform;
	
	
	
	//---------- functions ----------//
	//********** mono overwrite **********//
	protected virtual void Awake() {
		m_transform = GetComponent<Transform>();
		// Awake needs a child named pop_bg; without one, Find returns null and reading gameObject
		// throws.
		m_popBg = m_transform.Find("pop_bg").gameObject;
		m_popBgRenderer = m_popBg.GetComponent<SpriteRenderer>();
		// With no sprite the size stays zero, so MOVE animations use -Screen.height / 2 alone.
		if(m_popBgRenderer.sprite != null) m_popBgSize = m_popBgRenderer.sprite.bounds.size;
	}
	
	
	
	//----- public -----//
	//********** life **********//
	public virtual void readyThePop() {
		m_tempHide = false;
		m_isAnimating = false;
		m_closeCallback = null;
		
		// Restores the position, since a MOVE exit leaves the object at its off-screen point.
		m_transform.localPosition = m_oriPos;
		
		// The pop stays inactive until openThePop calls onShowActivePop.
		gameObject.SetActive(false);
	}

	// After openThePop is called, the enable of this pop will be set to true immiately.
	// It will pop up the pop animation.
	public virtual void openThePop() {
		m_isAnimating = true;
		
		onShowActivePop();
		
		// A pop hidden by hideThePop fades back from alpha 0 instead of replaying its entry
		// animation.
		if(m_tempHide) {
			m_tempHide = false;
			iTween.FadeTo(gameObject, iTween.Hash(
				"amount", 1f,
				"time", 0.5f,
				"oncompletetarget", gameObject,
				"oncomplete", "onAppearingDone",
				"easeType", iTween.EaseType.linear
			));
		}
		else if(m_popMethod == GlobalDefination.PopUpMethod.FADE) {
			iTween.FadeFrom(gameObject, iTween.Hash(
				"alpha", 1f,
				"amount", 0f,
				"time", 0.5f,
				"oncompletetarget", gameObject,
				"oncomplete", "onAppearingDone",
				"easeType", iTween.EaseType.linear
			));
		}
		else if(m_popMethod == GlobalDefination.PopUpMethod.MOVE) {
			iTween.MoveFrom(gameObject, iTween.Hash(
				"time", 0.5f,
				"position", new Vector3(0, -(Screen.height + m_popBgSize.y) / 2, 0),
				"oncompletetarget", gameObject,
				"oncomplete", "onAppearingDone",
				"easeType", iTween.EaseType.easeOutQuad
			));
		}
		else if(m_popMethod == GlobalDefination.PopUpMethod.DIRECT) {
			// DIRECT has no animation, so the animating flag clears at once.
			onAppearingDone();
		}
	}
	

	public virtual void closeThePop() {
		// The pop leaves the manager's list before its exit animation starts, not when it ends.
		MonoSingleton<PopUpManager>.Instance.removePopFromList(this);
		
		destroyThePop();
	}
	
	public virtual void onBackPressed()
	{
		closeThePop();
	}

	public virtual void closeThePopImmediately() {
		MonoSingleton<PopUpManager>.Instance.removePopFromList(this);
		
		// A pop hidden by hideThePop is inactive, so it is reactivated before termination.
		if(!gameObject.activeSelf) gameObject.SetActive(true);
		
		terminatePop();
	}
	
	public virtual void hideThePop() {
		m_isAnimating = true;
		// Marks the hide, so openThePop and returnToPool later restore full alpha.
		m_tempHide = true;
		
		iTween.FadeTo(gameObject, iTween.Hash(
			"amount", 0f,
			"time", 0.3f,
			"oncompletetarget", gameObject,
			"oncomplete", "onHidePop",
			"easeType", iTween.EaseType.linear
		));
	}
	//********** end **********//
	
	
	//********** destroy & freeze **********//
	public virtual void destroyThePop() {
		m_isAnimating = true;
		
		// The exit mirrors the entry: FADE fades to 0, MOVE slides with easeInQuad to the same
		// point the entry started from, and DIRECT terminates at once.
		if(m_popMethod == GlobalDefination.PopUpMethod.FADE) {
			iTween.FadeTo(gameObject, iTween.Hash(
				"amount", 0f,
				"time", 0.5f,
				"oncompletetarget", gameObject,
				"oncomplete", "terminatePop",
				"easeType", iTween.EaseType.linear
			));
		}
		else if(m_popMethod == GlobalDefination.PopUpMethod.MOVE) {
			iTween.MoveTo(gameObject, iTween.Hash(
				"time", 0.5f,
				"position", new Vector3(0, -(Screen.height + m_popBgSize.y) / 2, 0),
				"oncompletetarget", gameObject,
				"oncomplete", "terminatePop",
				"easeType", iTween.EaseType.easeInQuad
			));
		}
		else if(m_popMethod == GlobalDefination.PopUpMethod.DIRECT) {
			terminatePop();
		}
	}
	//********** end **********//

	
	protected virtual void terminatePop() {

		m_isAnimating = false;

		// Have to check the next pop to popup
		MonoSingleton<PopUpManager>.Instance.checkNextPop();
		
		// Despawning comes before the callback, so the callback runs with the pop already back in
		// the pool.
		returnToPool();
		
		if(m_closeCallback != null) m_closeCallback();
	}
	
	// This function is used for reopen the pop-up.
	public void forceTerminate() {
		// Unlike terminatePop, this runs the callback first and neither asks the manager for the
		// next pop nor leaves its list.
		if(m_closeCallback != null) m_closeCallback();
		
		m_isAnimating = false;
		
		returnToPool();
	}

	//********** life callback **********//
	protected virtual void onShowActivePop() {
		gameObject.SetActive(true);
	}
	
	protected virtual void onHidePop() {
		m_isAnimating = false;
		gameObject.SetActive(false);
	}
	
	protected virtual void onAppearingDone() {
		m_isAnimating = false;
	}
	
	/// <summary>
	/// readyThePop clears this; it runs only from terminatePop or forceTerminate.
	/// </summary>
	public void setCloseCallback(GlobalDefination.onVoidFunction _callback) {
		m_closeCallback = _callback;
	}
	//********** end **********//
	
	
	protected virtual void returnToPool() {
		// A hidden pop is set back to full alpha in zero time, so it does not return to the pool
		// transparent.
		if(m_tempHide) {
			m_tempHide = false;
			iTween.FadeTo(gameObject, iTween.Hash(
				"amount", 1f,
				"time", 0f,
				"oncompletetarget", gameObject,
				"oncomplete", "onAppearingDone",
				"easeType", iTween.EaseType.linear
			));
		}
		
		PoolBoss.Despawn(m_transform);
	}
}
