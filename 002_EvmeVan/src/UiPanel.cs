using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Hive mode HUD: score, level and experience, energy, gold, the items to drag onto the board, the wormhole (warp) and
 * the magnet, options. It counts what each turn's merges earn and opens the level-up and supreme alien pop-ups.
 */
public class UiPanel : MonoBehaviour
{
	// A merge earns what FastPaceBackEnd's table gives its new tile; each tile past the third doubles it, up to eight.
	private const int MAX_CHAIN_COUNT = 8;
	// Each merge after the first in a turn adds this many points.
	private const int COMBO_RATE = 5;
	// The combo sprites run combo_number_0..9.
	private const int MAX_COMBO_NUMBER = 9;
	// One wormhole move for every so many normal moves.
	private const int WARP_CHARGE_MOVES = 10;
	private const int MAGNET_WARP_COST = 2;
	private const int LEVEL_UP_GOLD = 100;
	private const float GOLD_BOOSTER_RATE = 0.5f;

	public BoardSystem m_board;
	public ScoringScript m_scoreUi;
	public ExpScript m_expUi;
	public EnergyUi m_energyUi;
	public TextMesh m_goldText;

	public SpriteButtonWithText m_fruitButton;
	public SpriteButtonWithText m_forkButton;
	public SpriteButtonWithText m_shuffleButton;
	public SpriteButtonWithText m_killBugButton;
	public SpriteButtonWithText m_plantButton;
	public SpriteButtonWithText m_converterButton;
	// Over the items that the first finished hive game unlocks.
	public GameObject m_itemLockedSign;

	public SpriteButtonWithText m_warpButton;
	public SpriteButtonBasic m_magnetButton;
	public SpriteButtonBasic m_optionButton;

	public FloatingObjects m_floatingObjectPrefab;
	// Where a max alien flies off the board (FastPaceBoard sends its own to 50, 200).
	public Vector3 m_maxAlienFlyPosition = new Vector3(50, 200, 50);

	// The pop-ups that have no PopType: the HUD holds them and opens them itself.
	public PopUpLevelUp m_levelUpPop;
	public PopUpMaxAlien m_maxAlienPop;

	protected SpriteButtonWithText[] m_itemButtons;
	protected ItemID[] m_itemIds;
	// GOLD stands for no item.
	protected ItemID m_selectedItemId = ItemID.GOLD;
	protected bool m_isItemLocked;
	protected bool m_isButtonAvailable = true;

	// This turn's merges.
	protected int m_turnScore = 0;
	protected int m_turnGold = 0;
	protected int m_comboCount = 0;
	protected int m_maxAlienCount = 0;

	// What the pop-ups still have to show.
	protected List<SupremeScript.SUPREME_TYPE> m_newSupremes = new List<SupremeScript.SUPREME_TYPE>();
	protected int m_levelUps = 0;
	protected int m_levelUpGold = 0;
	protected int m_levelUpGold2 = 0;
	protected bool m_isPopShowing = false;

	void Awake()
	{
		GameSystem.InGamePanel = this;

		m_itemButtons = new SpriteButtonWithText[] { m_fruitButton, m_forkButton, m_shuffleButton, m_killBugButton, m_plantButton, m_converterButton };
		m_itemIds = new ItemID[] { ItemID.FRUIT, ItemID.FORK, ItemID.SHUFFLE, ItemID.K_BUG, ItemID.G_PLANT, ItemID.CONVERTER };
	}

	void Start()
	{
		m_warpButton.message = GlobalDefination.ControllerAction.onWarpPowerClick;
		m_warpButton.messagee = gameObject;
		m_optionButton.message = GlobalDefination.ControllerAction.openOptionPop;
		m_optionButton.messagee = gameObject;

		m_levelUpPop.readyThePop();
		m_maxAlienPop.readyThePop();

		m_isItemLocked = PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty) < 1;
		m_itemLockedSign.SetActive(m_isItemLocked);

		if (PlayerSystem.getInstance().getGameData().isWarpActive())
		{
			MonoSingleton<PopUpManager>.Instance.startMaskFadeInWarpPowerUse();
			StartCoroutine(liftTilesOnceFallen());
		}

