/*
 * Runs the main menu scene and its slide into the game-mode selection view. Pressing play sets
 * m_inGameMode and m_changingScene, then a coroutine fades out the menu buttons, slides the middle
 * and front background layers left and raises the logo; back reverses this. m_changingScene blocks
 * play and back input until the running coroutine clears it. A rewarded "fairy" button is shown
 * when a video is available, at least one game has been played and a cooldown stored in
 * PlayerPrefs has passed. Its popup callbacks chain from the offer through the video to granting
 * gold or fast-pace entries.
 */
using UnityEngine;
using System.Collections;
using System;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it refers to the most recently started menu.
	/// </summary>
	public static MainMenu m_instance = null;
	
	/// <summary>
	/// True while the mode-selection view is shown; onMainMenuClickBack uses it to decide whether
	/// back is handled here.
	/// </summary>
	protected bool m_inGameMode = false;
	/// <summary>
	/// True while a transition coroutine runs; play and back presses are ignored until it is
	/// cleared.
	/// </summary>
	protected bool m_changingScene = false;  
	
	public GameObject m_mainMenuButtons;
	public SpriteRenderer m_spriteBack;
	public SpriteRenderer m_spriteMiddle;
	public SpriteRenderer m_spriteFront;   
   
	public SpriteButtonFadeInOut m_fastPaceButton;
    public SpriteButtonFadeInOut m_hiveModeButton;
	
	public SpriteButtonBasic m_backToMainMenuButton;
    public SpriteButtonAnimation m_fairyButton;	
	
	public GameObject m_gplayButton;
	public GameObject m_logoObject;
	public SpriteButtonBasic m_storeButton;   
   
    public GameObject m_moreGamesObj;
   
    /// <summary>
    /// Sprite sizes captured in Start; the width differences to the back layer give the slide
    /// distance for the other two layers.
    /// </summary>
    protected Vector3	m_bgBackSize;
    protected Vector3	m_bgMiddleSize;
    protected Vector3	m_bgFrontSize;		
	protected PopUpFairy m_fairyPop;	
    /// <summary>
    /// Chosen by randomGoldenFairyReward when the fairy is clicked, then read when granting the
    /// reward and for the analytics labels.
    /// </summary>
    protected bool m_isFairyRewardGold = false;
    protected int m_fairyRewardAmount;
	
	void Start ()
	{                           
		m_bgBackSize = m_spriteBack.sprite.bounds.size;
		m_bgMiddleSize = m_spriteMiddle.sprite.bounds.size;
		m_bgFrontSize = m_spriteFront.sprite.bounds.size;

        MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.HIVE_MODE, 0.6f, 0.6f);
		
		m_inGameMode = false;
		m_changingScene = false;
		m_instance = this;
		// The store stays unavailable on the main view; setChangingToGameModeSelection enables it
		// once the basic tutorial is done.
		m_storeButton.setAvailable(false);
		refreshFastPaceButton();
		FastPaceBackEnd.resetSessionGameCount();
		TutorialSystem.checkFPActivatedTutorial();
	}
	
    public void refreshFastPaceButton() {
        // A GAMECOUNT of 0 keeps fast-pace disabled; 1 or more enables it.
        if (PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty) < 1)
            m_fastPaceButton.disableButtonFunc();
        else
            m_fastPaceButton.enableButtonFunc();
    }
    
    public void refreshStoreButton() {
        if (!PlayerSystem.getInstance().getSetting().isBasicTutorialDone)
            m_storeButton.setButtonDisabled();
        else
            m_storeButton.setButtonEnabled();
    }
   
	/// <summary>
	/// Wipes settings, save data, tutorial inventory, meta data and high scores, saves, then sets
	/// up the basic tutorial again and saves through PlayerSaveSystem. toggleDebugConsole calls it.
	/// </summary>
	private void reset(params string[] args)
	{
		PlayerSystem.getInstance().getSetting().resetSetting();			
		PlayerSystem.getInstance().getGameData().clearSaveData();
		PlayerSystem.getInstance().getInventory().resetTutorialInventory();
		PlayerSystem.getInstance().getMetaData().reset();
		PlayerSystem.getInstance().getHighScores().reset();         
		PlayerSystem.getInstance().saveEndGame();
        m_fastPaceButton.disableButtonFunc();

		TutorialSystem.getInstance();
		TutorialSystem.getInstance().setupBasicTutorial();
		PlayerSaveSystem.getInstance().Save();
	}
		   
	private void changeToBeginGame()
	{       
        // An existing save resumes straight into the game; otherwise the game count decides the
        // path.
        if (PlayerSystem.getInstance().getGameData().HasSaveGame) {
			GameSystem.startAdvertisementInterstitialPeriod(false);
			PlayerSystem.getInstance().getGameData().resetHiveBoostsVars();
            GameSystem.changeScene(GlobalDefination.Scene.IN_GAME, 0.6f, 0.6f);
        }
        else
        {
            int gameCount = PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty);
            // Only after more than one game does the player reach BEGIN_GAME; counts 0 and 1 start
            // a new game with preset boosts.
            if (gameCount > 1)
                GameSystem.changeScene(GlobalDefination.Scene.BEGIN_GAME, 0.6f, 0.6f);
            else {
                PlayerSystem.getInstance().getGameData().newGame();
			    // Slot 0 always gets Boost_04. A count of 0 also puts Boost_05 in slot 1 and
			    // resets the first-game shop, while a count of 1 leaves slot 1 at NONE.
			    HiveBoostId[] hbs = new HiveBoostId[4];
			    hbs[0] = HiveBoostId.Boost_04;
                if (gameCount == 0){
                    hbs[1] = HiveBoostId.Boost_05; 
                    ShopSystem.getInstance().resetFirstGameShop();
                }
                else
                    hbs[1] = HiveBoostId.NONE;                
                hbs[2] = HiveBoostId.NONE;
                hbs[3] = HiveBoostId.NONE;
				
				PlayerSystem.getInstance().getGameData().setHiveBoosts(hbs);
				PlayerSystem.getInstance().getGameData().resetHiveBoostsVars();
                GameSystem.changeScene(GlobalDefination.Scene.IN_GAME, 0.6f, 0.6f);
            }
        }
	}
	
	private void onMainMenuClickPlay()
	{			
		if(m_changingScene)
			return;

        // Play works only from the main view; checkFairyAvailable runs before the slide so the
        // fairy button matches the current conditions.
        if (!m_inGameMode) {
            m_inGameMode = true;
            m_changingScene = true;
            checkFairyAvailable();          
            StartCoroutine(setChangingToGameModeSelection());
        }
	}

	private void onMainMenuClickFastPace()
	{
        if (!m_fastPaceButton.isDisable)
        {
            int gameCount = PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.FP_GAMECOUNT, string.Empty);
            // After at least one fast-pace game, the player goes to the selection scene with its
            // music. On the first play, the back end is initialised and the mode starts directly
            // with the music stopped.
            if (gameCount >= 1) {
                GameSystem.changeScene(GlobalDefination.Scene.FASTPACE_SELECTION, 0.6f, 0.6f);
                MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.FASTPACE_SELECTION, 1.5f, 0.5f);
            }
            else {
                FastPaceBackEnd.Instance.initialization();
                GameSystem.changeScene(GlobalDefination.Scene.FASTPACE_MODE, 0.6f, 0.6f);
                MonoSingleton<AudioManager>.Instance.StopBGM(true, 0.6f);
            }
        }
        else
        {
            // A disabled button still answers taps, with a queued information popup.
            PopUpConfirmation pop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_INFORMATION,GlobalDefination.PopInsertType.QUEUE) as PopUpConfirmation;
            pop.setTextMessage(StringTable.getString(170).ToUpper());
        }
	}
	
	private void onMainMenuGPlayClick()
	{
        MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_GPLAY_SETTING, GlobalDefination.PopInsertType.QUEUE);
	}
	
	public void openOptionPop()
	{
        MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_OPTION, GlobalDefination.PopInsertType.QUEUE);		
	}
	
	public void onMainMenuClickHelp()
	{
        MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_HELP, GlobalDefination.PopInsertType.QUEUE);
	}
	
	public void onMainMenuStoreClick()
	{		
        PopUpShop pop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_MENU_STORE, GlobalDefination.PopInsertType.QUEUE ) as PopUpShop;
        pop.setShopTabType(GlobalDefination.ShopTabType.ITEM);
        pop.setOpenPlace(PopUpShop.ShopOpenPlace.MAIN_MENU);
        // Re-checks the fairy button when the shop closes.
        pop.setCloseCallback(checkFairyAvailable);
        
    }	

	
	public void onMainMenuClickAliensCollection()
	{
        GameSystem.showMoreGames();
        
	}
	
	public void toggleDebugConsole()
	{
		reset();
	}
	
	/// <summary>
	/// Returns true when the press was consumed, during a transition or on the way back from the
	/// mode view, and false on the main view.
	/// </summary>
	public bool onMainMenuClickBack()
	{		
		if(m_changingScene)
			return true;
		
		if(m_inGameMode)
		{	
			m_inGameMode = false;
			m_changingScene = true;
			StartCoroutine(setChangingBackToMainMenu());
			return true;
		}		                         
		return false;
	}
	
	private void checkFairyAvailable()
	{
        if (GoogleAdsAgent.Instance.isVideoAvailable()
            && PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty) >= 1
            && checkFairyTime()) {
            // The active state is only changed when it differs from the wanted one.
            if (!m_fairyButton.gameObject.activeSelf)
                m_fairyButton.gameObject.SetActive(true);
        }
        else
            if (m_fairyButton.gameObject.activeSelf)
                m_fairyButton.gameObject.SetActive(false);			
	}
	
	private bool checkFairyTime()
	{
		if (PlayerPrefs.HasKey("hFairy"))
		{
			// Reads the UTC tick count written by setNewFairyTime; with no stored key, the fairy
			// is always allowed.
			DateTime wantedTime = new DateTime(long.Parse(PlayerPrefs.GetString("hFairy")));
			if (DateTime.UtcNow < wantedTime)
				return false;
			else
				return true;
		}
		else
			return true;
	}
	
	private void setNewFairyTime()
	{
		// The cooldown ends 600 s (10 minutes) from now, stored as a tick string in PlayerPrefs.
		DateTime nextFairyTime = DateTime.UtcNow.AddSeconds(600);
		PlayerPrefs.SetString("hFairy", nextFairyTime.Ticks.ToString());
	}
	
	private void onClickedFairyButton()
	{
		// open pop fairy
        m_fairyPop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_FAIRY, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpFairy;

        // The reward kind and amount are fixed before the popup shows them, so the popup, the
        // analytics events and onFairyReward all use the same values.
        m_isFairyRewardGold = GameSystem.getInstance().randomGoldenFairyReward(out m_fairyRewardAmount);       
		m_fairyPop.setPopUpContent(m_isFairyRewardGold, m_fairyRewardAmount);
		m_fairyPop.setFairyPopUp(onFairyWatchVideo);
	}
	
	private void onFairyWatchVideo(bool _watch)
	{
		if(_watch)
		{
            // Audio is paused and m_isWatchingVideo set only when showVideoAds reports that the
            // video started; onFairyVideoDone undoes both. The analytics label reads e.g.
            // "GOLD_50".
            if (GoogleAdsAgent.Instance.showVideoAds(onFairyVideoDone)) {
                AudioListener.pause = true;
                GameSystem.m_isWatchingVideo = true;
                m_fairyButton.gameObject.SetActive(false);
				
				GAAgent.Instance.sendEvent("Golden_Alien", "Yes", (m_isFairyRewardGold ? "GOLD_" : "FPTicket_")  + m_fairyRewardAmount.ToString(), 1);
            }
            else {
                // When no video can be shown, a dialog appears and the fairy button stays visible.
                PluginAgent.Instance.callDialogBox(string.Empty, 
                                                   StringTable.getString(244), 
                                                   StringTable.getString(StringTableKey.OK), 
                                                   null, true);
            }
		}
		else // refuse option
		{
			m_fairyButton.setFlyAway();
			
			GAAgent.Instance.sendEvent("Golden_Alien", "No", (m_isFairyRewardGold ? "GOLD_" : "FPTicket_")  + m_fairyRewardAmount.ToString(), 1);
		}
		// The cooldown restarts on every path: watched, failed to show or refused.
		setNewFairyTime();
	}
	
	private void onFairyVideoDone(bool _success)
	{
        AudioListener.pause = false;
        GameSystem.m_isWatchingVideo = false;
        // Success switches the same popup to its claim state, which leads to onFairyReward;
        // failure closes it without a reward.
        if (_success) {
            m_fairyPop.setClaimPopUp(onFairyReward);
		}
        else {
            m_fairyPop.closeThePop();
        }
	}
	
	private void onFairyReward()
	{
		// open pop in pop show reward
        if (m_isFairyRewardGold)
        {
            // Only gold also counts toward the COLLECT_GOLD achievement; fast-pace entries are
            // added to the inventory only.
            PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, m_fairyRewardAmount);
            GameSystem.getInstance().m_popInPop.setTheContents(ItemID.GOLD, m_fairyRewardAmount);
            GameSystem.getInstance().m_popInPop.startAnimate();
            PlayerSystem.getInstance().getMetaData().addIntoAchievement(GlobalDefination.AchievementType.COLLECT_GOLD, string.Empty, m_fairyRewardAmount);
        }
        else
        {
            PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.FP_EXENTRY, m_fairyRewardAmount);
            GameSystem.getInstance().m_popInPop.setTheContents(ItemID.FP_EXENTRY, m_fairyRewardAmount);
            GameSystem.getInstance().m_popInPop.startAnimate();
        }
        PlayerSystem.getInstance().saveAfterShop();
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
	}
	
	private IEnumerator setChangingToGameModeSelection()
	{					      
		// The cross promotion is tried once the tutorial is done, and only while the static flag
		// is unset. If it isn't ready, the flag stays false and the next play tries again.
		if (PlayerSystem.getInstance().getSetting().isBasicTutorialDone && !GameSystem.m_isStartUpAdsShown) {
            if (GoogleAdsAgent.Instance.showCrossPromotion()) {
                GameSystem.m_isStartUpAdsShown = true;
            }
            else
                Debug.Log("Interstitials Start up is not ready yet");			
        }
		                   
		iTween.FadeTo(m_mainMenuButtons, 0f, 0.25f);           
		
		// Waiting for the 0.25 s fade to finish before deactivating keeps it from being cut off.
		yield return new WaitForSeconds(0.25f );
		
		// The buttons stay unavailable during the slide so they can't be tapped mid-move.
		m_backToMainMenuButton.setAvailable(false);
		m_hiveModeButton.setAvailable(false);
		m_fastPaceButton.setAvailable(false);
		  
		m_mainMenuButtons.SetActive(false);
		
		Vector3 newPosition = m_spriteMiddle.gameObject.transform.position;
		// Moves the middle layer left by its extra width over the back layer; e.g. back 20 and
		// middle 26 wide shifts it 6 units left.
		newPosition.x = newPosition.x - (m_bgMiddleSize.x-m_bgBackSize.x);
		
		iTween.MoveTo(m_spriteMiddle.gameObject,iTween.Hash("position",newPosition,"time",1f,"easeType",iTween.EaseType.easeOutQuad));
		
		newPosition = m_spriteFront.gameObject.transform.position;
		newPosition.x = newPosition.x - (m_bgFrontSize.x-m_bgBackSize.x);
		
		iTween.MoveTo(m_spriteFront.gameObject,iTween.Hash("position",newPosition,"time",1f,"easeType",iTween.EaseType.easeOutQuad));
		
		Vector3 posTo = m_logoObject.transform.position + new Vector3(0f,400f,0f);
		iTween.MoveTo(m_logoObject,iTween.Hash("position",posTo,"time",1f,"easeType",iTween.EaseType.easeOutQuad));
		
		// This matches the 1 s tweens, so the buttons come back only after everything has settled.
		yield return new WaitForSeconds(1f);
		m_backToMainMenuButton.setAvailable(true);
		m_hiveModeButton.setAvailable(true);
		m_fastPaceButton.setAvailable(true);
		if (PlayerSystem.getInstance().getSetting().isBasicTutorialDone)
		    m_storeButton.setAvailable(true);
		m_changingScene = false;
	}
	
	private void onMainMenuButtonsFadeOff()
	{
		m_mainMenuButtons.SetActive(false);
		// Repeats the layer slide of setChangingToGameModeSelection, without the waits or the
		// button toggling.
		Vector3 newPosition = m_spriteMiddle.gameObject.transform.position;
		newPosition.x = newPosition.x - (m_bgMiddleSize.x-m_bgBackSize.x);
		
		iTween.MoveTo(m_spriteMiddle.gameObject,iTween.Hash("position",newPosition,"time",1f,"easeType",iTween.EaseType.easeOutQuad));
		
		newPosition = m_spriteFront.gameObject.transform.position;
		newPosition.x = newPosition.x - (m_bgFrontSize.x-m_bgBackSize.x);
		
		iTween.MoveTo(m_spriteFront.gameObject,iTween.Hash("position",newPosition,"time",1f,"easeType",iTween.EaseType.easeOutQuad));
	}
	
	private IEnumerator setChangingBackToMainMenu()
	{
		m_storeButton.setAvailable(false);
		
		Vector3 posTo = m_logoObject.transform.position - new Vector3(0f,400f,0f);
		iTween.MoveTo(m_logoObject,iTween.Hash("position",posTo,"time",1f,"easeType",iTween.EaseType.easeOutQuad));
		
		Vector3 newPosition = m_spriteMiddle.gameObject.transform.position;
		// Adding the same width differences that were subtracted on the way in returns the layers
		// to their starting x.
		newPosition.x = newPosition.x + (m_bgMiddleSize.x-m_bgBackSize.x);
		
		iTween.MoveTo(m_spriteMiddle.gameObject,iTween.Hash("position",newPosition,"time",1f,"easeType",iTween.EaseType.easeOutQuad));
		
		newPosition = m_spriteFront.gameObject.transform.position;
		newPosition.x = newPosition.x + (m_bgFrontSize.x-m_bgBackSize.x);
		
		iTween.MoveTo(m_spriteFront.gameObject,iTween.Hash("position",newPosition,"time",1f,"easeType",iTween.EaseType.easeOutQuad));
		
		yield return new WaitForSeconds(1f);
		
		m_mainMenuButtons.SetActive(true);
		
		iTween.FadeTo(m_mainMenuButtons, iTween.Hash("alpha",1f,"time",0.25f,"easeType",iTween.EaseType.linear));
		
		// m_changingScene is cleared as soon as the 0.25 s fade-in starts, so input is accepted
		// before it finishes.
		m_changingScene = false;
	}
}
