/*
 * Manages the game's pop-up windows as one ordered list whose first entry is the pop on screen. It
 * also owns a full-screen mask, used both as a backdrop behind pops and for screen fades. Pops are
 * spawned from a pool by type name, renamed to that name and parented under this object. openPop
 * then queues a pop, pushes it to the front, or slots it second, while checkNextPop opens the new
 * front entry or, once the list is empty, hides the mask. A static flag records whether a pop is
 * showing, and iTween completion handlers restore the mask, run a stored callback, or hide the
 * warp mask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
public class PopUpManager : MonoSingleton<PopUpManager>
{
	public MaskLoadingText m_loadingText;
	public SpriteButtonWithText m_loadingButton;
	public GameObject m_loadingBg;
	public GameObject m_loadingParentObj;
	
	protected List<PopUpBase> m_popList;
	protected GlobalDefination.onVoidFunction m_callBack;
	protected Vector3 m_maskOriLoc;
	protected Dictionary<string, GameObject> m_popListInstances;
	/// <summary>
	/// Static, so isPopRunning can be read without going through the singleton instance.
	/// </summary>
	protected static bool m_popUpRunning = false; 
	protected Transform m_transform;
	
	protected Transform m_maskTransform;
    public GameObject m_mask;
	[HideInInspector]
	public GameObject m_wormholeMask;
		
	
    public static bool isPopRunning
	{
		get { return m_popUpRunning; } 
	}
	
	
	protected override void init ()
	{
        DontDestroyOnLoad(gameObject);
		// Must be set before createMaskTexture, which parents the warp mask under the singleton's
		// m_transform.
		m_transform =GetComponent<Transform>();
		m_loadingText.enabled = false;
		m_loadingBg.SetActive(false);
		m_loadingButton.setTextStr(StringTable.getString(263).ToUpper());
		m_loadingButton.gameObject.SetActive(false);
		m_popList = new List<PopUpBase>();
        createMaskTexture();
		m_callBack = null;
		
		
		m_maskTransform = m_mask.GetComponent<Transform>();
		// The mask's resting place behind the pops; setMaskBackToBehindPop and onMaskFadeOut move
		// it back here after a fade has pulled it up to the camera.
		m_maskOriLoc = m_maskTransform.position;
	}
	
	public bool hasPopStack()
	{
		if ( m_popList.Count > 0 )
			return true;
		else
			return false;
	}
	
	public bool hasAnyPopAppear()
	{
		for ( int _i=0; _i<m_popList.Count; _i++ )
		{
			if ( m_popList[_i].gameObject.activeInHierarchy )
				return true;
		}
		
		return false;
	}
	
	public void terminateAllPop ()	//emergency close pop
	{
		for ( int _i=0; _i<m_popList.Count; _i++, _i-- )		// freezeGameSystem has removed the PopUp, so _i-- here
		{
			m_popList[_i].closeThePopImmediately();
		}
	}
	
	public void closeFirstPopUp()
	{
		if ( m_popList.Count > 0 && m_popList[0].gameObject.activeInHierarchy )
		{
			m_popList[0].onBackPressed();
		}
	}
	
	/// <summary>
	/// Unlike openPop, this activates the pop directly and appends it without calling openThePop or
	/// setting the running flag.
	/// </summary>
	public PopUpBase stackPop ( GlobalDefination.PopType _popType )
	{
		GameObject _popObj = initPopByName(_popType.ToString());
		_popObj.SetActive(true);
		_popObj.name = _popType.ToString();						// setup object name
		PopUpBase _thePopUp = _popObj.GetComponent<PopUpBase>();		// get PopUpBase Component
		_popObj.transform.parent = m_transform;
		_thePopUp.readyThePop ();									// prepare for closing pop
		m_popList.Add(_thePopUp);
		openMask();
		
		return _thePopUp;
	}
	
	// use this function to TRY open a popup, it may push a queue or others

	public PopUpBase openPop( GlobalDefination.PopType _popType, GlobalDefination.PopInsertType _popInsertType = GlobalDefination.PopInsertType.QUEUE )
	{
		GameObject _popObj = initPopByName(_popType.ToString());
		_popObj.name = _popType.ToString();						// setup object name
		PopUpBase _thePopUp = _popObj.GetComponent<PopUpBase>();		// get PopUpBase Component
		_popObj.transform.parent = m_transform;
		_thePopUp.readyThePop ();									// prepare for closing pop
		
		if ( _popInsertType == GlobalDefination.PopInsertType.QUEUE )
		{
			// Inserting at Count appends, so with [A, B] a new C becomes [A, B, C]. C opens at
			// once only if nothing is showing.
			m_popList.Insert(m_popList.Count, _thePopUp);
			
			if ( !isPopRunning )
			{
				_thePopUp.openThePop();
				openMask();
				m_popUpRunning = true;
			}
		}
		else if ( _popInsertType == GlobalDefination.PopInsertType.DIRECT )
		{
			// The old front pop is hidden but kept in the list. It becomes index 1 after the
			// insert and can reopen once the new pop is removed.
			if ( hasAnyPopAppear() )		// hide other pop before direct pop
				m_popList[0].hideThePop();
			
			m_popList.Insert(0, _thePopUp);
			_thePopUp.openThePop();
			
			openMask();
			
			m_popUpRunning = true;
		}
		else if ( _popInsertType == GlobalDefination.PopInsertType.RIGHT_AFTER_THIS )
		{
			if ( isPopRunning )
				m_popList.Insert(1, _thePopUp);
			else
			{
				m_popList.Add(_thePopUp);
				_thePopUp.openThePop();
				openMask();
				m_popUpRunning = true;
			}
		}
		
		return _thePopUp;
	}
	
	public void removePopFromList ( PopUpBase _thePop )
	{
	
		m_popList.Remove(_thePop);
	}
	
	/// <summary>
	/// Opens whatever is now at the front of the list. An empty list also clears the flag, so the
	/// next queued openPop opens immediately.
	/// </summary>
	public void checkNextPop()
	{
		if ( m_popList.Count > 0 )
		{
			m_popList[0].openThePop();
			m_popUpRunning = true;
			
		}
		else
		{
			closeMask();
			m_popUpRunning = false;

			// A scene switch that was requested while pops were open is resumed only after the
			// last pop is gone.
			if ( GameSystem.isChangingScene )
			{
				GameSystem.getInstance().startSwitchScene();			// This pop-up may need to start switching scene when it is finished
			}
		}
	}
	
	public PopUpBase getLastPopUp()
	{
		// The list must not be empty; with no pops the index is -1 and the call throws.
		return m_popList[m_popList.Count-1];
	}
	
		// get out PopUp by type, return null if theres no such PopUp
	public PopUpBase getPopUpByType ( GlobalDefination.PopType _popType )
	{
		for ( int _i=0; _i < m_popList.Count; _i++ )
		{
			// Matches on the object name that stackPop and openPop set from the type, and returns
			// the first match counting from the front.
			if ( m_popList[_i].gameObject.name == _popType.ToString() )	
				return m_popList[_i];
		}
		
		return null;
	}
	
    private void createMaskTexture()
    {
        Texture2D _blackTexture = null;
        // A 1x1 black texture is enough, because the mask's renderer stretches it over the whole
        // quad.
        _blackTexture = new Texture2D(1, 1);
		
		_blackTexture.SetPixel(0, 0, Color.black);
        _blackTexture.Apply();
		
		m_mask.GetComponent<Renderer>().material.mainTexture = _blackTexture;
        m_mask.SetActive(false);

        // The warp mask is a copy of the mask made here and starts fully transparent, so its fades
        // are independent of the main mask.
        m_wormholeMask = Instantiate(m_mask);
        m_wormholeMask.SetActive(false);
        m_wormholeMask.GetComponent<Renderer>().material.color = new Color(1,1,1,0);
        m_wormholeMask.transform.parent = MonoSingleton<PopUpManager>.Instance.m_transform;
    }

	private void openMask()
	{
		if ( m_mask != null )
		{
			m_mask.SetActive(true);
		}
	}
	
	
	private void closeMask()
	{
		if ( m_mask != null )
		{
			m_mask.SetActive(false);
		}
	}
	
	public void setMaskBlackIn ()
	{
		m_mask.SetActive(true);
		m_mask.GetComponent<Renderer>().material.color = new Color(1,1,1,1);
		// The mask moves to one unit along z from the main camera, at full opacity, so it covers
		// the view rather than sitting behind the pops.
		m_maskTransform.position = Camera.main.transform.position + new Vector3(0,0,1);
	}

	public void startMaskFadeInScreen( GlobalDefination.onVoidFunction _callback , float fadeInTime = 1f , float _transparency = 1f , string _showMsg = "LOADING")
	{
	    // Only one callback is held, so a second call before the first fade ends replaces the
	    // first callback.
	    m_callBack = _callback;
	    m_mask.SetActive(true);
		m_mask.GetComponent<Renderer>().material.color = new Color(1,1,1,0);
		m_maskTransform.position = Camera.main.transform.position +new Vector3(0,0,1);
		m_loadingText.setLoadingText(_showMsg);
		// The fade starts from alpha 0 and ends at _transparency after fadeInTime, then
		// onMaskFadeIn runs on this object.
		iTween.FadeTo(m_mask, iTween.Hash("amount", _transparency, "time", fadeInTime, "oncomplete", "onMaskFadeIn", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeOutCirc));
	}

	public void setUploadingHappens ( GameObject _callbackObject, GlobalDefination.ControllerAction _buttonAction )
	{
		m_loadingBg.SetActive(true);
		m_loadingButton.gameObject.SetActive(true);
		m_loadingButton.setTextStr(StringTable.getString(263));
		m_loadingButton.message = _buttonAction;
		m_loadingButton.messagee = _callbackObject;
	}
	
	public void setUploadingDone ()
	{
		m_loadingBg.SetActive(false);
		m_loadingButton.gameObject.SetActive(false);
		// NONE with a null target means a click on the loading button sends nothing.
		m_loadingButton.message = GlobalDefination.ControllerAction.NONE;
		m_loadingButton.messagee = null;
	}

	
	public void startMaskFadeInWarpPowerUse ()
	{
		// Returning early keeps a repeated call from restarting the fade while the warp mask is
		// already showing.
		if ( m_wormholeMask.activeSelf ) 
			return;

		m_wormholeMask.SetActive(true);
		m_wormholeMask.GetComponent<Renderer>().material.color = new Color(1,1,1,0);
		Vector3 _maskPosition = m_wormholeMask.transform.position;
		_maskPosition.z = 80;
		m_wormholeMask.transform.position = _maskPosition;
		// Fades the warp mask to half opacity over half a second.
		iTween.FadeTo(m_wormholeMask, 0.5f, 0.5f);
	}

	public void startMaskFadeOutWarpPowerUse()
	{	

		if ( m_wormholeMask.activeSelf )
		{
			// Stopping first keeps a fade-in that is still running from fighting this fade-out.
			iTween.Stop(m_wormholeMask);
			iTween.FadeTo(m_wormholeMask, iTween.Hash("alpha", 0f, "time", 0.3f, "oncomplete", "onWarpMaskFadeOut", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeOutCirc));
		} 
	}

	private void onWarpMaskFadeOut()
	{
		m_wormholeMask.SetActive(false);
	}
    private void onMaskFadeIn()
    {
        // The loading text appears only when a purchase, restore, social action or more-games
        // screen is in progress; other fades show a plain mask.
        if (ShopSystem.getInstance().isPurchasing || FacebookActionManager.getInstance().isProcessing() 
		    || ShopSystem.getInstance().isRestoring || GameSystem.getInstance().m_showMoreGames )
        {
            m_loadingText.enabled = true;
            m_loadingText.gameObject.SetActive(true);
        }
		
		if ( m_callBack != null )
		{
			m_callBack();
			// Cleared after running, so a later fade-in that completes with no new callback does
			// not run this one again.
			m_callBack = null;				// free memory, clear garbage
		}
    }
	
	
	public void startMaskFadeOutScreen ( float fadeOutTime = 1f )
	{
		m_loadingText.enabled = false;
		iTween.FadeTo(m_mask, iTween.Hash("amount", 0.00f, "time", fadeOutTime, "oncomplete", "onMaskFadeOut", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeInCirc));
	}
	
	public void setMaskBackToBehindPop ()
	{
		// The running fade is stopped before the mask is reset, otherwise it would keep changing
		// the colour after the reset. The mask stays active.
		iTween.Stop(m_mask);
		m_mask.GetComponent<Renderer>().material.color = new Color(0,0,0,0);
		m_maskTransform.position = m_maskOriLoc;
		m_loadingText.enabled = false;
	}
	
	private void onMaskFadeOut ()
	{
		m_mask.GetComponent<Renderer>().material.color = new Color(0,0,0,0);
		m_maskTransform.position = m_maskOriLoc;
		// The mask is left active, though transparent, when pops remain, so they keep their
		// backdrop; it is hidden only when the list is empty.
		if ( !hasPopStack() )		// if there is pop back to game, then do not inactive this
		{
        	m_mask.SetActive(false);
		}


	}

	public void resetLoading()
	{
		m_loadingParentObj.transform.position = new Vector3(0,GameSystem.CameraYMovement,0);
	}

	private GameObject initPopByName ( string _name )
	{
        // Pops come from the pool by type name, so a spawned pop may be a reused instance and must
        // be set up again by readyThePop.
        return PoolBoss.Spawn(_name, Vector3.zero, Quaternion.identity, MonoSingleton<PopUpManager>.Instance.m_transform).gameObject;
	}
}
