/*
 * Runs the options pop-up. It has sound and music toggles that mirror AudioManager flags, buttons
 * that open other pop-ups or scenes, purchase restore, sign-in-gated achievements and
 * leaderboards, and in-game restart and home buttons. readyThePop relabels every button and lays
 * out by scene: outside IN_GAME, restart is disabled, home is hidden and OK is centred at x 0. In
 * game, OK sits at DONE_X beside home. Most handlers return early while the pop-up animates. When
 * achievements or leaderboards need a sign-in, the connect callback fetches player data, waits on
 * m_dataQuery, then re-runs the same handler. Closing through closeThePop saves the settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopUpOption : PopUpBase 
{
	/// <summary>
	/// World-space x for the OK button when the home button is shown beside it.
	/// </summary>
	private const float DONE_X = 45f;

	public SpriteButtonToggle m_soundToggleButton;
	public SpriteButtonToggle m_musicToggleButton;
	public SpriteButtonBasic m_restartButton;

	public SpriteButtonWithText m_languageButton;
	public SpriteButtonWithText m_alienHallButton;
	public SpriteButtonWithText m_achievementButton;
	public SpriteButtonWithText m_leaderboardButton;
	public SpriteButtonWithText m_highScoreButton;
	public SpriteButtonWithText m_creditsButton;
	public SpriteButtonWithText m_restoreButton;
	public SpriteButtonWithText m_homeButton;
	public SpriteButtonWithText m_doneButton;
	public SpriteButtonWithText m_privacyButton;

	public override void readyThePop()
	{
		base.readyThePop ();
		m_doneButton.setTextStr( StringTable.getString(StringTableKey.OK) );
		m_homeButton.setTextStr( StringTable.getString(StringTableKey.OK_BACK_MAIN) );
		m_languageButton.setTextStr( StringTable.getString(StringTableKey.CHANGE_LANG).ToUpper() );

		m_alienHallButton.setTextStr( StringTable.getString(StringTableKey.ALIEN_COLLECTION_TITLE).ToUpper() );
		m_achievementButton.setTextStr( StringTable.getString(StringTableKey.ACHIEVEMENTS).ToUpper() );
		m_leaderboardButton.setTextStr( StringTable.getString(StringTableKey.LEADERBOARDS).ToUpper() );
		m_highScoreButton.setTextStr( StringTable.getString(StringTableKey.HIGHSCORES).ToUpper() );
		m_creditsButton.setTextStr( StringTable.getString(StringTableKey.CREDITS).ToUpper() );
		m_restoreButton.setTextStr( StringTable.getString(StringTableKey.RESTORE).ToUpper() );

		if( m_privacyButton != null )
			m_privacyButton.setTextStr( "PRIVACY POLICY" );
		
		m_musicToggleButton.setTexture(MonoSingleton<AudioManager>.Instance.m_bgmOnOff);
		m_soundToggleButton.setTexture(MonoSingleton<AudioManager>.Instance.m_sfxOnOff);

		if( GameSystem.CurrentScene != GlobalDefination.Scene.IN_GAME )
		{
			m_restartButton.setButtonDisabled();
			// Uses the world position, keeping y and z and replacing only x.
			m_doneButton.gameObject.transform.position = new Vector3(0, m_doneButton.gameObject.transform.position.y, m_doneButton.gameObject.transform.position.z);
			m_homeButton.gameObject.SetActive(false);
		}
		else
		{
			m_restartButton.setButtonEnabled();
			m_doneButton.gameObject.transform.position = new Vector3(DONE_X, m_doneButton.gameObject.transform.position.y, m_doneButton.gameObject.transform.position.z);
			m_homeButton.gameObject.SetActive(true);
		}
	}

	public void onOptToggleSound()
	{
		LogUtil.Log( "onOptToggleSound" );
		MonoSingleton<AudioManager>.Instance.ToggleSFX();
		// The texture is read back from AudioManager after toggling, so it matches the stored
		// state rather than a local guess.
		m_soundToggleButton.setTexture(MonoSingleton<AudioManager>.Instance.m_sfxOnOff);	
	}

	public void onOptToggleMusic()
	{
		LogUtil.Log( "onOptToggleMusic" );
		MonoSingleton<AudioManager>.Instance.ToggleBGM();
		m_musicToggleButton.setTexture(MonoSingleton<AudioManager>.Instance.m_bgmOnOff);
	}

	public void onOptRestart()
	{
		if( m_isAnimating )
			return;

		LogUtil.Log( "onOptRestart" );
		// GameSystem receives onQuitGameConfirmation as the answer callback for its confirmation.
		GameSystem.inGameRestartClick(onQuitGameConfirmation);
	}

	private void onQuitGameConfirmation(bool _yes)
	{
		// Only a yes acts: the game is quit, the pop-up is closed without animation, and the main
		// menu loads with 0.6 s fades. A no leaves everything as it was.
		if( _yes )
		{
   			PlayerSystem.getInstance().quitGame();
   			this.gameObject.SetActive( true );
   			closeThePopImmediately();
			GameSystem.changeScene( GlobalDefination.Scene.MAIN_MENU, 0.6f, 0.6f );
		}
	}

	public void onOptChangeLang()
	{
		if( m_isAnimating )
			return;
		// IMMEDIATE inserts the language pop-up at once over this one.
		MonoSingleton<PopUpManager>.Instance.openPop( GlobalDefination.PopType.POP_CHANGE_LANG, GlobalDefination.PopInsertType.IMMEDIATE );
	}

	public void onOptAliensCollection()
	{
		if( m_isAnimating )
			return;

		LogUtil.Log( "onOptAliensCollection" );
		// The scene change starts before this pop-up closes.
		GameSystem.changeScene( GlobalDefination.Scene.ALIENS_COLLECTION, 0.6f, 0.6f );
		closeThePop();
	}

	public void onOptAchievement()
	{
		if( m_isAnimating )
			return;

		LogUtil.Log( "onOptAchievement" );
		if( !GameAgent.Instance.isLogined() )
		{
			GameAgent.Instance.connect( onAchievementLogined, true );
		}
		else
		{
			GameAgent.Instance.showAchievementUI();
		}
	}
	private void onAchievementLogined(GSCode _code)
	{
		// The data fetch runs whatever _code is.
		StartCoroutine(onRetrievingData(false));
	}

	public void onOptLeaderboard()
	{
		if( m_isAnimating )
			return;

		LogUtil.Log( "onOptLeaderboard" );
		if( !GameAgent.Instance.isLogined() )
		{
			GameAgent.Instance.connect( onLeaderboardLogined, true );
		}			
		else
		{
			GameAgent.Instance.showDefaultLeaderBoardUI();
		}
	}

	private void onLeaderboardLogined(GSCode _code)
	{
		StartCoroutine(onRetrievingData(true));
	}

	/// <summary>
	/// Requests player data, then polls every 0.5 s until the save system sets m_dataQuery. It then
	/// re-enters the original handler, which shows the UI if the player is now signed in.
	/// </summary>
	IEnumerator onRetrievingData(bool _isLeaderboard)
	{
		PlayerSaveSystem.getInstance().getPlayerData();
		while( !PlayerSaveSystem.getInstance().m_dataQuery ) 
		{
			yield return new WaitForSeconds(0.5f);
		}

		// The handler is not re-run while the save system reports a progress change.
		if( !PlayerSaveSystem.getInstance().m_isChangingProgress )
		{
			if( _isLeaderboard )
				onOptLeaderboard();
			else 
				onOptAchievement();
		}
	}

	public void onOptHighScore()
	{
		if( m_isAnimating )
			return;

		MonoSingleton<PopUpManager>.Instance.openPop( GlobalDefination.PopType.POP_HIGHSCORE, GlobalDefination.PopInsertType.IMMEDIATE );
		LogUtil.Log( "onOptHighScore" );
	}

	public void onOptHelp()
	{
		if( m_isAnimating )
			return;

		MonoSingleton<PopUpManager>.Instance.openPop( GlobalDefination.PopType.POP_HELP, GlobalDefination.PopInsertType.IMMEDIATE );
		LogUtil.Log( "onOptHelp" );
	}

	public void onOptCredit()
	{
		if( m_isAnimating )
			return;
		
		LogUtil.Log( "onOptCredit" );
		MonoSingleton<PopUpManager>.Instance.openPop( GlobalDefination.PopType.POP_CREDIT, GlobalDefination.PopInsertType.IMMEDIATE );
	}

	public void onOptRestore()
	{
		if( m_isAnimating )
			return;

		LogUtil.Log( "onOptRestore" );
		ShopSystem.getInstance().triggerRestorePurchases();
	}

	public void onOptGoldBooster()
	{
		if( m_isAnimating )
			return;

		LogUtil.Log( "onOptGoldBooster" );		
	}

	public override void closeThePop()
	{
		base.closeThePop();
		// Settings are saved after the base close on every closeThePop call.
		PlayerSystem.getInstance().getSetting().Save();
	}

	private void onOptHome()
	{
		// Calls the base close directly, so this path skips the settings save in the override.
		base.closeThePop ();
		GameSystem.changeScene(GlobalDefination.Scene.MAIN_MENU, 0.6f, 0.6f);
		
		//Advertisement
		GameSystem.startAdvertisementInterstitialPeriod(false);
	}

	private void onOptPrivacyPolicy()
	{
		// Opens the privacy page through Application.OpenURL.
		Application.OpenURL("http://gamestudio.example/index.php/contact-us/privacy-policy");
	}
}