		m_expUi.init();
		m_energyUi.checkEnergyNeedWarn();
		onRefreshUiPanel();
	}

	void OnDestroy()
	{
		GameSystem.InGamePanel = null;
	}

	// A game resumed with its wormhole move waiting: its tiles come in front of the mask once they have fallen in.
	private IEnumerator liftTilesOnceFallen()
	{
		while (m_board.m_movementScript.isMovementTriggered)
		{
			yield return null;
		}
		m_board.onBoardWormHoleMoveTile(true);
	}

	// The items and the magnet act while the finger stays down: the board follows it and acts on the release.
	void Update()
	{
		if (!Input.GetMouseButtonDown(0) || !m_isButtonAvailable || PopUpManager.isPopRunning || !BaseBoardSystem.isAvailableForInput)
		{
			return;
		}

		RaycastHit hit;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
		{
			return;
		}

		if (hit.collider.gameObject == m_magnetButton.gameObject)
		{
			m_board.triggerMagnet();
			return;
		}

		for (int i = 0; i < m_itemButtons.Length; ++i)
		{
			if (hit.collider.gameObject == m_itemButtons[i].gameObject)
			{
				onItemPressed(m_itemIds[i]);
				return;
			}
		}
	}

	public ItemID SelectedItemId
	{
		get { return m_selectedItemId; }
	}

	public bool isGameOver
	{
		get { return PlayerSystem.getInstance().getGameData().getEnergyLeft() <= 0; }
	}

	public void onRefreshUiPanel()
	{
		PlayerInventory inventory = PlayerSystem.getInstance().getInventory();

		m_scoreUi.updateScoreAmount();
		m_expUi.updateExpAmount();
		m_expUi.updateLvlAmount();
		m_energyUi.updateEnergy();
		m_goldText.text = inventory.getItemAmount(ItemID.GOLD).ToString("N0");

		for (int i = 0; i < m_itemButtons.Length; ++i)
		{
			m_itemButtons[i].setTextStr(inventory.getItemAmount(m_itemIds[i]).ToString());
			if (isItemUsable(m_itemIds[i]))
			{
				m_itemButtons[i].setButtonEnabled();
			}
			else
			{
				m_itemButtons[i].setButtonDisabled();
			}
		}

		m_warpButton.setTextStr(PlayerSystem.getInstance().getGameData().getWarpPowerLeftCount().ToString());
		m_magnetButton.gameObject.SetActive(PlayerSystem.getInstance().getSetting().isMagnetOn);
	}

	public void setButtonAvailable(bool _available)
	{
		m_isButtonAvailable = _available;
		m_warpButton.setAvailable(_available);
		m_optionButton.setAvailable(_available);
	}

	// The last game is over.
	public void showEndGame()
	{
		setButtonAvailable(false);
		onRefreshUiPanel();
	}

	public void removeItemLockedSign()
	{
		m_isItemLocked = false;
		m_itemLockedSign.SetActive(false);
		onRefreshUiPanel();
	}

	// Items

	protected bool isItemUsable(ItemID _itemId)
	{
		PlayerInventory inventory = PlayerSystem.getInstance().getInventory();
		bool isLocked = m_isItemLocked && inventory.getItemCellTypeName(_itemId) == TileScript.CELL_TYPE.EMPTY_SLOT;
		return !isLocked && inventory.isItemEnough(_itemId, inventory.getItemUseCost(_itemId));
	}

	private void onItemPressed(ItemID _itemId)
	{
		if (!isItemUsable(_itemId))
		{
			return;
		}

		m_selectedItemId = _itemId;

		// The fruit and the blaster have a tile of their own and are dragged onto tiles; the others act on the whole hive.
		if (PlayerSystem.getInstance().getInventory().getItemCellTypeName(_itemId) != TileScript.CELL_TYPE.EMPTY_SLOT)
		{
			m_board.dragItem(_itemId);
		}
		else
		{
			onCheckConfirmationDragItemUsed();
		}
	}

	public void onCheckConfirmationDragItemUsed()
	{
		PopUpConfirmation popComv = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_CONFIRMATION, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpConfirmation;
		popComv.setTextMessage(PlayerSystem.getInstance().getInventory().getItemName(m_selectedItemId).ToUpper() + "?");
		popComv.setTheCallback(onItemUseConfirmation);
	}

	private void onItemUseConfirmation(bool _yes)
	{
		if (_yes)
		{
			PlayerInventory inventory = PlayerSystem.getInstance().getInventory();
			inventory.addItemAmount(m_selectedItemId, -inventory.getItemUseCost(m_selectedItemId));
			m_board.useItem(m_selectedItemId);
			m_selectedItemId = ItemID.GOLD;
			onRefreshUiPanel();
		}
		else
		{
			m_board.releaseFromDragItem();
		}
	}

	public void setUseItemEmpty()
	{
		m_selectedItemId = ItemID.GOLD;
	}

	// Energy and the wormhole

	public void reduceEnergy(int _energy)
	{
		PlayerSystem.getInstance().getGameData().useEnergy(_energy);
		m_energyUi.updateEnergy();
		m_energyUi.checkEnergyNeedWarn();
	}

	// Called after reduceEnergy for the same normal moves: the energy used counts every normal move made.
	public void addWarpCount(int _moves)
	{
		PlayerInGameState gameData = PlayerSystem.getInstance().getGameData();
		int moves = gameData.getEnergyUsedValue();
		int newPowers = moves / WARP_CHARGE_MOVES - (moves - _moves) / WARP_CHARGE_MOVES;
		if (newPowers > 0)
		{
			gameData.addWarpPower(newPowers);
			EffectSystem.addWarpEnableEffect(m_warpButton.transform.position);
			m_warpButton.setTextStr(gameData.getWarpPowerLeftCount().ToString());
		}
	}

	public void applyUseWarpPower(bool _isMagnet)
	{
		PlayerInGameState gameData = PlayerSystem.getInstance().getGameData();
		gameData.useWarpPower(_isMagnet ? MAGNET_WARP_COST : 1);
		m_warpButton.setTextStr(gameData.getWarpPowerLeftCount().ToString());
	}

	private void onWarpPowerClick()
	{
		PlayerInGameState gameData = PlayerSystem.getInstance().getGameData();
		if (!BaseBoardSystem.isAvailableForInput || gameData.isWarpActive())
		{
			return;
		}

		if (gameData.getWarpPowerLeftCount() < 1)
		{
			PopUpConfirmation popComv = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_INFORMATION, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpConfirmation;
			popComv.setTextMessage(string.Format(StringTable.getString(224).ToUpper(), 1));
			return;
		}

		// The next move turns a whole row or column; the board ends the wormhole with that turn.
		gameData.setTurnWormhole(true);
		m_board.activateWarpPower();
		MonoSingleton<PopUpManager>.Instance.startMaskFadeInWarpPowerUse();
		// the tiles come in front of the dimming mask, to be moved
		m_board.onBoardWormHoleMoveTile(true);
	}

	private void openOptionPop()
	{
		MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_OPTION, GlobalDefination.PopInsertType.QUEUE);
	}

	// Turns

	public void processTileCombinationCalculation(TileScript.CELL_TYPE _fromType, TileScript.CELL_TYPE _toType, int _chainCount)
	{
		int score;
		int gold;
		float time;
		FastPaceBackEnd.getTileScoreGoldTimeCalculation(_toType, out score, out gold, out time);

		if (_chainCount > MAX_CHAIN_COUNT)
		{
			_chainCount = MAX_CHAIN_COUNT;
		}
		if (_chainCount > 3)
		{
			int multiplier = (int)Mathf.Pow(2, _chainCount - 3);
			score *= multiplier;
			gold *= multiplier;
		}

		++m_comboCount;
		m_turnScore += score + (m_comboCount - 1) * COMBO_RATE;
		m_turnGold += gold;
	}

	// A tile that leaves the board: a max alien flies to the sky, crystals to the gold, a magic fruit or a blaster to its item.
	public bool checkTileReachTop(TileScript.CELL_TYPE _type, out Vector3 _targetPos, out bool _reachTop)
	{
		_targetPos = Vector3.zero;
		_reachTop = false;

		if (_type == TileScript.CELL_TYPE.ALIEN_08)
		{
			++m_maxAlienCount;
			_targetPos = m_maxAlienFlyPosition;
			_reachTop = true;
			return true;
		}

		if (_type == TileScript.CELL_TYPE.COMBINED_MINED)
		{
			_targetPos = m_goldText.transform.position;
			_reachTop = true;
			return true;
		}

		PlayerInventory inventory = PlayerSystem.getInstance().getInventory();
		for (int i = 0; i < m_itemIds.Length; ++i)
		{
			if (inventory.getItemCellTypeName(m_itemIds[i]) == _type)
			{
				// A full item just vanishes.
				if (inventory.checkCanAddItem(m_itemIds[i], 1))
				{
					inventory.addItemAmount(m_itemIds[i], 1);
					_targetPos = m_itemButtons[i].transform.position;
					_reachTop = true;
				}
				return true;
			}
		}

		return false;
	}

	// The turn's merges are done: points count times the hive level, experience is what the merges were worth.
	public void applyTurnCalculation()
	{
		PlayerInGameState gameData = PlayerSystem.getInstance().getGameData();

		if (m_comboCount > 1)
		{
			EffectSystem.setComboEffects(Mathf.Min(m_comboCount, MAX_COMBO_NUMBER));
		}

		gameData.addScore((uint)(m_turnScore * gameData.getLvlValue()));
		int levelUps = gameData.addExp(m_turnScore);

		if (m_turnGold > 0)
		{
			if (PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
			{
				m_turnGold += (int)(m_turnGold * GOLD_BOOSTER_RATE);
			}
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, m_turnGold);
			addMoneyEffect(m_turnGold.ToString("N0"));
		}

		m_turnScore = 0;
		m_turnGold = 0;
		m_comboCount = 0;

		if (levelUps > 0)
		{
			onLevelUp(levelUps);
		}

		m_energyUi.checkEnergyNeedWarn();
		onRefreshUiPanel();
	}

	public void onUpdateEachEndTurn()
	{
		if (PlayerSystem.getInstance().getGameData().isWarpActive())
		{
			MonoSingleton<PopUpManager>.Instance.startMaskFadeOutWarpPowerUse();
			m_board.onBoardWormHoleMoveTile(false);
		}
		onRefreshUiPanel();
	}

	public void addMoneyEffect(string _amount)
	{
		FloatingObjects floating = (FloatingObjects)Instantiate(m_floatingObjectPrefab, m_goldText.transform.position, Quaternion.identity);
		floating.setPicture(GlobalDefination.FloatingType.GOLD);
		floating.setFloatingText("+" + _amount);
		floating.startAnimate();
	}

	// The game data gives each new level its energy; the HUD gives its gold.
	private void onLevelUp(int _levelUps)
	{
		int gold = LEVEL_UP_GOLD * _levelUps;
		int gold2 = 0;
		if (PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
		{
			gold2 = (int)(gold * GOLD_BOOSTER_RATE);
		}
		PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, gold + gold2);

		m_levelUps += _levelUps;
		m_levelUpGold += gold;
		m_levelUpGold2 += gold2;
		showNextPop();
	}

	// A max alien that left the board becomes a supreme alien: one of the first batch until all of those are met.
	public void onCheckMaxAliensEvolve()
	{
		PlayerMetaData metaData = PlayerSystem.getInstance().getMetaData();
		while (m_maxAlienCount > 0)
		{
			--m_maxAlienCount;
			SupremeScript.SUPREME_TYPE lastType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_12;
			if (metaData.isBatchOneSupremeUnlocks)
			{
				lastType = SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_24;
			}
			SupremeScript.SUPREME_TYPE supremeType = (SupremeScript.SUPREME_TYPE)Random.Range((int)SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1, (int)lastType + 1);

			metaData.addMaxAlien(supremeType);
			BoostSystem.Instance.addNewAlien(supremeType);
			m_newSupremes.Add(supremeType);
		}
		showNextPop();
	}

	// One pop-up at a time: the supreme aliens first, then the level-up.
	private void showNextPop()
	{
		if (m_isPopShowing)
		{
			return;
		}

		PopUpBase pop;
		if (m_newSupremes.Count > 0)
		{
			m_maxAlienPop.readyThePop();
			m_maxAlienPop.setAlienDetail(m_newSupremes[0], false, true);
			m_newSupremes.RemoveAt(0);
			pop = m_maxAlienPop;
		}
		else if (m_levelUps > 0)
		{
			int energy2 = 0;
			if (PlayerSystem.getInstance().getSetting().isEnergyBoosterOn())
			{
				energy2 = PlayerInGameState.LEVELUP_ENERGY_BOOSTER * m_levelUps;
			}
			m_levelUpPop.readyThePop();
			m_levelUpPop.setPopUpText(PlayerSystem.getInstance().getGameData().getLvlValue(), PlayerInGameState.LEVELUP_ENERGY * m_levelUps, m_levelUpGold, energy2, m_levelUpGold2);
			m_levelUps = 0;
			m_levelUpGold = 0;
			m_levelUpGold2 = 0;
			pop = m_levelUpPop;
		}
		else
		{
			return;
		}

		m_isPopShowing = true;
		pop.setCloseCallback(onHivePopClosed);
		// The mask behind the pop-up keeps the board from being touched, as for PopUpManager's own pop-ups.
		MonoSingleton<PopUpManager>.Instance.m_mask.SetActive(true);
		pop.openThePop();
	}

	private void onHivePopClosed()
	{
		m_isPopShowing = false;
		showNextPop();
	}
}
