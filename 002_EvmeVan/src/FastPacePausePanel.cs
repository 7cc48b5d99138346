/*
 * Runs the in-game pause overlay for the fast-paced mode. Showing it pauses the back-end timer,
 * switches off UI updates, slides the panel up and hides the board tiles and bottom panel;
 * resuming reverses those steps. Quit and restart each go through a confirmation popup before any
 * scene change. showThePausePanelImmediately skips the animation, halts any running slide and
 * raises BaseBoardSystem.m_emergencyClickStatus, which hideThePanel checks before restoring play.
 */
using UnityEngine;
using System.Collections;

//This class purely handles UI manipulation only.
public class FastPacePausePanel : MonoBehaviour 
{
	public FastPaceUiPanel m_uiPanel;
	public FastPaceBoard m_board;

	//Buttons
	public SpriteButtonToggle m_soundToggleButton;
	public SpriteButtonToggle m_musicToggleButton;
	public SpriteButtonWithText m_restartButton;
	public SpriteButtonWithText m_resumeButton;
	
	//Sections
	public GameObject m_buttons;
	public GameObject m_bg;
	
	//Labels
	public TextMesh m_lblTitle;
	public TextMesh m_lblBestTime;
	public TextMesh m_lblBestScore;

	//DynamicLabel
	public TextMesh m_txtBestTime;
	public TextMesh m_txtBestScore;
	
	//Misc properties
	protected Vector3 m_oriPosition = new Vector3(0, 0, 80);
	
	void Start()
	{
		// The toggle textures start from the audio manager's current on/off state, and each toggle
		// handler reads that state again after flipping it.
		m_musicToggleButton.setTexture(AudioManager.Instance.m_bgmOnOff);
		m_soundToggleButton.setTexture(AudioManager.Instance.m_sfxOnOff);
		m_restartButton.setTextStr(StringTable.getString(271).ToUpper());
		m_resumeButton.setTextStr(StringTable.getString(272).ToUpper());
		
		m_lblTitle.text = StringTable.getString(270).ToUpper();
		m_lblBestTime.text = StringTable.getString(133).ToUpper();
		m_lblBestScore.text = StringTable.getString(132).ToUpper();
		
		m_txtBestTime.text = PlayerSystem.getInstance().getHighScores().StrFPBestTime;
		m_txtBestScore.text = PlayerSystem.getInstance().getHighScores().StrFPBestScore;
		gameObject.SetActive(false);
	}

	void onOptQuitGame()
	{
		PopUpConfirmation _pop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_CONFIRMATION, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpConfirmation;
		_pop.setTextMessage(StringTable.getString(55).ToUpper());
		_pop.setTheCallback(onConfirmationQuitGame);
	}

	void onConfirmationQuitGame(bool _yes)
	{
		if(_yes)
		{
			FastPaceBackEnd.Instance.selfDestroy();
			GameSystem.changeScene(GlobalDefination.Scene.MAIN_MENU, 0.6f, 0.6f);
			AudioManager.Instance.StopAllLoopSound();
			AudioManager.Instance.ChangeBGM(Music.HIVE_MODE, 1.5f, 0.5f);
		}
	}

	public void onOptResumeGame()
	{
		// Clears the flag raised by the immediate show, so hideThePanel's final check passes and
		// the timer restarts.
		if(BaseBoardSystem.m_emergencyClickStatus)
		{
			BaseBoardSystem.m_emergencyClickStatus = false;
		}

		// Started by name so that StopCoroutine with the same string can halt it.
		StartCoroutine("hideThePanel");
	}

	void onOptToggleSound()
	{
		LogUtil.Log("onOptToggleSound");
		AudioManager.Instance.ToggleSFX();
		m_soundToggleButton.setTexture(AudioManager.Instance.m_sfxOnOff);
	}
	
	void onOptToggleMusic()
	{
		LogUtil.Log("onOptToggleMusic");
		AudioManager.Instance.ToggleBGM();
		m_musicToggleButton.setTexture(AudioManager.Instance.m_bgmOnOff);
	}

	void onOptHelp()
	{
		LogUtil.Log("onOptHelp");
		MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_HELP, GlobalDefination.PopInsertType.IMMEDIATE);
	}

	void onOptRestart()
	{
		PopUpConfirmation _pop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_CONFIRMATION, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpConfirmation;
		_pop.setTextMessage(StringTable.getString(138).ToUpper());
		_pop.setTheCallback(onConfirmationRestartGame);
	}

	void onConfirmationRestartGame(bool _yes)
	{
		if(_yes)
		{
			GameSystem.changeScene(GlobalDefination.Scene.FASTPACE_SELECTION, 0.6f, 0.6f);
			AudioManager.Instance.StopAllLoopSound();
			AudioManager.Instance.ChangeBGM(Music.FASTPACE_SELECTION, 1.5f, 0.5f);
		}
	}

	public void showThePausePanel()
	{
		AudioManager.Instance.PlaySoundEffect(Audio.FP_PAUSE_IN);
		gameObject.SetActive(true);
		m_uiPanel.setUpdateOff();
		FastPaceBackEnd.Instance.pauseTimer();
		StartCoroutine("animateThePanel");
	}

	IEnumerator animateThePanel()
	{
		gameObject.transform.position -= new Vector3(0.0f, 400.0f, 0.0f);

		m_bg.SetActive(true);
		m_buttons.SetActive(true);

		iTween.MoveTo(gameObject, m_oriPosition, 0.5f);
		m_uiPanel.hideTheBottomPanel();

		yield return new WaitForSeconds(0.3f);
		
		m_board.hideAllTiles();
	}

	IEnumerator hideThePanel()
	{
		AudioManager.Instance.PlaySoundEffect(Audio.FP_PAUSE_OUT);
		iTween.MoveTo(gameObject, m_oriPosition - new Vector3(0.0f, 400.0f, 0.0f), 0.5f);

		m_board.showAllTiles();
		
		yield return new WaitForSeconds(0.1f);

		m_uiPanel.showTheBottomPanel();

		yield return new WaitForSeconds(0.4f);
		
		// While the flag is set, the panel stays active, UI updates stay off and the timer stays
		// paused, even after the slide-out.
		if(!BaseBoardSystem.m_emergencyClickStatus)
		{
			//Reset and deactivate the panel
			gameObject.transform.position = m_oriPosition;
			gameObject.SetActive(false);
			m_uiPanel.setUpdateOn();
			FastPaceBackEnd.Instance.startTimer();
		}
	}

	public void showThePausePanelImmediately()
	{
		// Stops the slide tween and both coroutines first, so none of them moves or deactivates
		// the panel after it snaps into place.
		iTween.Stop(gameObject);
		StopCoroutine("hideThePanel");
		StopCoroutine("animateThePanel");

		gameObject.SetActive(true);
		gameObject.transform.position = new Vector3(m_oriPosition.x, m_oriPosition.y, 60.0f);
		m_uiPanel.setUpdateOff();
		FastPaceBackEnd.Instance.pauseTimer();
		BaseBoardSystem.m_emergencyClickStatus = true;

		//PrepareUI
		m_board.hideAllTiles();
		m_uiPanel.hideTheBottomPanel();
		// Loop sounds are only held temporarily here; the quit and restart confirmations call
		// StopAllLoopSound instead.
		AudioManager.Instance.TemporaryStopAllLoopSound();
	}
}
