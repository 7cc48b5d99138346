/*
 * Builds the end-of-game results pop-up. When it is readied, it adds an optional hive-boost bonus
 * to the score, records the high score, and sums gold from hive level, collected aliens and energy
 * used. It also grants random power-up items, credits the balance, submits the score and
 * analytics, and saves. Results are kept in fields, and when the appearance finishes a coroutine
 * plays the bonus, best-result, item and booster animations before enabling the buttons. Later
 * clicks buy a gold booster, share, slide the pop-up away to view the hive, or continue to the
 * collection scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpEndGame : PopUpBase
{
	/// <summary>
	/// One entry per alien tier, indexed 0 to 4 by updateAlienCountRewards for ALIEN_04 through
	/// ALIEN_08, so the list needs at least five entries.
	/// </summary>
	public List<UiWithDoubleText> m_alienList;

	public SpriteButtonEndGoldBooster m_goldBooster;

	/// <summary>
	/// Slots for the random power-up items; must hold as many entries as updatePowerUpRewards
	/// receives packs, up to four from CalcPowerUpCount.
	/// </summary>
	public List<SpriteStampingEffect> m_powerUpRewards;

	public BasicUnitySpriteSetup m_extraPowerUpReward;

	public SpriteStampingEffect m_bestResult;

	public TextMesh m_Score;

	public TextMesh m_hiveLevel;

	public TextMesh m_hiveLevelReward;

	public TextMesh m_energyRewards;

	public TextMesh m_totalRewards;

	public SpriteButtonWithText m_btnContinue;

	public SpriteButtonWithText m_btnViewHive;

	public SpriteButtonBasic m_btnShare;

	public FloatingObjects m_scoreTween;

	public FloatingObjects m_goldTween;

	public TextMesh m_lblTitle;

	public TextMesh m_lblMessage;

	public TextMesh m_lblScore;

	public TextMesh m_lblBonus;

	public TextMesh m_lblTotalRewards;

	public TextMesh m_lblHiveLvl;

	public TextMesh m_lblEnergyUsed;

	public TextMesh m_lblGoldBooster;

	public TextMesh m_lblBestResult;

	/// <summary>
	/// Running base gold built up by the update methods in readyThePop; the booster share is kept
	/// apart.
	/// </summary>
	protected int m_goldReward;

	/// <summary>
	/// Half of the base gold, credited only when the gold booster is on, either in updateBalance or
	/// after a purchase.
	/// </summary>
	protected int m_goldBoosterReward;

	protected bool m_maxAlienScoreAnimation;

	protected bool m_maxAlienGoldAnimation;

	/// <summary>
	/// Score after the Supreme_07 bonus, clamped to int.MaxValue; this value is recorded, submitted
	/// and bucketed for analytics.
	/// </summary>
	protected int m_finalizeScore;

	protected bool m_isHighScore;

	/// <summary>
	/// How many power-up slots were filled; the appearing coroutine animates exactly this many.
	/// </summary>
	protected int m_powerItemsCount;

	/// <summary>
	/// Set when the pop-up is readied or hidden so the next onAppearingDone runs the reveal
	/// sequence once; cleared when that run starts or when the pop-up is reshown after a temporary
	/// hide.
	/// </summary>
	protected bool m_animating;

	protected bool m_viewingHive;

	/// <summary>
	/// Saved before sliding away for the hive view so onViewMyHiveClickAnywhere can slide back to
	/// it.
	/// </summary>
	protected Vector3 m_popPosition;

	protected float m_extraScorePercent;

	protected float m_extraGoldPercent;

	/// <summary>
	/// True while the pop-up is slid away and the mask forwards any tap; onBackPressed then slides
	/// back instead of continuing.
	/// </summary>
	protected bool m_onViewMyHiveNow;

	public override void readyThePop()
	{
		base.readyThePop();
		initLabels();
		m_btnContinue.setTextStr(StringTable.getString(264).ToUpper());
		m_btnViewHive.setTextStr(StringTable.getString(314).ToUpper());
		if (GameSystem.InGamePanel != null)
		{
			GameSystem.InGamePanel.setButtonAvailable(false);
		}
		m_goldReward = 0;
		m_powerItemsCount = 0;
		m_onViewMyHiveNow = false;
		int score = (int)PlayerSystem.getInstance().getGameData().getScoreValue();
		int extraScore = 0;
		// Tween renderers stay hidden until the coroutine reveals the matching bonus.
		m_scoreTween.gameObject.GetComponent<Renderer>().enabled = false;
		m_goldTween.gameObject.GetComponent<Renderer>().enabled = false;
		m_maxAlienScoreAnimation = false;
		m_maxAlienGoldAnimation = false;
		// Supreme_07 adds a fraction of the score, e.g. a score of 10,000 with a value of 0.1
		// gives extraScore 1,000 and a final score of 11,000.
		if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_07))
		{
			m_maxAlienScoreAnimation = true;
			HiveBoostInGame scoreBoostVars = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_07);
			m_extraScorePercent = scoreBoostVars.m_floatVar1;
			LogUtil.Log("Supreme 07 : " + m_extraScorePercent);
			extraScore = (int)(score * m_extraScorePercent);
		}
		// The score label still shows the raw score here; the coroutine swaps in m_finalizeScore
		// after the bonus tween.
		m_isHighScore = updateHighScores(score, extraScore);
		m_bestResult.gameObject.SetActive(false);
		// Order matters: each step adds into m_goldReward, updateGoldBoosterReward takes half of
		// the finished sum, and updateTotalReward reads both, so they must run in this sequence.
		int lvlValue = PlayerSystem.getInstance().getGameData().getLvlValue();
		updateHiveLevel(lvlValue);
		updateExtraPowerUp();
		updatePowerUpRewards(lvlValue);
		updateAlienCountRewards();
		updateEnergyUsedRewards();
		updateGoldBoosterReward();
		updateTotalReward();
		// Supreme_09 scales both the base gold and the booster share after they were first shown,
		// e.g. 1,000 and 500 with 0.2 become 1,200 and 600; updateBalance credits the scaled
		// values, while the labels catch up only later in the coroutine.
		if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Supreme_09))
		{
			m_maxAlienGoldAnimation = true;
			HiveBoostInGame goldBoostVars = PlayerSystem.getInstance().getGameData().getHiveBoostVars(HiveBoostId.Supreme_09);
			m_extraGoldPercent = goldBoostVars.m_floatVar1;
			m_goldReward += (int)(m_goldReward * m_extraGoldPercent);
			m_goldBoosterReward += (int)(m_goldBoosterReward * m_extraGoldPercent);
			LogUtil.Log("Supreme 09 : " + m_extraGoldPercent);
		}
		updateBalance();
		if (PlayerSystem.getInstance().getSetting().isEnergyBoosterOn())
		{
			GameAgent.Instance.submitScore("YOUR_LEADERBOARD_ID_ENERGY_BOOSTER", m_finalizeScore, null);
		}
		else
		{
			GameAgent.Instance.submitScore("YOUR_LEADERBOARD_ID", m_finalizeScore, null);
		}
		// Analytics group values into ranges by integer division, e.g. a score of 23,456 gives
		// bucket 2 and the label "20000-30000"; gold uses ranges of 1,000 and energy ranges of
		// 100.
		int bucket = m_finalizeScore / 10000;
		GAAgent.Instance.sendEvent("HiveMode_EndGame", "Score", string.Format("{0}-{1}", bucket * 10000, (bucket + 1) * 10000), 1L);
		bucket = m_goldReward / 1000;
		GAAgent.Instance.sendEvent("HiveMode_EndGame", "Gold", string.Format("{0}-{1}", bucket * 1000, (bucket + 1) * 1000), 1L);
		bucket = PlayerSystem.getInstance().getGameData().getEnergyUsedValue() / 100;
		GAAgent.Instance.sendEvent("HiveMode_EndGame", "EnergyUsed", string.Format("{0}-{1}", bucket * 100, (bucket + 1) * 100), 1L);
		GAAgent.Instance.sendEvent("HiveMode_EndGame", "Level", lvlValue.ToString(), 1L);
		GAAgent.Instance.sendEvent("HiveMode_EndGame", "WormHoleUsed", PlayerSystem.getInstance().getGameData().WarpPowerUseCount.ToString(), 1L);
		GAAgent.Instance.sendEvent("HiveMode_EndGame", "PowerItemUsed", PlayerSystem.getInstance().getGameData().PowerItemUseCount.ToString(), 1L);
		// Called only after all rewards, unlocks and items above have been applied.
		PlayerSystem.getInstance().saveEndGame();
		if (TutorialSystem.hasTutorial && TutorialSystem.isTutorialRunning)
		{
			TutorialSystem.getInstance().clearTutorial();
		}
		m_animating = true;
	}

	public override void openThePop()
	{
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_PAUSE_IN);
		base.openThePop();
	}

	protected override void onAppearingDone()
	{
		base.onAppearingDone();
		// Runs the sequence once per readying; the slide back from the hive view also ends in this
		// method through the tween's oncomplete, but finds the flag already cleared.
		if (m_animating)
		{
			m_animating = false;
			m_scoreTween.gameObject.GetComponent<Renderer>().enabled = false;
			m_goldTween.gameObject.GetComponent<Renderer>().enabled = false;
			StartCoroutine(showAppearingOfItems());
		}
	}

	/// <summary>
	/// Reveals with fixed pauses: the score bonus, the best result, each power-up, a booster shake
	/// while the booster is off, the gold bonus, then enables share and continue and checks the
	/// rate prompt.
	/// </summary>
	private IEnumerator showAppearingOfItems()
	{
		if (m_maxAlienScoreAnimation)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_SUPREME_HITSOUND);
			m_scoreTween.gameObject.GetComponent<Renderer>().enabled = true;
			m_scoreTween.setFloatingText(string.Format("+{0}%", m_extraScorePercent * 100f));
			m_scoreTween.startAnimate();
			yield return new WaitForSeconds(0.3f);
			m_Score.text = m_finalizeScore.ToString("N0");
			yield return new WaitForSeconds(0.5f);
		}
		if (m_isHighScore)
		{
			m_bestResult.gameObject.SetActive(true);
			m_bestResult.startAnimate(0f, 0.25f, 2.5f, Audio.BEST_RESULT);
			yield return new WaitForSeconds(0.35f);
		}
		for (int i = 0; i < m_powerItemsCount; i++)
		{
			// Adds the item index to the sound id, so each successive item plays the next sound
			// after COLLECT_POWER_MC.
			m_powerUpRewards[i].startAnimate(0f, 0.2f, 2f, Audio.COLLECT_POWER_MC + i);
			yield return new WaitForSeconds(0.18f);
		}
		// Shakes the booster only while it can still be bought.
		if (!PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
		{
			m_goldBooster.startShaking(0f, 0.3f);
			yield return new WaitForSeconds(0.5f);
		}
		if (m_maxAlienGoldAnimation)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
			m_goldTween.gameObject.GetComponent<Renderer>().enabled = true;
			m_goldTween.setFloatingText(string.Format("+{0}%", m_extraGoldPercent * 100f));
			m_goldTween.startAnimate();
			yield return new WaitForSeconds(0.3f);
			// Shows the Supreme_09-scaled booster share and total that readyThePop already
			// computed.
			updateGoldBoosterDisplay();
			updateTotalReward();
			yield return new WaitForSeconds(0.5f);
		}
		m_btnShare.setButtonEnabled();
		m_btnContinue.setButtonEnabled();
		yield return new WaitForSeconds(0.5f);
		checkShowRatePop();
	}

	private void checkShowRatePop()
	{
		// Prompts only on a new high score, when the rating gold was not yet given, after more
		// than two games and fewer than two earlier prompts; the count is saved at once so the
		// limit holds across sessions.
		if (m_isHighScore && !PlayerSystem.getInstance().getSetting().is5StarGoldGive() && PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty) > 2 && PlayerSystem.getInstance().getSetting().Rate5StarPopCount < 2)
		{
			PluginAgent.Instance.callDialogBox(string.Empty, StringTable.getString(256), StringTable.getString(131), StringTable.getString(130), onRate5StarYes, true);
			PlayerSystem.getInstance().getSetting().incrementRate5StarPopCount();
			PlayerSystem.getInstance().getSetting().Save();
			PlayerSaveSystem.getInstance().Save();
		}
	}

	private void onRate5StarYes(bool _yes)
	{
		if (_yes)
		{
			// Marking the rating reward as given makes the condition in checkShowRatePop fail for
			// every later game.
			PlayerSystem.getInstance().getSetting().set5StarGoldGive();
			PlayerSystem.getInstance().getSetting().Save();
			PlayerSaveSystem.getInstance().Save();
			Application.OpenURL("market://details?id=com.evmevan.alienhive");
		}
	}

	protected override void onShowActivePop()
	{
		// On a fresh showing, share and continue stay disabled until the coroutine enables them;
		// after a temporary hide, the flag is cleared so the sequence does not replay.
		if (!m_tempHide)
		{
			m_btnShare.setButtonDisabled();
			m_btnContinue.setButtonDisabled();
		}
		else
		{
			m_animating = false;
		}
		base.onShowActivePop();
	}

	protected bool updateHighScores(int _scores, int _extraScore)
	{
		// For non-negative inputs an int sum that overflows wraps, but its bits read as uint hold
		// the true sum, so 2,000,000,000 + 500,000,000 is seen as 2,500,000,000 and clamped to
		// int.MaxValue.
		uint total = (uint)(_scores + _extraScore);
		if (total > int.MaxValue)
		{
			m_finalizeScore = int.MaxValue;
		}
		else
		{
			m_finalizeScore = (int)total;
		}
		m_Score.text = _scores.ToString("N0");
		// This result becomes m_isHighScore, which drives the best-result stamp and the rate
		// prompt.
		return PlayerSystem.getInstance().getHighScores().addNewScore(m_finalizeScore);
	}

	protected void updateHiveLevel(int _level)
	{
		// Pays 100 gold per level, e.g. level 7 gives 700.
		int reward = _level * 100;
		m_goldReward += reward;
		m_hiveLevel.text = _level.ToString();
		m_hiveLevelReward.text = reward.ToString("N0");
	}

	protected void updateExtraPowerUp()
	{
		if (PlayerSystem.getInstance().getGameData().isHiveBoostsEnable(HiveBoostId.Boost_07))
		{
			// Boost_07 grants one random lucky pack at once and shows its icon; only the first
			// returned entry is read.
			LuckyPackEntry[] randomLuckyPacks = ShopSystem.getInstance().getRandomLuckyPacks(1);
			PlayerSystem.getInstance().getInventory().addItemAmount(randomLuckyPacks[0].m_itemId, randomLuckyPacks[0].m_itemAmount);
			m_extraPowerUpReward.gameObject.SetActive(true);
			m_extraPowerUpReward.setSprite(PlayerSystem.getInstance().getInventory().getItemTexName(randomLuckyPacks[0].m_itemId));
		}
		else
		{
			m_extraPowerUpReward.gameObject.SetActive(false);
		}
	}

	protected void updatePowerUpRewards(int _level)
	{
		int count = CalcPowerUpCount(_level);
		m_powerItemsCount = 0;
		// The loop follows the returned array's length rather than count, and the slots past it
		// are hidden below.
		LuckyPackEntry[] randomLuckyPacks = ShopSystem.getInstance().getRandomLuckyPacks(count);
		for (int i = 0; i < randomLuckyPacks.Length; i++)
		{
			PlayerSystem.getInstance().getInventory().addItemAmount(randomLuckyPacks[i].m_itemId, randomLuckyPacks[i].m_itemAmount);
			m_powerUpRewards[i].gameObject.SetActive(true);
			m_powerUpRewards[i].gameObject.GetComponent<BasicUnitySpriteSetup>().setSprite(PlayerSystem.getInstance().getInventory().getItemTexName(randomLuckyPacks[i].m_itemId), false);
			m_powerItemsCount++;
		}
		for (int j = m_powerItemsCount; j < m_powerUpRewards.Count; j++)
		{
			m_powerUpRewards[j].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Level 0 to 1, or a game counter of exactly 1, gives 0 items; 2 to 3 gives 1; 4 to 5 gives 2;
	/// 6 to 7 gives 3; 8 and above gives 4.
	/// </summary>
	protected int CalcPowerUpCount(int _level)
	{
		if (_level < 2 || PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty) == 1)
		{
			return 0;
		}
		if (_level >= 2 && _level <= 3)
		{
			return 1;
		}
		if (_level >= 4 && _level <= 5)
		{
			return 2;
		}
		if (_level >= 6 && _level <= 7)
		{
			return 3;
		}
		return 4;
	}

	protected void updateAlienCountRewards()
	{
		AlienCountStruct[] alienCounts = PlayerSystem.getInstance().getGameData().CalcAlienCounts();
		// Any type with a positive count is unlocked here. Tiers pay 40, 120, 360, 1,080 and 3,240
		// gold each, tripling per tier, so 3 of ALIEN_06 give 1,080; other types keep listIndex -1
		// and add nothing.
		for (int i = alienCounts.Length - 1; i >= 0; i--)
		{
			bool isUnlocked = PlayerSystem.getInstance().getSetting().isThisAlienTypeUnlock(alienCounts[i].m_alienType);
			if (!isUnlocked && alienCounts[i].m_Amount > 0)
			{
				PlayerSystem.getInstance().getSetting().setAlienTypeUnlock(alienCounts[i].m_alienType);
				isUnlocked = true;
			}
			int reward = 0;
			int listIndex = -1;
			switch (alienCounts[i].m_alienType)
			{
			case TileScript.CELL_TYPE.ALIEN_04:
				listIndex = 0;
				reward = alienCounts[i].m_Amount * 40;
				break;
			case TileScript.CELL_TYPE.ALIEN_05:
				listIndex = 1;
				reward = alienCounts[i].m_Amount * 120;
				break;
			case TileScript.CELL_TYPE.ALIEN_06:
				listIndex = 2;
				reward = alienCounts[i].m_Amount * 360;
				break;
			case TileScript.CELL_TYPE.ALIEN_07:
				listIndex = 3;
				reward = alienCounts[i].m_Amount * 1080;
				break;
			case TileScript.CELL_TYPE.ALIEN_08:
				listIndex = 4;
				reward = alienCounts[i].m_Amount * 3240;
				break;
			}
			if (listIndex != -1)
			{
				// The picture is enabled only for types still locked after this game.
				m_alienList[listIndex].setPictureEnable(!isUnlocked);
				m_alienList[listIndex].setTextStr("x " + alienCounts[i].m_Amount.ToString(), reward.ToString("N0"));
				m_goldReward += reward;
			}
		}
	}

	protected void updateEnergyUsedRewards()
	{
		int energyUsedValue = PlayerSystem.getInstance().getGameData().getEnergyUsedValue();
		m_energyRewards.text = energyUsedValue.ToString("N0");
		// One gold per unit of energy used.
		m_goldReward += energyUsedValue;
	}

	protected int updateGoldBoosterReward()
	{
		bool boosterOn = PlayerSystem.getInstance().getSetting().isGoldBoosterOn();
		m_goldBooster.setGoldBoosterSprite();
		m_goldBooster.setButtonEnabled(!boosterOn);
		m_goldBoosterReward = 0;
		// Half of the base gold with the fraction truncated, e.g. 1,235 gives 617. It is computed
		// even when the booster is off so it can be shown as the offer, and the button is enabled
		// only then.
		m_goldBoosterReward = (int)(m_goldReward * 0.5f);
		updateGoldBoosterDisplay();
		return m_goldBoosterReward;
	}

	protected void updateGoldBoosterDisplay()
	{
		m_goldBooster.setTextStr(m_goldBoosterReward.ToString("N0"));
	}

	protected void updateTotalReward()
	{
		// The booster share counts in the shown total only when the booster is on.
		if (PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
		{
			m_totalRewards.text = (m_goldReward + m_goldBoosterReward).ToString("N0");
		}
		else
		{
			m_totalRewards.text = m_goldReward.ToString("N0");
		}
	}

	protected void updateBalance()
	{
		int total = m_goldReward;
		if (PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
		{
			total += m_goldBoosterReward;
		}
		// The balance and the COLLECT_GOLD achievement get the same amount; a booster bought later
		// is credited separately in onGoldBoosterPurchaseDone.
		PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, total);
		PlayerSystem.getInstance().getMetaData().addIntoAchievement(GlobalDefination.AchievementType.COLLECT_GOLD, string.Empty, total);
	}

	protected void onEndGameShareButtonClick()
	{
		if (!m_isAnimating)
		{
			FacebookActionManager.getInstance().makeSureFacebookIsLogin(onSharingPic);
		}
	}

	protected void onSharingPic()
	{
		GameSystem.readyToTakeScreenShot();
		hideThePop();
	}

	protected void onEndGamePlayButtonClick()
	{
		if (!m_isAnimating)
		{
			// Cancels pending Facebook actions, flags the end game for the collection scene and
			// restarts the banner and interstitial timing before closing; the scene change itself
			// is in returnToPool.
			FacebookActionManager.getInstance().fbCancelAction();
			AliensCollection.setEndGameHappen();
			GameSystem.initBanner();
			GameSystem.startAdvertisementInterstitialPeriod(false);
			closeThePop();
		}
	}

	protected override void returnToPool()
	{
		base.returnToPool();
		// Moves to the aliens collection scene with 0.6 s timings once the pop-up is back in its
		// pool.
		GameSystem.changeScene(GlobalDefination.Scene.ALIENS_COLLECTION, 0.6f, 0.6f);
	}

	protected void onEndGameViewMyHiveClick()
	{
		if (!m_isAnimating)
		{
			// m_isAnimating blocks other clicks during the 0.5 s slide to y = -500; onSlidingDown
			// clears it.
			m_isAnimating = true;
			m_popPosition = base.gameObject.transform.position;
			EffectSystem.showViewMyHiveEffects();
			iTween.MoveTo(base.gameObject, iTween.Hash("time", 0.5f, "position", new Vector3(0f, -500f, 0f), "oncompletetarget", base.gameObject, "oncomplete", "onSlidingDown", "easeType", iTween.EaseType.easeOutQuad));
		}
	}

	private void onSlidingDown()
	{
		// A button component on the pop-up manager's mask makes any tap send
		// onViewMyHiveClickAnywhere to this object; that handler destroys the component again.
		SpriteButtonBasic spriteButtonBasic = MonoSingleton<PopUpManager>.Instance.m_mask.AddComponent<SpriteButtonBasic>();
		spriteButtonBasic.setButtonNoMouseOver();
		spriteButtonBasic.messagee = base.gameObject;
		spriteButtonBasic.message = GlobalDefination.ControllerAction.onViewMyHiveClickAnywhere;
		m_onViewMyHiveNow = true;
		m_isAnimating = false;
	}

	private void onViewMyHiveClickAnywhere()
	{
		EffectSystem.hideViewMyHiveEffects();
		UnityEngine.Object.Destroy(MonoSingleton<PopUpManager>.Instance.m_mask.GetComponent<SpriteButtonBasic>());
		// Slides back to the saved position and reuses onAppearingDone as the completion, which
		// does not replay the sequence because m_animating is already cleared.
		iTween.MoveTo(base.gameObject, iTween.Hash("time", 0.5f, "position", m_popPosition, "oncompletetarget", base.gameObject, "oncomplete", "onAppearingDone", "easeType", iTween.EaseType.easeOutQuad));
		m_onViewMyHiveNow = false;
	}

	protected void onEndGameClickGoldBooster()
	{
		if (!m_isAnimating)
		{
			ShopSystem.getInstance().triggerInAppPurchase(ShopId.ITEM_GOLDBOOST, onGoldBoosterPurchaseDone);
		}
	}

	protected void onGoldBoosterPurchaseDone(ShopEntry _temp)
	{
		// Acts only if the purchase turned the booster on. updateBalance added no booster share in
		// that case, so the share is credited here as gold and achievement and then saved.
		if (PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
		{
			m_goldBooster.setButtonEnabled(false);
			updateTotalReward();
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, m_goldBoosterReward);
			PlayerSystem.getInstance().getMetaData().addIntoAchievement(GlobalDefination.AchievementType.COLLECT_GOLD, string.Empty, m_goldBoosterReward);
			PlayerSystem.getInstance().saveAfterShop();
			if (GameSystem.InGamePanel != null)
			{
				GameSystem.InGamePanel.onRefreshUiPanel();
			}
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
		}
	}

	public override void onBackPressed()
	{
		if (!m_isAnimating)
		{
			if (m_onViewMyHiveNow)
			{
				onViewMyHiveClickAnywhere();
			}
			else
			{
				onEndGamePlayButtonClick();
			}
		}
	}

	protected override void onHidePop()
	{
		base.onHidePop();
		m_animating = true;
	}

	protected void initLabels()
	{
		m_lblTitle.text = StringTable.getString(276).ToUpper();
		m_lblMessage.text = StringTable.getString(277).ToUpper();
		m_lblScore.text = StringTable.getString(269).ToUpper();
		m_lblBonus.text = StringTable.getString(278).ToUpper();
		m_lblTotalRewards.text = StringTable.getString(281).ToUpper();
		m_lblHiveLvl.text = StringTable.getString(279).ToUpper();
		m_lblEnergyUsed.text = StringTable.getString(280).ToUpper();
		m_lblGoldBooster.text = StringTable.getString(45).ToUpper();
		m_lblBestResult.text = StringTable.getString(311).ToUpper();
	}
}
