/*
 * Runs the pre-game screen where the player picks passive power-ups into a fixed set of slots and
 * one active power-up, totals their gold price, and tracks entry tickets that regrow on a
 * 1200-second wall-clock timer. Clicks go through onlvlClickPowerSelections, which edits
 * m_selectedPowerIds or m_selectedActivePowerId and then redraws through onRefreshPowerSelections.
 * That redraw adds prices onto m_goldAmount, so every caller zeroes it first. Starting a game
 * spends one ticket (or an extra entry) and the gold, hands the choices to FastPaceBackEnd through
 * calcBoosts, fades out the spent ticket and changes scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static GlobalDefination;

/// <summary>
/// Selection screen built on BeginGame; the base class calls the overridden back, play, buy-gold,
/// shop-refresh and calcBoosts hooks.
/// </summary>
public class FastPaceSelection : BeginGame {
	/// <summary>
	/// Slot displays indexed in parallel with m_selectedPowerIds; any display past the end of that
	/// list is hidden.
	/// </summary>
	public SpriteButtonPowerSelectionEntry[] m_selectedPowerUps;
	/// <summary>
	/// Passive buttons, each matched to the catalogue by its m_powerSelectionId.
	/// </summary>
	public List<SpriteButtonPowerSelectionEntry> m_powerItems;
	public TextMesh m_cost;
	public Color m_fontNormalColor, m_fontWarningColor;
	public TextMesh m_name, m_desc;
	public TextMesh m_txtCost, m_txtActive, m_txtPassive;
	public SpriteButtonPowerSelectionEntry m_selectedActivePowerUp;
	public List<SpriteButtonPowerSelectionEntry> m_activePowerItems;
	public SpriteButtonWithText m_btnExEntry;
	/// <summary>
	/// One object per ticket; with n tickets the newest is at index n - 1.
	/// </summary>
	public GameObject[] m_entryTickets;
	public TextMesh m_entryTimer;
	public SpriteButtonWithText m_startButton, m_homeButton;
	/// <summary>
	/// Set from the FP_ENTRY inventory amount in initEntry.
	/// </summary>
	public int m_currentSparkCount = 0;
	public GameObject m_powerLockedPrefab;

	/// <summary>
	/// Catalogue of every power with its texture, price, name and description.
	/// </summary>
	protected List<PowerSelectionStruct> m_powerSelections;
	/// <summary>
	/// Chosen passive ids, one per slot, with NONE for an empty slot; its length comes from the
	/// backend's stored passive ids.
	/// </summary>
	protected List<PowerSelection> m_selectedPowerIds;
	/// <summary>
	/// Running total of selected prices; onRefreshPowerSelections only adds to it.
	/// </summary>
	protected int m_goldAmount;
	
	/// <summary>
	/// Seconds left until the next ticket is granted.
	/// </summary>
	protected float m_nextEntryTime;
	/// <summary>
	/// False while tickets are at their cap; the countdown then stops and the timer shows "--:--".
	/// </summary>
	protected bool m_isUpdateEntryTimeNeeded;

	/// <summary>
	/// Chosen active power, or NONE.
	/// </summary>
	protected PowerSelection m_selectedActivePowerId;


	/// <summary>
	/// initPowerSelections must run before onRefreshPowerSelections, because it builds the
	/// catalogue and slot list that the refresh reads; m_goldAmount is zeroed just before the
	/// refresh so the cost is summed from zero.
	/// </summary>
	void Start () {
		MonoSingleton<AudioManager>.Instance.PlayBGM(true, 0.6f);
		initPowerSelections ();
		onRefresh ();

		m_goldAmount = 0;
		m_currentSparkCount = 0;
		onRefreshPowerSelections ();
		initEntry ();

		m_txtCost.text = StringTable.getString(StringTable.RD_ENUM.FP_ENR_COST).ToUpper();
		m_txtActive.text = StringTable.getString(StringTable.RD_ENUM.FP_ENR_ACTIVE).ToUpper();
		m_txtPassive.text = StringTable.getString(StringTable.RD_ENUM.FP_ENR_PASSIVE).ToUpper();

		m_startButton.setTextStr(StringTable.getString(StringTable.RD_ENUM.FP_PLAY_BTN).ToUpper());
		m_homeButton.setTextStr(StringTable.getString(StringTable.RD_ENUM.FP_HOME_BTN).ToUpper());

		m_instance = this;
	}

	/// <summary>
	/// The countdown only decides when to recompute; updateCurrentFPEntry derives the real grant
	/// from the stored timestamp and resets m_nextEntryTime.
	/// </summary>
	void Update () {
		if (m_isUpdateEntryTimeNeeded) {
			m_nextEntryTime -= Time.deltaTime;
			if(m_nextEntryTime <= 0) {
				updateCurrentFPEntry();
			}
			updateEntryTimer();
		}
	}

	/// <summary>
	/// Time spent paused is not counted by Update, so on resume the ticket state is rebuilt from
	/// the wall clock, without the grant animation, and every ticket is redrawn.
	/// </summary>
	void OnApplicationPause(bool _isPause) {
		if (_isPause == false) {
			if (m_isUpdateEntryTimeNeeded) {
				updateCurrentFPEntry(true);
				updateEntryTimer();
				updateEntryCount();
			}
		}
	}

	protected void initEntry() {
		// Set before the call so updateCurrentFPEntry does its timestamp computation at least
		// once.
		m_isUpdateEntryTimeNeeded = true;
		updateCurrentFPEntry(true);
		updateExtraEntry();
		updateEntryTimer();
		updateEntryCount();
		m_currentSparkCount = PlayerSystem.getInstance().getInventory ().getItemAmount (ItemID.FP_ENTRY);
	}

	/// <summary>
	/// The stored timer holds the ticks of the point from which the next ticket accrues. Example:
	/// 2700 s elapsed grants 2 tickets, leaves 2700 % 1200 = 300 s of progress so the next one is
	/// in 900 s, and moves the timer forward by 2400 s so those 300 s carry over.
	/// </summary>
	protected void updateCurrentFPEntry(bool _isInit = false) {
		if(m_isUpdateEntryTimeNeeded) {
			DateTime _now = DateTime.UtcNow;
			DateTime _timer = new DateTime(PlayerSystem.getInstance().getSetting().getFPEntryTimer());
			float _differentTime = (float)(_now - _timer).TotalSeconds;
			LogUtil.Log("different Time: " + _differentTime);

			if(_differentTime > 1200f) {
				int _entryCount = (int)(_differentTime / 1200f);
				m_nextEntryTime = 1200f - (_differentTime % 1200f);
				
				PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.FP_ENTRY, _entryCount);
				PlayerSystem.getInstance().getInventory().Save();

				_timer = _timer.AddSeconds(_entryCount * 1200);
				
				PlayerSystem.getInstance().getSetting().setFPEntryTimer(_timer.Ticks);
				PlayerSystem.getInstance().getSetting().Save ();

				// Only the newest ticket is animated, even when several were granted.
				if(_isInit == false) {
					StartCoroutine(startSparkGenerateEffect());
				}
			}
			else {
				// A stored timer in the future makes _differentTime negative and this value larger
				// than 1200. Past 86400 (timer more than 85200 s ahead), the countdown is clamped
				// to 86400 and a punishment timer is stored 85200 s from now.
				m_nextEntryTime = 1200f - _differentTime;
				LogUtil.Log("next Entry Time: " + m_nextEntryTime);
				if(m_nextEntryTime > 86400f) {
					m_nextEntryTime = 86400f;
					PlayerSystem.getInstance().getSetting().setPunishmentTimer(DateTime.UtcNow.AddSeconds(85200d).Ticks);
					PlayerSystem.getInstance().getSetting().Save();
					PlayerSaveSystem.getInstance().Save();
				}
			}
		}

		// Whatever was computed above, the countdown flag follows the cap: at the cap the
		// countdown stops and resets to a full 1200 s.
		if (PlayerSystem.getInstance ().getInventory ().isItemReachMax (ItemID.FP_ENTRY) == false) {
			m_isUpdateEntryTimeNeeded = true;
		}
		else {
			m_isUpdateEntryTimeNeeded = false;
			m_nextEntryTime = 1200f;
		}
	}

	/// <summary>
	/// Needs at least one ticket and no more tickets than m_entryTickets holds, since it indexes
	/// count - 1 directly.
	/// </summary>
	IEnumerator startSparkGenerateEffect() {
		int _newEntryCount = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.FP_ENTRY);
		m_entryTickets[_newEntryCount - 1].SetActive(true);
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.FP_ADD_SPARK);

		iTween.FadeFrom(m_entryTickets[_newEntryCount - 1], 0f, 0.5f);
		iTween.ScaleFrom(m_entryTickets[_newEntryCount - 1], m_entryTickets[_newEntryCount - 1].transform.localScale * 1.2f, 0.5f);

		yield return null;
	}

	/// <summary>
	/// Ticket i is shown only when i is below the count, so 3 tickets with 5 objects shows indices
	/// 0 to 2.
	/// </summary>
	private void updateEntryCount() {
		int _validTicketCount = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.FP_ENTRY);
		for (int i = 0; i < m_entryTickets.Length; ++i) {
			m_entryTickets[i].SetActive(i < _validTicketCount);
		}
	}

	protected void updateEntryTimer() {
		if(m_isUpdateEntryTimeNeeded) {
			// Example: 754.3 s gives floor(12.57) = 12 minutes and floor(34.3) = 34 seconds, shown
			// as "12:34".
			m_entryTimer.text = string.Format("{0:00}:{1:00}", Mathf.Floor(m_nextEntryTime/60), Mathf.Floor(m_nextEntryTime%60));
		}
		else {
			m_entryTimer.text = "--:--";
		}
	}

	protected void openOptionPop() {
		MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_OPTION, PopInsertType.QUEUE);
	}

	/// <summary>
	/// Runs after a shop closes; gold or extra entries may have changed, so the cost is re-summed
	/// from zero and recoloured.
	/// </summary>
	protected override void onRefreshFromShop() {
		m_goldAmount = 0;
		updateExtraEntry ();
		onRefreshPowerSelections ();
		base.onRefreshFromShop ();
	}

	protected void updateExtraEntry() {
		int _extraEntryAmount = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.FP_EXENTRY);
		m_btnExEntry.setTextStr(string.Format("+{0}", _extraEntryAmount));
	}

	/// <summary>
	/// Builds the catalogue, copies the backend's last passive choices, and sets up every button
	/// from its catalogue entry. Buttons whose id is not in the catalogue are skipped.
	/// </summary>
	protected void initPowerSelections() {
		m_powerSelections = new List<PowerSelectionStruct>();
		m_powerSelections.AddRange(FastPacePowerUps.getAllFastPacePowerSelections());

		m_selectedPowerIds = new List<PowerSelection>();
		m_selectedPowerIds.AddRange(FastPaceBackEnd.Instance.PassivePowerUpIds);

		// Number of games played so far; it decides below which buttons are locked.
		int _playCount = PlayerSystem.getInstance().getMetaData().getAchievementCounter(AchievementType.FP_GAMECOUNT);

		for (int i = 0; i < m_powerItems.Count; ++i) {
			int _selectionIdx = findPowerSelectionFromId(m_powerItems[i].m_powerSelectionId);
			if(_selectionIdx == -1) {
				continue;
			}
			
			m_powerItems[i].setTextureByName(m_powerSelections[_selectionIdx].m_powerTexStr);
			m_powerItems[i].setText(m_powerSelections[_selectionIdx].m_priceAmount.ToString("N0"));

			// After more than one game, earlier choices are restored. After exactly one game, only
			// powers flagged for the second game are locked. Before any game, every button is
			// disabled.
			if(_playCount > 1) {
				m_powerItems[i].setSelected(m_selectedPowerIds.FindIndex(ni=> { return ni == m_powerItems[i].m_powerSelectionId; }) != -1);
			}
			else if (_playCount == 1) {
				if(FastPacePowerUps.isPowerLockedInSecondGame(m_powerItems[i].m_powerSelectionId)) {
					m_powerItems[i].setButtonDisabled();

					// The lock overlay is parented to the button and placed at local z -1.
					GameObject _lock = GameObject.Instantiate(m_powerLockedPrefab);
					_lock.transform.parent = m_powerItems[i].gameObject.transform;
					_lock.transform.localPosition = new Vector3(0, 0, -1);
				}
			}
			else {
				m_powerItems[i].setButtonDisabled();

				GameObject _lock = GameObject.Instantiate(m_powerLockedPrefab);
				_lock.transform.parent = m_powerItems[i].gameObject.transform;
				_lock.transform.localPosition = new Vector3(0, 0, -1);
			}
		}

		// Restores the last active choice from the backend; onRefreshPowerSelections reads it.
		m_selectedActivePowerId = FastPaceBackEnd.Instance.ActivePowerUpId;

		for (int i = 0; i < m_activePowerItems.Count; ++i) {
			int _selectionIdx = findPowerSelectionFromId(m_activePowerItems[i].m_powerSelectionId);
			if(_selectionIdx == -1) {
				continue;
			}

			m_activePowerItems[i].setTextureByName(m_powerSelections[_selectionIdx].m_powerTexStr);
			m_activePowerItems[i].setText(m_powerSelections[_selectionIdx].m_priceAmount.ToString("N0"));

			if(_playCount > 1) {
				m_activePowerItems[i].setSelected(m_activePowerItems[i].m_powerSelectionId == m_selectedActivePowerId);
			}
			else if (_playCount == 1) {
				if(FastPacePowerUps.isPowerLockedInSecondGame(m_activePowerItems[i].m_powerSelectionId)) {
					m_activePowerItems[i].setButtonDisabled();

					GameObject _lock = GameObject.Instantiate(m_powerLockedPrefab);
					_lock.transform.parent = m_activePowerItems[i].gameObject.transform;
					_lock.transform.localPosition = new Vector3(0, 0, -1);
				}
			}
			else {
				m_activePowerItems[i].setButtonDisabled();

				GameObject _lock = GameObject.Instantiate(m_powerLockedPrefab);
				_lock.transform.parent = m_activePowerItems[i].gameObject.transform;
				_lock.transform.localPosition = new Vector3(0, 0, -1);
			}


		}

		setDefaultText ();
	}

	protected void setDefaultText() {
		setText(string.Empty, StringTable.getString(StringTable.RD_ENUM.FP_SELECT_POWERUP));
	}

	/// <summary>
	/// Adds the active price and each filled slot's price onto m_goldAmount. Example: active 500
	/// plus passives 300 and 200 gives 1000 when the total starts at 0. A refresh without zeroing
	/// first would count them twice.
	/// </summary>
	protected void onRefreshPowerSelections() {
		if (m_selectedActivePowerId != PowerSelection.NONE) {
			int _selectionIdx = findPowerSelectionFromId (m_selectedActivePowerId);
			if (_selectionIdx != -1) {
				m_selectedActivePowerUp.gameObject.SetActive (true);
				m_selectedActivePowerUp.setTextureByName (m_powerSelections [_selectionIdx].m_powerTexStr);
				m_selectedActivePowerUp.m_powerSelectionId = m_selectedActivePowerId;
				m_goldAmount += m_powerSelections [_selectionIdx].m_priceAmount;
			}
			else {
				m_selectedActivePowerUp.gameObject.SetActive(false);
			}
		}
		else {
			m_selectedActivePowerUp.gameObject.SetActive(false);
		}

		int i = 0;
		// Slot i is drawn on m_selectedPowerUps[i], so that array must be at least as long as the
		// slot list.
		for (i = 0; i < m_selectedPowerIds.Count; ++i) {
			if(m_selectedPowerIds[i] != PowerSelection.NONE) {
				int _selectionIdx = findPowerSelectionFromId(m_selectedPowerIds[i]);
				if(_selectionIdx != -1) {
					m_selectedPowerUps[i].gameObject.SetActive(true);
					m_selectedPowerUps[i].setTextureByName(m_powerSelections[_selectionIdx].m_powerTexStr);
					m_selectedPowerUps[i].m_powerSelectionId = m_selectedPowerIds[i];
					m_goldAmount += m_powerSelections[_selectionIdx].m_priceAmount;
				}
				else {
					m_selectedPowerUps[i].gameObject.SetActive(false);
				}
			}
			else {
				m_selectedPowerUps[i].gameObject.SetActive(false);
			}
		}
		// Continues from where the slot loop stopped and hides the remaining displays.
		for (; i < m_selectedPowerUps.Length; ++i) {
			m_selectedPowerUps[i].gameObject.SetActive(false);
		}

		m_cost.text = m_goldAmount.ToString("N0");
		// Turns the cost to the warning colour when the gold on hand cannot cover it.
		if (PlayerSystem.getInstance ().getInventory ().isItemEnough (ItemID.GOLD, m_goldAmount)) {
			m_cost.color = m_fontNormalColor;
		}
		else {
			m_cost.color = m_fontWarningColor;
		}
	}

	/// <summary>
	/// For an active power: clicking the chosen one deselects it, and clicking while none is chosen
	/// selects it. Clicking a different one while another is chosen changes nothing but the text.
	/// For a passive power: a chosen one is deselected, otherwise it fills the first empty slot,
	/// and with every slot full only the text changes.
	/// </summary>
	protected void onlvlClickPowerSelections(PowerSelection _id) {
		if(isActivePowerId(_id)) {
			int _selectionIdx = findPowerSelectionFromId (_id);
			if(m_selectedActivePowerId == _id) {
				onlvlClickSelectedPower(_id);
			}
			else if(m_selectedActivePowerId == PowerSelection.NONE) {
				int _buttonIdx = findActivePowerSelectionButtonFromId(_id);
				m_selectedActivePowerId = _id;
				m_activePowerItems[_buttonIdx].setSelected(true);
				m_goldAmount = 0;
				onRefreshPowerSelections();
			}

			// Runs after any deselect, so the clicked power's name and description replace the
			// default prompt.
			if(_selectionIdx != -1) {
				setText(m_powerSelections [_selectionIdx].m_powerName, m_powerSelections [_selectionIdx].m_powerDesc);
			}
		}
		else {
			int _selectionIdx = findPowerSelectionFromId (_id);
			bool _exists = false;
			int _slotIdx = checkAvailableSlot(_id, out _exists);
			if(_exists) {
				onlvlClickSelectedPower(_id);
			}
			else if(_slotIdx != -1) {
				int _buttonIdx = findPowerSelectionButtonFromId(_id);
				m_powerItems[_buttonIdx].setSelected(true);
				m_selectedPowerIds[_slotIdx] = _id;
				m_goldAmount = 0;
				onRefreshPowerSelections();
			}

			if(_selectionIdx != -1) {
				setText(m_powerSelections [_selectionIdx].m_powerName, m_powerSelections [_selectionIdx].m_powerDesc);
			}
		}
	}

	/// <summary>
	/// Unticks the button, empties its slot, re-sums the cost from zero and restores the prompt.
	/// </summary>
	protected void onlvlClickSelectedPower(PowerSelection _id) {
		if (isActivePowerId(_id)) {
			int _buttonIdx = findActivePowerSelectionButtonFromId(_id);
			m_activePowerItems[_buttonIdx].setSelected(false);
			clearSlot(_id, true);
			m_goldAmount = 0;
			onRefreshPowerSelections();
			setDefaultText();
		}
		else {
			int _buttonIdx = findPowerSelectionButtonFromId(_id);
			m_powerItems[_buttonIdx].setSelected(false);
			clearSlot(_id);
			m_goldAmount = 0;
			onRefreshPowerSelections();
			setDefaultText();
		}
	}

	/// <summary>
	/// For a passive id, clears every slot holding it. For an active one, _id is not compared.
	/// </summary>
	protected void clearSlot(PowerSelection _id, bool _active = false) {
		if(_active) {
			m_selectedActivePowerId = PowerSelection.NONE;
		}
		else {
			for(int i=0; i<m_selectedPowerIds.Count; ++i) {
				if(m_selectedPowerIds[i] == _id) {
					m_selectedPowerIds[i] = PowerSelection.NONE;
				}
			}
		}
	}

	protected override void onlvlSelectBuyGold() {
		// Opens the gold tab; onRefreshFromShop runs when the shop reports back.
		PopUpShop _popShop = (PopUpShop)MonoSingleton<PopUpManager>.Instance.openPop (PopType.POP_FASTPACE_SHOP);
		_popShop.setShopTabType(ShopTabType.GOLD);
		_popShop.setTheCallback (onRefreshFromShop);
		_popShop.setOpenPlace (PopUpShop.ShopOpenPlace.BLITZ_SHOP);
	}

	protected void onFastPaceClickBuyTicket() {
		PopUpShop _popShop = (PopUpShop)MonoSingleton<PopUpManager>.Instance.openPop (PopType.POP_FASTPACE_SHOP);
		_popShop.setShopTabType(ShopTabType.ITEM);
		_popShop.setTheCallback (onRefreshFromShop);
		_popShop.setOpenPlace (PopUpShop.ShopOpenPlace.BLITZ_SHOP);
	}
	
	/// <summary>
	/// Re-sums the cost first so the gold check uses the current total. An ordinary ticket is spent
	/// before an extra entry, and a missing ticket is reported before missing gold.
	/// </summary>
	protected override void onlvlSelectPlayGame() {
		m_goldAmount = 0;
		onRefreshPowerSelections ();

		bool _enoughEntry = PlayerSystem.getInstance ().getInventory ().isItemEnough (ItemID.FP_ENTRY, 1);
		bool _enoughEntryEx = PlayerSystem.getInstance ().getInventory ().isItemEnough (ItemID.FP_EXENTRY, 1);
		bool _enoughGold = PlayerSystem.getInstance ().getInventory ().isItemEnough (ItemID.GOLD, m_goldAmount);
		if (!_enoughEntry && !_enoughEntryEx) {
			setText (string.Empty, StringTable.getString(StringTable.RD_ENUM.FP_ENR_NOTENOUGH_SPARK), true);
			PopUpShop _popShop = (PopUpShop)MonoSingleton<PopUpManager>.Instance.openPop(PopType.POP_SHOP_NOT_ENOUGH_SPARK);
			_popShop.setShopTabType (ShopTabType.GOLD);	
			_popShop.setTheCallback (onRefreshFromShop);
			_popShop.setTxtMsg(StringTable.getString(StringTable.RD_ENUM.FP_ENR_NOTENOUGH_SPARK).ToUpper());
			_popShop.setOpenPlace (PopUpShop.ShopOpenPlace.BLITZ_BOOST);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect (Audio.ERROR_TILE);
		}
		else if(!_enoughGold) {
			setText (string.Empty, StringTable.getString(StringTable.RD_ENUM.RD_NOT_ENOUGH_GOLD), true);
			
			PopUpShop _popShop=(PopUpShop)MonoSingleton<PopUpManager>.Instance.openPop(PopType.POP_SHOP_NOT_ENOUGH_GOLD);
			_popShop.setShopTabType (ShopTabType.GOLD);	
			_popShop.setTheCallback (onRefreshFromShop);
			_popShop.setTxtMsg(StringTable.getString(StringTable.RD_ENUM.RD_NOT_ENOUGH_GOLD).ToUpper());
			_popShop.setOpenPlace (PopUpShop.ShopOpenPlace.BLITZ_BOOST);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect (Audio.ERROR_TILE);
		}
		else {
			m_startButton.setButtonDisabled();
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect (Audio.FP_PLAY);

			if(_enoughEntry) {
				// At the cap the countdown was stopped, so the timer is restarted from now to
				// begin regrowth. Below the cap the existing timer keeps running.
				if(PlayerSystem.getInstance().getInventory().isItemReachMax(ItemID.FP_ENTRY)) {
					PlayerSystem.getInstance().getSetting().setFPEntryTimer(DateTime.UtcNow.Ticks);
					PlayerSystem.getInstance().getSetting().Save();
				}

				PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.FP_ENTRY, -1);
			}
			else {
				PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.FP_EXENTRY, -1);
				updateExtraEntry();
			}
			// Gold is deducted and both saves run before calcBoosts passes the choices to the
			// backend.
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, -m_goldAmount);
			onRefresh();
			PlayerSystem.getInstance().getInventory().Save();
			PlayerSaveSystem.getInstance().Save();

			calcBoosts ();
			StartCoroutine(fadeOutLastSpark());
		}
	}

	/// <summary>
	/// After a ticket is spent, the count has dropped by one, so index count points at the ticket
	/// just used. The 0.5 s wait matches the tweens before the scene changes.
	/// </summary>
	IEnumerator fadeOutLastSpark() {
		int _newEntryCount = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.FP_ENTRY);
		iTween.FadeTo(m_entryTickets[_newEntryCount], 0f, 0.5f);
		iTween.ScaleTo(m_entryTickets[_newEntryCount], m_entryTickets[_newEntryCount].transform.localScale * 1.2f, 0.5f);
		
		yield return new WaitForSeconds(0.5f);

		MonoSingleton<AudioManager>.Instance.StopBGM(true, 0.6f);
		GameSystem.changeScene(Scene.FASTPACE_MODE, 0.6f, 0.6f);
	}

	/// <summary>
	/// Assumes the four active ids sit contiguously in PowerSelection order.
	/// </summary>
	private bool isActivePowerId(PowerSelection _id) {
		if (_id >= PowerSelection.ActivePowerSelection01 &&
			_id <= PowerSelection.ActivePowerSelection04) {
			return true;
		}
		return false;
	}

	protected int findActivePowerSelectionButtonFromId(PowerSelection _id) {
		return m_activePowerItems.FindIndex(ni=> { return ni.m_powerSelectionId == _id; });
	}

	// clean scene and go back game mode select
	protected override void onlvlSelectBack ()
	{
		// The backend is destroyed before the base class handles leaving the screen.
		FastPaceBackEnd.Instance.selfDestroy ();
		base.onlvlSelectBack ();
		MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.HIVE_MODE, 1.5f, 0.5f);
	}

	/// <summary>
	/// Resets the backend, applies each passive in slot order (NONE slots match no case), then
	/// stores the full slot array, NONE entries included, and the active id. Each applied power
	/// also sends one analytics event.
	/// </summary>
	protected override void calcBoosts ()
	{
		// start new
		FastPaceBackEnd.Instance.initialization ();

		// boosters
		for(int i=0; i < m_selectedPowerIds.Count; ++i) {
			switch (m_selectedPowerIds[i]) {
			case PowerSelection.PowerSelection01: 
				FastPaceBackEnd.Instance.setTimeBooster ();
				GAAgent.Instance.sendEvent("BlitzMode_StartGame", "PassivePowerUse", "TimeBooster", 1);
				break;
			case PowerSelection.PowerSelection02: 
				FastPaceBackEnd.Instance.setJumboCombo ();
				GAAgent.Instance.sendEvent("BlitzMode_StartGame", "PassivePowerUse", "JumboCombo", 1);
				break;
			case PowerSelection.PowerSelection03: 
				FastPaceBackEnd.Instance.setEarlyBoost ();
				GAAgent.Instance.sendEvent("BlitzMode_StartGame", "PassivePowerUse", "EarlyBoost", 1);
				break;
			case PowerSelection.PowerSelection04: 
				FastPaceBackEnd.Instance.setPureCrystal ();
				GAAgent.Instance.sendEvent("BlitzMode_StartGame", "PassivePowerUse", "PureCrystal", 1);
				break;
			case PowerSelection.PowerSelection05: 
				FastPaceBackEnd.Instance.setEarlyBorn ();
				GAAgent.Instance.sendEvent("BlitzMode_StartGame", "PassivePowerUse", "EarlyBorn", 1);
				break;
			case PowerSelection.PowerSelection06: 
				FastPaceBackEnd.Instance.setAmazingAlien ();
				GAAgent.Instance.sendEvent("BlitzMode_StartGame", "PassivePowerUse", "AmazingAlien", 1);
				break;
			case PowerSelection.PowerSelection07: 
				FastPaceBackEnd.Instance.setMegaFruit ();
				GAAgent.Instance.sendEvent("BlitzMode_StartGame", "PassivePowerUse", "MegaFruit", 1);
				break;
			case PowerSelection.PowerSelection08: 
				FastPaceBackEnd.Instance.setMysteryStone ();
				GAAgent.Instance.sendEvent("BlitzMode_StartGame", "PassivePowerUse", "MysteryStone", 1);
				break;
			}
		}

		// passivePowerUp
		FastPaceBackEnd.Instance.setPassivePowerUpIds ( m_selectedPowerIds.ToArray() );

		// activePowerUp
		switch (m_selectedActivePowerId) {
		case PowerSelection.ActivePowerSelection01: 
			GAAgent.Instance.sendEvent("BlitzMode_StartGame", "ActivePowerUse", "Shockwave", 1);
			break;
		case PowerSelection.ActivePowerSelection02: 
			GAAgent.Instance.sendEvent("BlitzMode_StartGame", "ActivePowerUse", "MightyBot", 1);
			break;
		case PowerSelection.ActivePowerSelection03: 
			GAAgent.Instance.sendEvent("BlitzMode_StartGame", "ActivePowerUse", "Fertilizer", 1);
			break;
		case PowerSelection.ActivePowerSelection04: 
			GAAgent.Instance.sendEvent("BlitzMode_StartGame", "ActivePowerUse", "Converter", 1);
			break;
		}
		// Stored even when it is NONE.
		FastPaceBackEnd.Instance.setActivePowerUpId (m_selectedActivePowerId);
	}

	/// <summary>
	/// Uses the warning colour for errors and the normal colour otherwise; English text is
	/// upper-cased.
	/// </summary>
	protected void setText(string _name, string _desc, bool isWarning = false) {
		if (isWarning) {
			m_name.color = m_fontWarningColor;
			m_desc.color = m_fontWarningColor;
		}
		else {
			m_name.color = m_fontNormalColor;
			m_desc.color = m_fontNormalColor;
		}
		if (LocalizationSystem.getCurrentLanguage () == LocalizationSystem.Languages.ENGLISH) {
			m_name.text = _name.ToUpper ();
			m_desc.text = _desc.ToUpper ();
		}
		else {
			m_name.text = _name;
			m_desc.text = _desc;
		}
	}

	/// <summary>
	/// Returns the first empty slot, or -1 when the id is already chosen or every slot is full.
	/// Example: slots [A, NONE, NONE] and id B return 1; id A sets _exists and returns -1.
	/// </summary>
	protected int checkAvailableSlot(PowerSelection _id, out bool _exists) {
		_exists = false;
		int _firstSlotIndex = -1;

		for (int i = 0; i < m_selectedPowerIds.Count; ++i) {
			if(m_selectedPowerIds[i] == _id) {
				_exists = true;
				break;
			}
			else if(m_selectedPowerIds[i] == PowerSelection.NONE && _firstSlotIndex == -1) {
				_firstSlotIndex = i;
			}
		}

		if(_exists == false && _firstSlotIndex != -1) {
			return _firstSlotIndex;
		}

		return -1;
	}

	/// <summary>
	/// Returns -1 when the id is not in the catalogue.
	/// </summary>
	protected int findPowerSelectionFromId(PowerSelection _id) {
		return m_powerSelections.FindIndex(ni=> { return ni.m_id == _id; });
	}

	/// <summary>
	/// Returns -1 when no passive button has the id; callers index m_powerItems with the result
	/// directly.
	/// </summary>
	protected int findPowerSelectionButtonFromId(PowerSelection _id) {
		return m_powerItems.FindIndex(ni=> { return ni.m_powerSelectionId == _id; });
	}

	void toggleDebugConsole() {
		// Zeroes the extra entries by adding the negative of the current amount, then refreshes
		// the display.
		PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.FP_EXENTRY, -PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.FP_EXENTRY));
		onRefresh();
	}
}
