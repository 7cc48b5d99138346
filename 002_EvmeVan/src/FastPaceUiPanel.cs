/*
 * Drives the blitz HUD. Start wires the buttons, records rest scales, registers with
 * FastPaceBackEnd and starts the round coroutine. From then on, Update copies the back end's
 * strings and percentages into the HUD each frame until setUpdateOff. The round starts once the
 * board's tiles stop moving: either at once, or in a first blitz game after the help pop-up
 * closes. At time-up, showEndGame shows the banner and hands back to the board TIME_UP_SHOW_TIME
 * seconds later. showEndGameResult then swaps the banner for the end panel.
 */
using System.Collections;
using UnityEngine;

/*
 * Blitz mode HUD: timer, score, gold, level, the active power-up and pause. It starts the board and the round, and
 * shows the round's end: the time-up banner, then the end panel.
 */
public class FastPaceUiPanel : MonoBehaviour
{
	// The blitz tutorial shows once, in the first blitz game.
	private const string FP_TUTORIAL = "FastPaceTutorial";
	/// <summary>
	/// Seconds the time-up banner stays before endGameBannerShown calls the board.
	/// </summary>
	private const float TIME_UP_SHOW_TIME = 1.5f;

	public FastPaceBoard m_board;
	public FastPacePausePanel m_pausePanel;
	public FastPaceEndPanel m_endPanel;

	public TextMesh m_timerTextMesh;
	public Transform m_timerBar;
	public TextMesh m_scoreTextMesh;
	public TextMesh m_goldTextMesh;
	public TextMesh m_levelTextMesh;
	public Transform m_levelBar;

	public SpriteButtonBasic m_activePowerUpButtons;
	public BasicSpriteSetup m_activePowerUpIcon;
	public TextMesh m_activePowerUpTextMesh;
	public SpriteButtonBasic m_pauseButton;
	public GameObject m_bottomPanel;

	public GameObject m_supremeAlien;
	// The supreme reward's multiplier and time left.
	public GameObject m_supremeMode;
	public TextMesh m_supremeTextMesh;
	public TextMesh m_supremeTimerTextMesh;

	public GameObject m_endGameBanner;
	public FloatingObjects m_floatingObjectPrefab;

	// Where the score and the gold are shown: their effects fly there.
	public Vector3 m_scoreEffectsPosition;
	public Vector3 m_earnedGoldEffectsPosition;

	/// <summary>
	/// Gates the per-frame HUD refresh in Update; setUpdateOff and setUpdateOn flip it.
	/// </summary>
	protected bool m_isUpdateOn = true;
	protected bool m_isGameStarted = false;
	/// <summary>
	/// Set by showEndGame and cleared by reviveForSecondChance. While it is set, OnApplicationPause
	/// opens no pause panel.
	/// </summary>
	protected bool m_isEndGameShown = false;
	/// <summary>
	/// Rest scales, taken in Start before any tween runs. The pulse animations scale from them, and
	/// the stop and fade-out methods restore them.
	/// </summary>
	protected Vector3 m_timerScale;
	protected Vector3 m_supremeAlienScale;

	void Start()
	{
		// The action names match this panel's own onActivePowerUpClick and onFastPacePause, with
		// this gameObject as the receiver. This is how the private handler gets reached, so the
		// names must stay in step.
		m_activePowerUpButtons.message = GlobalDefination.ControllerAction.onActivePowerUpClick;
		m_activePowerUpButtons.messagee = gameObject;
		m_pauseButton.message = GlobalDefination.ControllerAction.onFastPacePause;
		m_pauseButton.messagee = gameObject;

		// Must be taken before startWarningAnimation or startAnimateSupremeAlien first runs, or a
		// pulsed size would be saved as the rest size.
		m_timerScale = m_timerTextMesh.transform.localScale;
		m_supremeAlienScale = m_supremeAlien.transform.localScale;
		m_supremeAlien.SetActive(false);
		m_supremeMode.SetActive(false);
		m_endGameBanner.SetActive(false);

		FastPaceBackEnd.Instance.setUiPanel(this);
		m_board.initFastPaceBoard();

		// With no active power-up chosen, the icon is left as it is and the button is dimmed.
		// updateActivePowerUp still writes the use-count text either way.
		if (FastPaceBackEnd.Instance.ActivePowerUpId != PowerSelection.NONE)
		{
			m_activePowerUpIcon.setTextureByName(FastPacePowerUps.getFastPacePowerTextureFromId(FastPaceBackEnd.Instance.ActivePowerUpId));
		}
		else
		{
			m_activePowerUpButtons.setButtonEnabledDim(false);
		}
		updateActivePowerUp();
		updateHud();

		StartCoroutine(startTheRound());
	}

