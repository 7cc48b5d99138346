/*
 * Runs a pre-game screen where the player spins the reels in m_slots to roll boosts, paying gold
 * per spin or watching a rewarded video for a free spin, then starts a game with the results.
 * Start labels the buttons, resets every slot through onInitBoosts, and draws the spin price. A
 * spin draws a new boost from BoostSystem for each slot not held or function-locked, returns the
 * previous boost, and schedules a staggered stop for each reel. onSlotAniDone shows each result
 * and restores input once all reels have stopped. m_selectedIds and m_diceCount carry the rolls
 * and the spin count into onlvlSelectPlayGame, which writes them into the game data.
 */
using System;
using static GlobalDefination;
using UnityEngine;

public class BoostMenu : BeginGame
{
	public SpriteButtonSpinBoost[] m_slots;

	public TextMesh[] m_txtSlotNames;

	public TextMesh[] m_txtSlotDescs;

	public BasicSpriteSetup[] m_texSlots;

	public SpriteButtonWith2Text m_spinBtn;

	public SpriteButtonWithText m_startBtn;

	public SpriteButtonWithText m_freeSpinBtn;

	public SpriteButtonWithText m_homeButton;

	public TextMesh m_lockText;

	public Color m_lockTitleColor;

	public Color m_lockDescColor;

	/// <summary>
	/// Boost rolled for each slot, indexed like m_slots; NONE before a slot's first spin and for a
	/// function-locked slot.
	/// </summary>
	protected HiveBoostId[] m_selectedIds;

	/// <summary>
	/// True from a spin until every reel has reported done; a paid spin is ignored while it is set.
	/// </summary>
	protected bool m_isAnimating;

	/// <summary>
	/// Spins made on this screen, paid or free; it sets the next price and decides whether leaving
	/// asks for confirmation.
	/// </summary>
	protected int m_diceCount;

	/// <summary>
	/// True once the alien species achievement counter is above zero; slot 3 stays function-locked
	/// until then.
	/// </summary>
	protected bool m_isFirstAlienFound;

	private void Start()
	{
		this.m_homeButton.setTextStr(StringTable.getString(259).ToUpper());
		this.m_startBtn.setTextStr(StringTable.getString(261).ToUpper());
		this.m_freeSpinBtn.setTextStr(StringTable.getString(294).ToUpper());
		this.onInitBoosts();
		this.onRefreshBoostPanel();
		this.onRefresh();
		// The static instance is set only after the slots and panel are fully initialised.
		BeginGame.m_instance = this;
	}

