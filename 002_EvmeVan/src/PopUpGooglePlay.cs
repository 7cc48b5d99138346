/*
 * Shows a pop-up for signing in to the online game service. Its toggle button either signs the
 * player out or starts a connect. A successful connect starts a player-data fetch, and a coroutine
 * animates a waiting label until PlayerSaveSystem's m_dataQuery flag turns true, then redraws the
 * pop-up as signed in. refreshPopUp is the one place that sets the labels, the toggle texture and
 * the dimming of the achievement and leaderboard buttons from a signed-in flag. Closing is refused
 * while GameAgent reports a login in progress, so the pop-up stays up until the connect resolves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopUpGooglePlay : PopUpBase 
{
	public TextMesh m_textMesh;
	public TextMesh m_playerName;
	public SpriteButtonToggle m_button;
	public SpriteButtonWithText m_doneButton;
	public SpriteButtonBasic m_achvButton;
	public SpriteButtonBasic m_leaderButton;

	/// <summary>
	/// True only from a successful connect until checkDataLoaded finishes; readyThePop resets it.
	/// </summary>
	protected bool m_gettingData;

	public override void readyThePop()
	{
		m_gettingData = false;
		base.readyThePop ();
		m_doneButton.setButtonEnabled ();
		m_button.setButtonEnabled ();
		m_doneButton.setTextStr( StringTable.getString(StringTableKey.OK) );
		this.refreshPopUp(GameAgent.Instance.isLogined());
	}

	public override void closeThePop ()
	{
		// Back or close does nothing while a connect is still running.
		if (GameAgent.Instance.isLoggingIn ())
			return;
		base.closeThePop ();
	}
	
	private void onGPlayButton()
	{
		if( GameAgent.Instance.isLogined() )
		{
			// Sign-out path: the pop-up is redrawn as signed out first, and the toggle is
			// re-enabled at once, since no callback follows.
			refreshPopUp(false);
			m_button.setButtonEnabledDim(true);
			PlayerSaveSystem.getInstance().setLogout();
		}
		else
		{
			// Both buttons are dimmed while the connect runs. onLoginResult on failure, or
			// checkDataLoaded on success, turns them back on.
			m_doneButton.setButtonEnabledDim(false);
			m_button.setButtonEnabledDim(false);
			GameAgent.Instance.connect(onLoginResult,true);
		}
	}

	private void onLoginResult(GSCode _result)
	{
		// Any code other than OK counts as failure and restores the signed-out view.
		if( _result != GSCode.OK )
		{
			refreshPopUp(false);
			m_doneButton.setButtonEnabledDim(true);
			m_button.setButtonEnabledDim(true);
		}
		else
		{
			m_gettingData = true;
			PlayerSaveSystem.getInstance().getPlayerData();
			StartCoroutine(this.checkDataLoaded());
		}
	}

	IEnumerator checkDataLoaded()
	{
		// The counter cycles 1, 2, 3, 1, and the text is rebuilt from scratch each pass. Every
		// 0.75 s the label therefore shows the working text with ".", then "..", then "...", and
		// repeats.
		int counter = 1;
		while( !PlayerSaveSystem.getInstance().m_dataQuery ) 
		{
			string str = StringTable.getString ( StringTableKey.SUPREME_ORGANIZATION_WORKING );
			for( int i = 0 ; i < counter ; ++i )
				str += ".";
			counter++;
			if( counter >= 4 )
				counter = 1;
			
			m_playerName.text = str;

			yield return new WaitForSeconds(0.75f);
		}

		// Reached only once the save system reports the query done; the account name then replaces
		// the waiting text.
		refreshPopUp(true);
		m_doneButton.setButtonEnabledDim(true);
		m_button.setButtonEnabledDim(true);
		m_leaderButton.setButtonEnabledDim(true);
		m_achvButton.setButtonEnabledDim(true);

		m_gettingData = false;
		yield return null;
	}

	private void refreshPopUp(bool _isLoggedIn)
	{
		if( _isLoggedIn )
		{
			m_button.setTexture(false);
			// Only English text is uppercased; other languages keep the string table's casing.
			if( LocalizationSystem.getCurrentLanguage() == LocalizationSystem.Languages.ENGLISH )
			{
				m_playerName.text = GameAgent.Instance.getAccountName().ToUpper();
				m_textMesh.text = StringTable.getString(StringTableKey.GPLUS_DISCONNECT).ToUpper();
			}
			else
			{
				m_playerName.text = GameAgent.Instance.getAccountName();
				m_textMesh.text = StringTable.getString(StringTableKey.GPLUS_DISCONNECT);
			}

			m_leaderButton.setButtonEnabledDim(true);
			m_achvButton.setButtonEnabledDim(true);
		}
		else
		{
			m_button.setTexture(true);
			m_playerName.text = StringTable.getString(StringTableKey.GPLUS);
			if( LocalizationSystem.getCurrentLanguage() == LocalizationSystem.Languages.ENGLISH )
			{
				m_textMesh.text = StringTable.getString (StringTableKey.GPLUS_CONNECT).ToUpper();
			}
			else 
			{
				m_textMesh.text = StringTable.getString (StringTableKey.GPLUS_CONNECT);
			}

			m_leaderButton.setButtonEnabledDim(false);
			m_achvButton.setButtonEnabledDim(false);
		}
	}

	public void onOptAchievement()
	{
		LogUtil.Log( "onOptAchievement" );
		GameAgent.Instance.showAchievementUI();
		m_achvButton.setButtonEnabledDim(true);
	}

	public void onOptLeaderboard()
	{
		LogUtil.Log( "onOptLeaderboard" );
		GameAgent.Instance.showDefaultLeaderBoardUI();
		m_leaderButton.setButtonEnabledDim(true);
	}
}
