/*
 * Drives the end-of-run results panel for the fast-paced mode. Start hides the panel and every
 * result element, then showThePanel slides it up and reveals score, play time, earned gold,
 * best-result stamps and buttons one after another in a coroutine. That coroutine asks
 * FastPaceBackEnd to finish the result calculation, then reads its score, time, gold and power-up
 * ids for display. m_isShown turns true only after the whole sequence and any reward popup picked
 * by a game counter, and onOptRestart does nothing until then.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This class purely handles UI manipulation only.
/// </summary>
public class FastPaceEndPanel : MonoBehaviour 
{
	public FastPaceUiPanel m_uiPanel;
	public FastPaceBoard m_board;

	public GameObject m_bg;
	public GameObject m_buttons;

	//Labels
	public TextMesh m_lblTitle;
	public TextMesh m_score;
	public TextMesh m_lblBestScore;
	public TextMesh m_lblBestTime;
	public TextMesh m_lblTotalGold;
	public TextMesh m_lblEarnedGold;
	public TextMesh m_lblTotalTime;
	public TextMesh m_lblPowerUsed;
	public TextMesh m_lblEffBestScore;
	public TextMesh m_lblEffBestTime;

	//DynamicText
	public TextMesh m_bestScore;
	public TextMesh m_bestTime;
	public TextMesh m_totalGold;
	public TextMesh m_earnedGold;
	public TextMesh m_totalTime;

	/// <summary>
	/// Icon slots filled from index 0: the active power-up first if there is one, then each passive
	/// id that isn't NONE. The array must hold a slot for every power-up that can be shown, since
	/// the fill loop indexes it without a bound check.
	/// </summary>
	public BasicSpriteSetup[] m_usedPowers;

	//Sprite
	public SpriteStampingEffect m_bestScoreStamp;
	public SpriteStampingEffect m_bestTimeStamp;

	//Buttons
	public SpriteButtonBasic m_shareFbButton;
	public SpriteButtonWithText m_replayButton;
	public SpriteButtonWithText m_homeButton;

	/// <summary>
	/// Resting position, captured in Start before any offset is applied; each reveal starts 400
	/// units below it and tweens back here.
	/// </summary>
	protected Vector3 m_oriPosition;
	/// <summary>
	/// Written by endGameResultCalculation during the reveal; it decides the best-score stamp and
	/// is passed along when sharing.
	/// </summary>
	protected bool m_isBestScore = false;

	/// <summary>
	/// Set to true only as the last step of animateThePanel, after the buttons have faded in.
	/// </summary>
	public bool m_isShown { get; protected set; }

	void Start()
	{
		m_isShown = false;

		m_oriPosition = gameObject.transform.position;
		initLabels();
		// The best time and score texts are filled only here, from the stored high scores; the
		// reveal doesn't rewrite them.
		m_bestTime.text = PlayerSystem.getInstance().getHighScores().StrFPBestTime;
		m_bestScore.text = PlayerSystem.getInstance().getHighScores().StrFPBestScore;

		// Deactivating the object doesn't stop this method, so the children below are still
		// switched off, and the reveal can turn each one on at its own moment.
		gameObject.SetActive(false);

		m_lblBestScore.gameObject.SetActive(false);
		m_lblBestTime.gameObject.SetActive(false);
		m_lblTotalGold.gameObject.SetActive(false);
		m_lblEarnedGold.gameObject.SetActive(false);
		m_lblTotalTime.gameObject.SetActive(false);
		m_lblPowerUsed.gameObject.SetActive(false);
		m_bestScore.gameObject.SetActive(false);
		m_bestTime.gameObject.SetActive(false);
		m_totalGold.gameObject.SetActive(false);
		for(int i = 0; i < m_usedPowers.Length; i++)
		{
			m_usedPowers[i].gameObject.SetActive(false);
		}

		m_score.gameObject.SetActive(false);
		m_totalTime.gameObject.SetActive(false);
		m_bestScoreStamp.gameObject.SetActive(false);
		m_bestTimeStamp.gameObject.SetActive(false);
		m_buttons.SetActive(false);
		m_earnedGold.gameObject.SetActive(false);
		m_replayButton.setTextStr(StringTable.getString(260).ToUpper());
		m_homeButton.setTextStr(StringTable.getString(259).ToUpper());
	}

	void initLabels()
	{
		m_lblTitle.text = StringTable.getString(269).ToUpper();
		m_lblBestScore.text = StringTable.getString(132).ToUpper();
		m_lblBestTime.text = StringTable.getString(133).ToUpper();
		m_lblTotalGold.text = StringTable.getString(134).ToUpper();
		m_lblEarnedGold.text = StringTable.getString(135).ToUpper();
		m_lblTotalTime.text = StringTable.getString(136).ToUpper();
		m_lblPowerUsed.text = StringTable.getString(137).ToUpper();
		m_lblEffBestScore.text = StringTable.getString(312).ToUpper();
		m_lblEffBestTime.text = StringTable.getString(313).ToUpper();
	}

	void onOptQuitGame()
	{
		// When the shared ad counter is at zero or below, an interstitial period starts and the
		// counter is refilled to ADS_GAME_COUNT. onOptRestart applies the same rule.
		if(FastPaceBackEnd.m_adsCount <= 0)
		{
			GameSystem.startAdvertisementInterstitialPeriod(true);
			FastPaceBackEnd.m_adsCount = FastPaceBackEnd.ADS_GAME_COUNT;
		}
		
		FastPaceBackEnd.Instance.selfDestroy();
		GameSystem.changeScene(GlobalDefination.Scene.MAIN_MENU, 0.6f, 0.6f);
		AudioManager.Instance.ChangeBGM(Music.HIVE_MODE, 1.5f, 0.5f);
	}

	//For public use
	public void onOptRestart()
	{	
		if(!m_isShown)
		{
			return;
		}

		if(FastPaceBackEnd.m_adsCount <= 0)
		{
			GameSystem.startAdvertisementInterstitialPeriod(true);
			FastPaceBackEnd.m_adsCount = FastPaceBackEnd.ADS_GAME_COUNT;
		}

		GameSystem.changeScene(GlobalDefination.Scene.FASTPACE_SELECTION, 0.6f, 0.6f);
		AudioManager.Instance.ChangeBGM(Music.FASTPACE_SELECTION, 1.5f, 0.5f);
	}

	void onEndGameShareButtonClick()
	{
		FacebookActionManager.getInstance().makeSureFacebookIsLogin(onFbLogin);
	}

	void onFbLogin()
	{
		FacebookActionManager.getInstance().postBlitzShare(onPostBlitzResult, FastPaceBackEnd.Instance.StrScore, FastPaceBackEnd.Instance.StrTotalPlayTime, m_isBestScore);
	}

	void onPostBlitzResult(bool _result, string _error)
	{
		// On success the player gets 200 gold, and the same amount is formatted into the dialog
		// text. The share button is dimmed and the save is written. onShareFacebookSuccess, the
		// dialog callback, then refreshes the total-gold label. Failure shows an error dialog with
		// no callback and grants nothing.
		if(_result)
		{
			AudioManager.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
			PluginAgent.Instance.callDialogBox(string.Empty, string.Format(StringTable.getString(54), 200), StringTable.getString(StringTableKey.OK), onShareFacebookSuccess, true);
			m_shareFbButton.setButtonEnabledDim(false);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, 200);
			PlayerSystem.getInstance().saveAfterShop();
		}
		else
		{
			PluginAgent.Instance.callDialogBox(StringTable.getString(47), StringTable.getString(128), StringTable.getString(StringTableKey.OK), null, true);
		}
	}	

	protected void onShareFacebookSuccess()
	{
		onRefreshYourGold();
	}

	//End Game Handler
	
	public void showThePanel()
	{
		// Activation must come first, because Unity cannot start a coroutine on an inactive
		// object.
		gameObject.SetActive(true);
		m_uiPanel.setUpdateOff();

		StartCoroutine(animateThePanel());
	}

	IEnumerator animateThePanel()
	{
		// Drops the panel 400 units; the MoveTo further down slides it back to m_oriPosition over
		// 0.5 seconds.
		gameObject.transform.position -= new Vector3(0.0f, 400.0f, 0.0f);

		m_bg.SetActive(true);

		m_lblBestScore.gameObject.SetActive(true);
		m_lblBestTime.gameObject.SetActive(true);
		m_lblTotalGold.gameObject.SetActive(true);
		m_lblEarnedGold.gameObject.SetActive(true);
		m_lblTotalTime.gameObject.SetActive(true);
		m_lblPowerUsed.gameObject.SetActive(true);
		m_bestScore.gameObject.SetActive(true);
		m_bestTime.gameObject.SetActive(true);
		m_totalGold.gameObject.SetActive(true);
		// Next free icon slot. Example: an active power-up and passive ids {X, NONE, Y} fill slots
		// 0, 1 and 2; later slots stay hidden from Start.
		int _counter = 0;

		if(FastPaceBackEnd.Instance.ActivePowerUpId != PowerSelection.NONE)
		{
			m_usedPowers[_counter].gameObject.SetActive(true);
			m_usedPowers[_counter].setTextureByName(FastPacePowerUps.getFastPacePowerTextureFromId(FastPaceBackEnd.Instance.ActivePowerUpId));
			_counter += 1;
		}

		for(int i = 0; i < FastPaceBackEnd.Instance.PassivePowerUpIds.Length; i++)
		{
			if(FastPaceBackEnd.Instance.PassivePowerUpIds[i] != PowerSelection.NONE)
			{
				m_usedPowers[_counter].gameObject.SetActive(true);
				m_usedPowers[_counter].setTextureByName(FastPacePowerUps.getFastPacePowerTextureFromId(FastPaceBackEnd.Instance.PassivePowerUpIds[i]));
				_counter += 1;
			}
		}

		bool isBestTime = false;
		m_isBestScore = false;
		// Must run before the stamps are checked, since it supplies both best flags.
		FastPaceBackEnd.Instance.endGameResultCalculation(out m_isBestScore, out isBestTime);
		
		//Update the Gold
		m_totalGold.text = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD).ToString("N0");
		iTween.MoveTo(gameObject, m_oriPosition, 0.5f);
		m_uiPanel.hideTheBottomPanel();

		// The staged waits add up to 1.9 seconds, plus 0.35 for each best stamp shown, so at most
		// 2.6 seconds.
		yield return new WaitForSeconds(0.3f);
		
		m_board.hideAllTiles();
		
		yield return new WaitForSeconds(0.2f);
		
		m_score.gameObject.SetActive(true);
		m_score.text = FastPaceBackEnd.Instance.StrScore;
		iTween.PunchScale(m_score.gameObject, m_score.gameObject.transform.localScale*1.03f, 0.3f);

		AudioManager.Instance.PlaySoundEffect(Audio.FP_SHOWRESULT_1);

		yield return new WaitForSeconds(0.3f);
		
		m_totalTime.gameObject.SetActive(true);
		float totalPlayTime = FastPaceBackEnd.Instance.TotalPlayTime;
		// Minutes and seconds, each floored and padded to two digits. Example: 125.7 seconds gives
		// 2 and 5, shown as 02:05.
		m_totalTime.text = string.Format("{0:00}:{1:00}", Mathf.Floor(totalPlayTime / 60), Mathf.Floor(totalPlayTime % 60));
		iTween.PunchScale(m_totalTime.gameObject, m_totalTime.gameObject.transform.localScale*1.05f, 0.3f);

		AudioManager.Instance.PlaySoundEffect(Audio.FP_SHOWRESULT_2);

		yield return new WaitForSeconds(0.3f);
		
		m_earnedGold.gameObject.SetActive(true);
		m_earnedGold.text = FastPaceBackEnd.Instance.StrGold;
		iTween.PunchScale(m_earnedGold.gameObject, m_earnedGold.gameObject.transform.localScale*1.05f, 0.3f);

		AudioManager.Instance.PlaySoundEffect(Audio.FP_SHOWRESULT_3);

		yield return new WaitForSeconds(0.3f);

		if(m_isBestScore)
		{
			m_bestScoreStamp.gameObject.SetActive(true);
			m_bestScoreStamp.startAnimate(0.0f, 0.25f, 2.5f, Audio.BEST_RESULT);
			
			yield return new WaitForSeconds(0.35f);
		}

		if(isBestTime)
		{
			m_bestTimeStamp.gameObject.SetActive(true);
			m_bestTimeStamp.startAnimate(0.0f, 0.25f, 2.5f, Audio.BEST_RESULT);
			
			yield return new WaitForSeconds(0.35f);
		}

		m_buttons.SetActive(true);
		iTween.FadeFrom(m_buttons, 0.0f, 0.5f);
		
		yield return new WaitForSeconds(0.5f);

		// Runs before m_isShown is set, so any reward popup is already queued before a restart is
		// accepted.
		stackTutorialIfAny();
		m_isShown = true;
	}

	void onRefreshYourGold()
	{
		m_totalGold.text = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD).ToString("N0");
	}

	void stackTutorialIfAny()
	{
		// The counter value picks the reward: 1 grants 2000 gold, 2 grants 5000 gold, and any
		// other value does nothing. Either case queues a tutorial popup whose callback refreshes
		// the total-gold label, then saves both the inventory and the player save.
		int _count = PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.FP_GAMECOUNT, string.Empty);

		if(_count == 1)
		{
			PopUpTutorialBigPrompt _pop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP, GlobalDefination.PopInsertType.QUEUE) as PopUpTutorialBigPrompt;
			
			_pop.setTitle(string.Empty);
			_pop.setTextMessage(StringTable.getString(171));
			_pop.setTutorialPic(Util.getSpriteByName("blitz_unlock_01", false));
			_pop.setTheCallback(onRefreshYourGold);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, 2000);
			PlayerSystem.getInstance().getInventory().Save();
			PlayerSaveSystem.getInstance().Save();
			AudioManager.Instance.PlaySoundEffect(Audio.LEVEL_UP2);
		}
		else if(_count == 2)
		{
			PopUpTutorialBigPrompt _pop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP, GlobalDefination.PopInsertType.QUEUE) as PopUpTutorialBigPrompt;
			
			_pop.setTitle(string.Empty);
			_pop.setTextMessage(StringTable.getString(172));
			_pop.setTutorialPic(Util.getSpriteByName("blitz_unlock_02", false));
			_pop.setTheCallback(onRefreshYourGold);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, 5000);
			PlayerSystem.getInstance().getInventory().Save();
			PlayerSaveSystem.getInstance().Save();
			AudioManager.Instance.PlaySoundEffect(Audio.LEVEL_UP2);
		}
	}
}