	IEnumerator startTheRound()
	{
		// The tiles fall in first.
		while (m_board.m_movementScript.isMovementTriggered)
		{
			yield return null;
		}

		// A seen tutorial starts the round here. Otherwise the round is started later by
		// startTheGameFromTutorial, not by onStartGame in this method.
		if (PlayerSystem.getInstance().getSetting().isMiniTutorialShown(FP_TUTORIAL))
		{
			onStartGame();
		}
		else
		{
			// The board is up and the blitz help page shows; the round starts when it closes.
			m_board.setTutorialRun();
			MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_HELP, GlobalDefination.PopInsertType.QUEUE);
			// Waits until no pop-up is running at all, not just the help page.
			while (PopUpManager.isPopRunning)
			{
				yield return null;
			}
			FastPaceBackEnd.Instance.startTheGameFromTutorial();
		}
	}

	void Update()
	{
		if (m_isUpdateOn)
		{
			updateHud();
		}
	}

	/// <summary>
	/// Each bar's x scale is set straight to a back-end percent value, so that value acts as a
	/// scale factor. For example, 0.5 gives half the width of scale 1.
	/// </summary>
	protected void updateHud()
	{
		FastPaceBackEnd backEnd = FastPaceBackEnd.Instance;

		m_timerTextMesh.text = backEnd.StrCounterTimer;
		Vector3 barScale = m_timerBar.localScale;
		barScale.x = backEnd.PercentCounterTimer;
		m_timerBar.localScale = barScale;

		m_scoreTextMesh.text = backEnd.StrScore;
		m_goldTextMesh.text = backEnd.StrGold;

		m_levelTextMesh.text = backEnd.StrLevel;
		barScale = m_levelBar.localScale;
		barScale.x = backEnd.PercentLevel;
		m_levelBar.localScale = barScale;

		// The supreme timer text is only refreshed while the supreme alien runs; otherwise it
		// keeps its last text.
		if (backEnd.isSupremeAlienRunning)
		{
			m_supremeTimerTextMesh.text = backEnd.StrSupremeTimer;
		}
	}

	void OnApplicationPause(bool _pause)
	{
		// Only a pause (true), during a started round and before time-up, opens the pause panel; a
		// resume does nothing here.
		if (_pause && m_isGameStarted && !m_isEndGameShown)
		{
			m_pausePanel.showThePausePanelImmediately();
		}
	}

	public void onStartGame()
	{
		// This flag is what lets OnApplicationPause show the pause panel from now on.
		m_isGameStarted = true;
		m_board.setGameStart();
		FastPaceBackEnd.Instance.startTimer();
		MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.FASTPACE_MODE, 1.5f, 0.5f);
	}

	public void setTutorialDone()
	{
		// Marks the tutorial seen and saves it, so startTheRound skips the help page in later
		// games.
		PlayerSystem.getInstance().getSetting().setMiniTutorialShown(FP_TUTORIAL);
		PlayerSystem.getInstance().saveFPTutorial();
	}

	public void setUpdateOff()
	{
		m_isUpdateOn = false;
	}

	public void setUpdateOn()
	{
		m_isUpdateOn = true;
	}

	public void hideTheBottomPanel()
	{
		m_bottomPanel.SetActive(false);
	}

	public void showTheBottomPanel()
	{
		m_bottomPanel.SetActive(true);
	}

	public Vector3 getTimerPosition()
	{
		return m_timerTextMesh.transform.position;
	}

	public Vector3 getLevelPosition()
	{
		return m_levelTextMesh.transform.position;
	}

	/// <summary>
	/// GOLD effects start at the gold position and every other type at the score position. The text
	/// gets a "+" in front, so "150" shows as "+150".
	/// </summary>
	public void addFloatingObjects(GlobalDefination.FloatingType _type, string _str)
	{
		Vector3 position = m_scoreEffectsPosition;
		if (_type == GlobalDefination.FloatingType.GOLD)
		{
			position = m_earnedGoldEffectsPosition;
		}

		FloatingObjects floating = (FloatingObjects)Instantiate(m_floatingObjectPrefab, position, Quaternion.identity);
		floating.setPicture(_type);
		floating.setFloatingText("+" + _str);
		floating.startAnimate();
	}

	// Pause and the active power-up

	public void onFastPacePause()
	{
		// A press while the board takes no input is dropped.
		if (BaseBoardSystem.isAvailableForInput)
		{
			m_pausePanel.showThePausePanel();
		}
	}

	private void onActivePowerUpClick()
	{
		// The click does nothing while the board takes no input or the back end says the power-up
		// can't be used now.
		if (!BaseBoardSystem.isAvailableForInput || !FastPaceBackEnd.Instance.isActivePowerUpUseable)
		{
			return;
		}

		// The power-up fires before the use is counted, so the last use still takes effect before
		// the button dims.
		m_board.activateActivePowerUp();
		// It answers whether a use is left.
		if (!FastPaceBackEnd.Instance.addActivePowerUpUseTime())
		{
			m_activePowerUpButtons.setButtonEnabledDim(false);
		}
		updateActivePowerUp();
	}

	public void updateActivePowerUp()
	{
		m_activePowerUpTextMesh.text = FastPaceBackEnd.Instance.StrActivePowerUpUseTime;
	}

	// The last seconds

	public void startWarningAnimation()
	{
		// Pulses the timer text between its rest scale and 1.2 times that scale, in 0.5 s steps,
		// until stopWarningAnimation.
		iTween.ScaleTo(m_timerTextMesh.gameObject, iTween.Hash("scale", m_timerScale * 1.2f, "time", 0.5f, "looptype", iTween.LoopType.pingPong));
	}

	public void stopWarningAnimation()
	{
		// Stopping can leave the text mid-pulse, so the recorded rest scale is put back.
		iTween.Stop(m_timerTextMesh.gameObject);
		m_timerTextMesh.transform.localScale = m_timerScale;
	}

	// The supreme alien

	public void showSupremeAlien()
	{
		// Cancels any pulse or fade still running from an earlier show and puts the scale back.
		// The fade call then makes the alien opaque again at once.
		iTween.Stop(m_supremeAlien);
		m_supremeAlien.transform.localScale = m_supremeAlienScale;
		m_supremeAlien.SetActive(true);
		// back from an earlier fade-out
		iTween.FadeTo(m_supremeAlien, 1f, 0f);
	}

	public void setSupremeModeHappens()
	{
		m_supremeMode.SetActive(true);
	}

	public void startAnimateSupremeAlien()
	{
		iTween.ScaleTo(m_supremeAlien, iTween.Hash("scale", m_supremeAlienScale * 1.1f, "time", 0.5f, "looptype", iTween.LoopType.pingPong));
	}

	public void fadeOutAnimatedSupremeAlien()
	{
		iTween.Stop(m_supremeAlien);
		m_supremeAlien.transform.localScale = m_supremeAlienScale;
		// iTween sends oncomplete to the tweened object by default. The handler lives on this
		// panel, so the target is set to this gameObject.
		iTween.FadeTo(m_supremeAlien, iTween.Hash("alpha", 0f, "time", 0.5f, "oncomplete", "onSupremeAlienFadedOut", "oncompletetarget", gameObject));
	}

	private void onSupremeAlienFadedOut()
	{
		// Both the alien and the supreme mode display are hidden only after the fade has finished.
		m_supremeAlien.SetActive(false);
		m_supremeMode.SetActive(false);
	}

	// The end of the round

	public bool isEndGameShown
	{
		get { return m_isEndGameShown; }
	}

	// Time is up: the banner shows, then the board counts the rest of the round.
	public void showEndGame()
	{
		// The flag is set first, so a pause during the banner opens no pause panel. The banner
		// then grows from zero size over 0.3 s.
		m_isEndGameShown = true;
		stopWarningAnimation();
		MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.FP_TIMES_UP);

		m_endGameBanner.SetActive(true);
		iTween.ScaleFrom(m_endGameBanner, Vector3.zero, 0.3f);
		StartCoroutine(endGameBannerShown());
	}

	IEnumerator endGameBannerShown()
	{
		yield return new WaitForSeconds(TIME_UP_SHOW_TIME);
		m_board.showEndGameDone();
	}

	public void reviveForSecondChance()
	{
		// Clearing the flag lets OnApplicationPause open the pause panel again in the revived
		// round.
		m_isEndGameShown = false;
		m_endGameBanner.SetActive(false);
	}

	public void showEndGameResult()
	{
		m_endGameBanner.SetActive(false);
		m_endPanel.showThePanel();
	}
}
