/*
 * Runs a paged help pop-up. Each entry of m_helpPageList names both the page sprite and a
 * localized text prefab that openPage instantiates under the pop-up. To flip pages the player
 * presses and releases on the page. While the press is held, onMouseDownCheck checks every 0.5 s
 * which half of the page the pointer is over and highlights the prev or next button. On release,
 * checkNeedToChangePageNum moves one page that way if the result stays in range. m_isChanging
 * keeps the release and show handlers from starting openPage while a page is being built, and
 * m_canFlipPage hides all paging controls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopUpHelp : PopUpBase 
{
	/// <summary>
	/// Zero-based index into m_helpPageList, so the list needs at least seven entries when the
	/// pop-up opens in a fast-pace scene.
	/// </summary>
	public const int FASTPACE_DEFAULT_PAGE = 6;
	public const int CORE_WORMHOLE_PAGE = 5;
	public SpriteButtonBasic m_prevButton;
	public SpriteButtonBasic m_nextButton;
	public TextMesh m_pageText;
	public SpriteButtonHelpPage m_helpPage;
	public SpriteButtonWithText m_doneButton;
	public List< string > m_helpPageList;

	protected bool m_isMouseDown = false;
	protected bool m_isChanging = false;
	protected GameObject m_helpTextObj;
	protected GlobalDefination.Direction m_direction;
	protected int m_pageSelection;
	protected bool m_canFlipPage = true;

	public override void readyThePop()
	{
		base.readyThePop ();
		m_isMouseDown = false;
		m_isChanging = false;
		m_direction = GlobalDefination.Direction.NONE;
		m_doneButton.setTextStr( StringTable.getString(StringTableKey.OK) );

		// The page collider's width becomes the tappable area that getLeftRight splits into
		// halves.
		m_popBgSize = m_helpPage.GetComponent<BoxCollider>().size;

		// Fast-pace scenes open on index 6, shown as "7/N"; all other scenes open on the first
		// page.
		if( ( GameSystem.CurrentScene == GlobalDefination.Scene.FASTPACE_MODE || GameSystem.CurrentScene == GlobalDefination.Scene.FASTPACE_SELECTION ) )
			m_pageSelection = FASTPACE_DEFAULT_PAGE;
		else
			m_pageSelection = 0;

		setFlipPage(true);
	}

	public void setPageNum( int _pageNum )
	{
		// Out-of-range numbers are ignored and the current page stays.
		if( _pageNum < 0 || _pageNum >= m_helpPageList.Count )
			return;

		m_pageSelection = _pageNum;
		LogUtil.Log( "Page Num Changed: " + m_pageSelection );
		StartCoroutine("openPage");
	}

	public void setFlipPage(bool _canFlipPage)
	{
		m_canFlipPage = _canFlipPage;

		// Hides or shows both arrows and the counter together; openPage later re-applies the
		// arrows for the page's position.
		m_nextButton.gameObject.SetActive(m_canFlipPage);
		m_prevButton.gameObject.SetActive(m_canFlipPage);
		m_pageText.gameObject.SetActive(m_canFlipPage);
	}

	public void setTheCallBack(GlobalDefination.onVoidFunction _closeCallBack)
	{
		m_closeCallback = _closeCallBack;
	}

	protected override void onShowActivePop ()
	{
		base.onShowActivePop ();

		// Skips the rebuild if a page change is already in progress.
		if( !m_isChanging )
			StartCoroutine("openPage");
	}

	private void onHelpClickOk()
	{
		// The optional callback runs before the pop-up starts closing.
		if( m_closeCallback != null )
		{
			m_closeCallback.Invoke();
		}

		closeThePop();
	}

	private void onHelpPageDown()
	{
		if( !m_isMouseDown && m_canFlipPage )
		{
			m_isMouseDown = true;
			StartCoroutine ("onMouseDownCheck");
		}
	}

	private void onHelpPageExit()
	{
		clearMouseDown();
	}

	private void onHelpPageUp()
	{
		if( m_isChanging ) return;

		if( checkNeedToChangePageNum() )
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect( Audio.BUTTON );
			StartCoroutine ("openPage");
		}
		// Runs after every release, so the highlighted arrow is cleared whether or not the page
		// changed.
		clearMouseDown();
	}

	private void clearMouseDown()
	{
		m_isMouseDown = false;
		setMouseLeaveForPrevSelection ();
		m_direction = GlobalDefination.Direction.NONE;
	}

	private bool checkNeedToChangePageNum()
	{
		// With direction NONE the index is unchanged and the check returns false. On page 0 with
		// LEFT the index becomes -1 and is rejected. Only a valid one-step move updates
		// m_pageSelection.
		int newPageSelection = m_pageSelection;
		if( m_direction == GlobalDefination.Direction.LEFT )
		{
			newPageSelection -= 1;
		}
		else if( m_direction == GlobalDefination.Direction.RIGHT )
		{
			newPageSelection += 1;
		}

		if( newPageSelection < 0 || newPageSelection > m_helpPageList.Count - 1 || newPageSelection == m_pageSelection )
			return false;

		m_pageSelection = newPageSelection;
		return true;
	}

	IEnumerator openPage()
	{
		LogUtil.Log( "openPage: " + m_pageSelection );
		m_isChanging = true;

		// The previous text prefab is destroyed first, so only one page's text is ever attached.
		if( m_helpTextObj != null )
			Destroy( m_helpTextObj );

		m_helpPage.setAvailable(false);
		m_helpPage.setSprite( m_helpPageList[m_pageSelection] );		
		m_helpTextObj = LocalizationSystem.getAssetPrefab( m_helpPageList[m_pageSelection] );
		m_helpTextObj.transform.parent = m_transform;
		m_helpTextObj.transform.localPosition = Vector3.zero;
		// The first page hides prev and the last page hides next. Otherwise both arrows follow
		// m_canFlipPage.
		if( m_pageSelection == 0 )
		{
			m_prevButton.gameObject.SetActive(false);
			m_nextButton.gameObject.SetActive(m_canFlipPage);
		}
		else if( m_pageSelection == m_helpPageList.Count - 1 )
		{
			m_prevButton.gameObject.SetActive(m_canFlipPage);
			m_nextButton.gameObject.SetActive(false);
		}
		else
		{
			m_prevButton.gameObject.SetActive(m_canFlipPage);
			m_nextButton.gameObject.SetActive(m_canFlipPage);
		}
		// Shown one-based: index 6 in a list of 8 reads "7/8".
		m_pageText.text = (m_pageSelection + 1).ToString() + "/" + m_helpPageList.Count;
		m_helpPage.setAvailable(true);

		m_isChanging = false;
		yield return null;
	}

	IEnumerator onMouseDownCheck()
	{
		while( m_isMouseDown )
		{
			GlobalDefination.Direction leftOrRight = getLeftRight();
			// Enter and exit are sent only when the pointer changes side, not on every poll.
			if( leftOrRight != m_direction )
			{
				setMouseLeaveForPrevSelection();
				m_direction = leftOrRight;
				setMouseEnterForCurrentSelection();
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}

	private void setMouseLeaveForPrevSelection()
	{
		if( m_direction == GlobalDefination.Direction.LEFT )
		{
			m_prevButton.onMouseExit();
		}
		else if( m_direction == GlobalDefination.Direction.RIGHT )
		{
			m_nextButton.onMouseExit();
		}
	}

	private void setMouseEnterForCurrentSelection()
	{
		if( m_direction == GlobalDefination.Direction.LEFT )
		{
			m_prevButton.onMouseEnter();
		}
		else if( m_direction == GlobalDefination.Direction.RIGHT )
		{
			m_nextButton.onMouseEnter();
		}
	}

	private GlobalDefination.Direction getLeftRight()
	{
		// Page centre is taken as world x 0. With a collider width of 400, x beyond ±200 gives
		// NONE, x ≤ 0 gives LEFT and anything else gives RIGHT.
		Vector3 posWorld = Camera.main.ScreenToWorldPoint( Input.mousePosition );
	
		float halfLength = m_popBgSize.x / 2.0f;
		if( Mathf.Abs( posWorld.x ) > halfLength )
			return GlobalDefination.Direction.NONE;
		
		if( posWorld.x <= 0 )
			return GlobalDefination.Direction.LEFT;
			
		return GlobalDefination.Direction.RIGHT;
	}
}