	protected void onInitBoosts()
	{
		this.m_isFirstAlienFound = (PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.ALIEN_SPECIES, string.Empty) > 0);
		BoostSystem.Instance.initBoosts();
		this.m_selectedIds = new HiveBoostId[this.m_slots.Length];
		for (int i = 0; i < this.m_slots.Length; i++)
		{
			// Slot 3 gets the lock art and texts and no animation-done callback, so it never
			// reports a spin result.
			if (i == 3 && !this.m_isFirstAlienFound)
			{
				this.m_selectedIds[i] = HiveBoostId.NONE;
				this.m_slots[i].setAvailable(false);
				this.m_slots[i].setFunctionLock(true);
				this.m_slots[i].setOriginalSpinCondition(new SlotAnimationInfo
				{
					m_texturePack = TileSpriteSheet.Instance.boostTex,
					m_stillAni = TileSpriteSheet.Instance.getBoostByName("LOCK")
				});
				this.m_texSlots[i].m_filter.mesh.uv = TileSpriteSheet.Instance.getBoostByName("LOCK_s").getUVsByIndex(0);
				this.m_txtSlotNames[i].text = StringTable.getString(254);
				this.m_txtSlotNames[i].color = this.m_lockTitleColor;
				this.m_txtSlotDescs[i].text = StringTable.getString(255);
				this.m_txtSlotDescs[i].color = this.m_lockDescColor;
			}
			else
			{
				this.m_selectedIds[i] = HiveBoostId.NONE;
				// Only spinnable slots are wired to onSlotAniDone, which reveals the rolled boost
				// once that reel stops.
				this.m_slots[i].m_animationDoneFunc = new onSlotAnimationDone(this.onSlotAniDone);
				this.m_slots[i].setAvailable(false);
				this.m_slots[i].setOriginalSpinCondition(new SlotAnimationInfo
				{
					m_texturePack = TileSpriteSheet.Instance.boostTex,
					m_stillAni = TileSpriteSheet.Instance.getBoostByName("NONE")
				});
				this.m_texSlots[i].m_filter.mesh.uv = TileSpriteSheet.Instance.getBoostByName("NONE_s").getUVsByIndex(0);
				this.m_txtSlotNames[i].text = string.Empty;
				this.m_txtSlotDescs[i].text = StringTable.getString(245);
			}
		}
		this.m_isAnimating = false;
		this.m_diceCount = 0;
		this.m_lockText.text = StringTable.getString(76);
	}

	protected void onRefreshBoostPanel()
	{
		if (this.m_diceCount == 0)
		{
			this.m_spinBtn.setLabelStr(StringTable.getString(309));
		}
		else
		{
			this.m_spinBtn.setLabelStr(StringTable.getString(310));
		}
		// Price is 250 plus 250 per earlier spin, capped at 2500; after 3 spins it shows 1,000,
		// and from 9 spins on it stays at 2,500.
		int num = 250 + this.m_diceCount * 250;
		if (num > 2500)
		{
			num = 2500;
		}
		this.m_spinBtn.setTextStr(num.ToString("N0"));
	}

	protected void onlvlSelectSpinBoost()
	{
		if (!this.m_isAnimating)
		{
			// Same formula as onRefreshBoostPanel, so the charge matches the displayed price.
			int num = 250 + this.m_diceCount * 250;
			if (num > 2500)
			{
				num = 2500;
			}
			// Without enough gold a shop popup opens on the gold tab with onRefreshFromShop as its
			// callback, an error sound plays, and no slot spins.
			if (!PlayerSystem.getInstance().getInventory().isItemEnough(ItemID.GOLD, num))
			{
				PopUpShop popUpShop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_GOLD, GlobalDefination.PopInsertType.QUEUE) as PopUpShop;
				popUpShop.setShopTabType(GlobalDefination.ShopTabType.GOLD);
				popUpShop.setTheCallback(new GlobalDefination.onVoidFunction(this.onRefreshFromShop));
				popUpShop.setTxtMsg(StringTable.getString(StringTable.RD_ENUM.RD_NOT_ENOUGH_GOLD).ToUpper());
				popUpShop.setOpenPlace(PopUpShop.ShopOpenPlace.HIVE_BOOST);
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ERROR_TILE);
			}
			else
			{
				SlotAnimationInfo[] animation = null;
				int speed = 0;
				bool anySlotSpun = false;
				for (int i = 0; i < this.m_slots.Length; i++)
				{
					// Slots the player has held (m_isLocked) or that are function-locked keep
					// their current boost.
					if (!this.m_slots[i].m_isLocked && !this.m_slots[i].m_funcLock)
					{
						anySlotSpun = true;
						HiveBoostId prevBoost = this.m_selectedIds[i];
						// The increased effect applies only to slot 0 and only once, when an alien
						// has been found and the rolled flag is not yet set; the flag is saved at
						// once so later spins cannot get it again.
						bool effectIncrease = i == 0 && PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.ALIEN_SPECIES, string.Empty) > 0 && !PlayerSystem.getInstance().getSetting().isHiveBoostRolled;
						if (effectIncrease)
						{
							PlayerSystem.getInstance().getSetting().setHiveBoostRolled();
							PlayerSystem.getInstance().getSetting().Save();
							PlayerSaveSystem.getInstance().Save();
						}
						// The new boost is drawn before the previous one is handed back; the call
						// is also told whether the previous boost was Boost_08.
						this.m_selectedIds[i] = BoostSystem.Instance.getNewSlotResult(5, effectIncrease, prevBoost == HiveBoostId.Boost_08, out animation, out speed);
						if (prevBoost != HiveBoostId.NONE)
						{
							BoostSystem.Instance.returnSlot(prevBoost);
						}
						this.m_slots[i].startSpin(animation, speed);
						// Stops are staggered by slot index: slot 0 at 1.2 s, slot 1 at 1.31 s,
						// slot 2 at 1.42 s, slot 3 at 1.53 s, so reels settle left to right.
						this.m_slots[i].Invoke("stopSpin", 1.2f + i * 0.11f);
						this.m_texSlots[i].m_filter.mesh.uv = TileSpriteSheet.Instance.getBoostByName("NONE_s").getUVsByIndex(0);
						this.m_txtSlotNames[i].text = string.Empty;
						this.m_txtSlotDescs[i].text = StringTable.getString(247);
					}
				}
				// Gold is charged only when at least one slot spun; if every slot is held, the
				// click costs nothing and the count stays the same.
				if (anySlotSpun)
				{
					PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, -num);
					PlayerSystem.getInstance().saveAfterShop();
					this.onRefresh();
					// Incremented after charging, so the next spin costs 250 more up to the cap.
					this.m_diceCount++;
					this.m_isAnimating = true;
					this.m_spinBtn.setAvailable(false);
					this.m_startBtn.setAvailable(false);
					MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SLOT_ROLLING);
					for (int j = 0; j < this.m_slots.Length; j++)
					{
						this.m_slots[j].setAvailable(false);
					}
				}
			}
		}
	}

	protected void onlvlSelectFreeSpin()
	{
		// The video path runs only if an ad is actually shown; game audio is paused meanwhile,
		// otherwise a dialog explains that no video is available.
		if (GoogleAdsAgent.Instance.showVideoAds(new System.Action<bool>(this.onFreeSpinVideoDone)))
		{
			AudioListener.pause = true;
			GameSystem.m_isWatchingVideo = true;
		}
		else
		{
			PluginAgent.Instance.callDialogBox(string.Empty, StringTable.getString(244), StringTable.getString(StringTableKey.OK), null, true);
		}
	}

	/// <summary>
	/// Repeats the paid spin without charging gold or checking m_isAnimating; the free-spin button
	/// is disabled after any successful video, even if every slot was held.
	/// </summary>
	private void onFreeSpinVideoDone(bool _success)
	{
		if (_success)
		{
			SlotAnimationInfo[] animation = null;
			int speed = 0;
			bool flag = false;
			for (int i = 0; i < this.m_slots.Length; i++)
			{
				if (!this.m_slots[i].m_isLocked && !this.m_slots[i].m_funcLock)
				{
					flag = true;
					HiveBoostId prevBoost = this.m_selectedIds[i];
					bool effectIncrease = i == 0 && PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.ALIEN_SPECIES, string.Empty) > 0 && !PlayerSystem.getInstance().getSetting().isHiveBoostRolled;
					if (effectIncrease)
					{
						PlayerSystem.getInstance().getSetting().setHiveBoostRolled();
						PlayerSystem.getInstance().getSetting().Save();
						PlayerSaveSystem.getInstance().Save();
					}
					this.m_selectedIds[i] = BoostSystem.Instance.getNewSlotResult(5, effectIncrease, prevBoost == HiveBoostId.Boost_08, out animation, out speed);
					if (prevBoost != HiveBoostId.NONE)
					{
						BoostSystem.Instance.returnSlot(prevBoost);
					}
					this.m_slots[i].startSpin(animation, speed);
					this.m_slots[i].Invoke("stopSpin", 1.2f + i * 0.11f);
					this.m_texSlots[i].m_filter.mesh.uv = TileSpriteSheet.Instance.getBoostByName("NONE_s").getUVsByIndex(0);
					this.m_txtSlotNames[i].text = string.Empty;
					this.m_txtSlotDescs[i].text = StringTable.getString(247);
				}
			}
			if (flag)
			{
				this.m_diceCount++;
				this.m_isAnimating = true;
				this.m_spinBtn.setAvailable(false);
				this.m_startBtn.setAvailable(false);
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SLOT_ROLLING);
				for (int j = 0; j < this.m_slots.Length; j++)
				{
					this.m_slots[j].setAvailable(false);
				}
			}
			this.m_freeSpinBtn.setButtonDisabled();
		}
		// Audio and the watching flag are restored whether or not the video succeeded.
		AudioListener.pause = false;
		GameSystem.m_isWatchingVideo = false;
	}

	protected void onSlotAniDone(int _index)
	{
		// The small sprite name is the boost id's enum name plus "_s", matching the "NONE_s" and
		// "LOCK_s" names used elsewhere.
		this.m_texSlots[_index].m_filter.mesh.uv = TileSpriteSheet.Instance.getBoostByName(this.m_selectedIds[_index] + "_s").getUVsByIndex(0);
		this.m_txtSlotNames[_index].text = BoostSystem.Instance.getHiveBoostName(this.m_selectedIds[_index]);
		this.m_txtSlotDescs[_index].text = BoostSystem.Instance.getHiveBoostDescription(this.m_selectedIds[_index]);
		// Index 3 and above share the fourth reveal sound.
		if (_index == 0)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.HIVE_BOOST_1);
		}
		else if (_index == 1)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.HIVE_BOOST_2);
		}
		else if (_index == 2)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.HIVE_BOOST_3);
		}
		else
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.HIVE_BOOST_4);
		}
		// Checks slots 0 to 3 by index, so the screen needs at least four slots; input returns
		// only after the last reel stops.
		if (!this.m_slots[0].m_animating && !this.m_slots[1].m_animating && !this.m_slots[2].m_animating && !this.m_slots[3].m_animating)
		{
			this.m_isAnimating = false;
			this.m_spinBtn.setAvailable(true);
			this.m_startBtn.setAvailable(true);
			for (int i = 0; i < this.m_slots.Length; i++)
			{
				// A function-locked slot stays unavailable after every spin.
				if (!this.m_slots[i].m_funcLock)
				{
					this.m_slots[i].setAvailable(true);
				}
			}
			// Redraws the price and label for the incremented spin count.
			this.onRefreshBoostPanel();
		}
	}

	protected void onlvlClickSelectedPower(int _index)
	{
		// Only a slot holding a rolled boost can be held or released.
		if (this.m_selectedIds[_index] != HiveBoostId.NONE)
		{
			this.m_slots[_index].toogleLock();
		}
	}

	protected override void onlvlSelectBack()
	{
		// After any spin the player has spent gold or watched a video, so leaving first asks for
		// confirmation.
		if (this.m_diceCount > 0)
		{
			PopUpConfirmation popUpConfirmation = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_CONFIRMATION, GlobalDefination.PopInsertType.QUEUE) as PopUpConfirmation;
			popUpConfirmation.setTextMessage(StringTable.getString(248).ToUpper());
			popUpConfirmation.setTheCallback(new PopUpBase.onConfirm(this.onBackMainMenuCallback));
		}
		else
		{
			base.onlvlSelectBack();
		}
	}

	protected void onBackMainMenuCallback(bool _yes)
	{
		if (_yes)
		{
			base.onlvlSelectBack();
		}
	}

	protected override void onlvlSelectPlayGame()
	{
		// A new game is created before the boosts are stored in it; the boost variables are reset
		// and updated only if at least one spin happened.
		PlayerSystem.getInstance().getGameData().newGame();
		PlayerSystem.getInstance().getGameData().setHiveBoosts(this.m_selectedIds);
		GAAgent.Instance.sendEvent("HiveMode_StartGame", "BoostSpinCount", this.m_diceCount.ToString(), 1L);
		if (this.m_diceCount > 0)
		{
			PlayerSystem.getInstance().getGameData().resetHiveBoostsVars();
			PlayerSystem.getInstance().getGameData().updateHiveBoostsIfNecessary();
		}
		// Switches to the in-game scene with both transition timings set to 0.6.
		GameSystem.changeScene(GlobalDefination.Scene.IN_GAME, 0.6f, 0.6f);
	}
}
