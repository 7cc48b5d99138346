using UnityEngine;
using System.Collections;

/*
 * The tutorials. The basic one runs in the first hive game on a fixed map: one move that merges, the magic fruit,
 * a gold purchase in the shop; at its end the board plays on as a real game. The mini ones show once each
 * (remembered in PlayerSetting): Blitz unlocked, the items, the wormhole, the magnet and the naughty bots.
 */
public class TutorialSystem : MonoBehaviour
{
	// steps of the basic tutorial
	private const int STEP_MOVE = 0;
	private const int STEP_FRUIT = 1;
	private const int STEP_FRUIT_CONFIRM = 2;
	private const int STEP_SHOP_TAB = 3;
	private const int STEP_SHOP_BUY = 4;
	private const int STEP_SHOP_CLOSE = 5;
	private const int STEP_END = 6;

	// the string table's tutorial texts
	private const int STR_MOVE = 114;
	private const int STR_FRUIT = 115;
	private const int STR_SHOP = 116;
	private const int STR_END = 118;
	private const int STR_FP_ACTIVATED = 119;
	private const int STR_POWER_UP = 120;
	private const int STR_WORMHOLE = 121;
	private const int STR_MAGNET = 122;
	private const int STR_NAUGHTY_BOTS = 123;

	// the mini tutorials' names in PlayerSetting
	private const string FP_ACTIVATED = "FPActivated";
	private const string POWER_UP_INTRO = "PowerUpIntro";
	private const string WORMHOLE_INTRO = "WormholeIntro";
	private const string MAGNET_INTRO = "MagnetIntro";
	private const string NAUGHTY_BOTS = "NaughtyBots";

	// the time a pop-up takes to come in (PopUpBase)
	private const float POP_APPEAR_TIME = 0.5f;
	// the arrow stands this far above what it points at
	private const float ARROW_OFFSET = 40.0f;

	private const TileScript.CELL_TYPE A1 = TileScript.CELL_TYPE.ALIEN_01;
	private const TileScript.CELL_TYPE A2 = TileScript.CELL_TYPE.ALIEN_02;
	private const TileScript.CELL_TYPE F1 = TileScript.CELL_TYPE.FRUIT_01;
	private const TileScript.CELL_TYPE F2 = TileScript.CELL_TYPE.FRUIT_02;
	private const TileScript.CELL_TYPE BL = TileScript.CELL_TYPE.BLANK_SLOT;

	// The starting map, row by row (index y * 6 + x): no three alike together. The alien below the blank slides up
	// and merges with the two on its left; then the fruit merges the two aliens at (3,1) and (4,1).
	private static readonly TileScript.CELL_TYPE[] TUTORIAL_MAP = new TileScript.CELL_TYPE[]
	{
		F1, F2, A1, F1, F2, A2,
		A2, F1, F2, A1, A1, F1,
		F2, A2, F1, F2, F2, F1,
		F1, A1, A1, BL, F1, F2,
		A2, F2, F1, A1, F2, A1,
		F2, A1, A2, F2, A1, F2,
	};

	// What falls into the emptied cells, (1,3) and (2,3) after the move, (3,1) after the fruit: nothing merges again.
	private static readonly string[] TUTORIAL_DROPS = new string[] { "ALIEN_01", "FRUIT_02", "FRUIT_01" };

	/// <summary>
	/// Pos is (x, y). The alien at (3,4) slides into the blank at (3,3), beside the aliens at (1,3)
	/// and (2,3).
	/// </summary>
	private static readonly Pos MOVE_TILE = new Pos(3, 4);
	private static readonly Pos BLANK_TILE = new Pos(3, 3);
	private static readonly Pos FRUIT_TILE = new Pos(4, 1);

	protected static TutorialSystem m_instance;
	protected static bool m_hasTutorial = false;
	protected static bool m_isTutorialRunning = false;

	protected BoardSystem m_board;
	protected PopUpShop m_shop;
	protected int m_step;
	protected HandPointer m_handPointer;
	protected ArrowPointer m_arrowPointer;

	public static TutorialSystem getInstance()
	{
		if (m_instance == null)
		{
			GameObject obj = new GameObject("TutorialSystem");
			m_instance = obj.AddComponent<TutorialSystem>();
			// The instance outlives scene loads. Only killTutorialIfAny removes it.
			DontDestroyOnLoad(obj);
		}

		return m_instance;
	}

	public static bool isInstanceReady()
	{
		return (m_instance != null);
	}

	// The basic tutorial waits for its hive game.
	public static bool hasTutorial
	{
		get { return m_hasTutorial; }
	}

	// Its steps are on the board.
	public static bool isTutorialRunning
	{
		get { return m_isTutorialRunning; }
	}

	public static void killTutorialIfAny()
	{
		if (m_instance != null)
		{
			m_instance.clearMarkers();
			Destroy(m_instance.gameObject);
			// Destroy waits for the frame's end. Clearing now lets getInstance build a fresh one
			// at once.
			m_instance = null;
		}
		m_hasTutorial = false;
		m_isTutorialRunning = false;
	}

	public void setupBasicTutorial()
	{
		m_hasTutorial = true;
		// This only arms the tutorial. Update starts it once a board waits uninitialised.
		m_isTutorialRunning = false;
		m_board = null;
	}

	// The hive game starts: its board waits (BoardSystem.Start) for the tutorial to set it up. A board gone mid-way
	// (the player left the game) starts it again in the next one.
	private void Update()
	{
		if (!m_hasTutorial)
		{
			return;
		}

		// A destroyed board compares equal to null here.
		if (m_isTutorialRunning && m_board == null)
		{
			clearMarkers();
			m_isTutorialRunning = false;
		}

		if (!m_isTutorialRunning && GameSystem.InGamePanel != null && !GameSystem.InGamePanel.m_board.isInit)
		{
			startBasicTutorial();
		}
	}

	private void startBasicTutorial()
	{
		m_board = GameSystem.InGamePanel.m_board;
		m_isTutorialRunning = true;
		m_step = STEP_MOVE;

		PlayerSystem.getInstance().getInventory().resetTutorialInventory();
		PlayerSystem.getInstance().getGameData().setTiles(TUTORIAL_MAP);
		m_board.m_dropScript.setDropSequences(TUTORIAL_DROPS);
		// The map, drops and inventory are in place before init builds the board.
		m_board.init();
		// No taps until the prompt closes; then the step opens one tile.
		m_board.turnAllTilesCollider(false);

		GameSystem.InGamePanel.setButtonAvailable(false);
		GameSystem.InGamePanel.onRefreshUiPanel();

		// The prompt is queued, and the step is set up when it closes.
		showPrompt(STR_MOVE, setupMoveStep);
	}

	private void setupMoveStep()
	{
		m_board.setClickAbleTile(MOVE_TILE);
		showHand(Util.getTilePosAt(MOVE_TILE, 0), Util.getTilePosAt(BLANK_TILE, 0));
	}

	private void setupFruitStep()
	{
		m_board.setClickAbleTile(FRUIT_TILE);
		GameSystem.InGamePanel.setButtonAvailable(true);
		showHand(GameSystem.InGamePanel.m_fruitButton.transform.position, Util.getTilePosAt(FRUIT_TILE, 0));
	}

	// The fruit is on its tiles: the HUD asks to use it, and only yes can be answered.
	private IEnumerator setupFruitConfirmStep()
	{
		GameSystem.InGamePanel.onCheckConfirmationDragItemUsed();
		PopUpConfirmation popComv = MonoSingleton<PopUpManager>.Instance.getPopUpByType(GlobalDefination.PopType.POP_CONFIRMATION) as PopUpConfirmation;
		// Only yes can be answered.
		popComv.disableNoButton();

		yield return new WaitForSeconds(POP_APPEAR_TIME);
		// The player may have answered during the wait. No hand then.
		if (m_step == STEP_FRUIT_CONFIRM)
		{
			showHand(popComv.getYesBtnLocation(), popComv.getYesBtnLocation());
		}
	}

	private void setupShopStep()
	{
		m_shop = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_MENU_STORE, GlobalDefination.PopInsertType.QUEUE) as PopUpShop;
		m_shop.setOpenPlace(PopUpShop.ShopOpenPlace.HIVE_SHOP);
		m_shop.setShopTabType(GlobalDefination.ShopTabType.GOLD);
		m_shop.setTheCallback(onTutorialShopCallback);
		// Everything is off; setNextStepClickItemTab opens just the tab.
		m_shop.disableAllClickable();
		StartCoroutine(showShopItemTab());
	}

	private IEnumerator showShopItemTab()
	{
		yield return new WaitForSeconds(POP_APPEAR_TIME);
		Vector3 tabPos = m_shop.setNextStepClickItemTab();
		showHand(tabPos, tabPos);
	}

	// The shop calls back once the pack is bought, then again when it is closed.
	private void onTutorialShopCallback()
	{
		if (m_step == STEP_SHOP_BUY)
		{
			m_step = STEP_SHOP_CLOSE;
			GameSystem.InGamePanel.onRefreshUiPanel();
			// The pack is bought once; closing is the only move left.
			m_shop.setShopIdEnabled(ShopId.ITEM_LUCKYPACK, false);
			Vector3 closePos = m_shop.setTutorialClosePop();
			showHand(closePos, closePos);
		}
		else if (m_step == STEP_SHOP_CLOSE)
		{
			clearMarkers();
			m_step = STEP_END;
			showPrompt(STR_END, finishBasicTutorial);
		}
	}

	/// <summary>
	/// Moves, fruit, confirmation and tab call this. Purchase and close come through the shop
	/// callback.
	/// </summary>
	public void onTutorialStepFinish()
	{
		switch (m_step)
		{
			case STEP_MOVE:
				clearMarkers();
				m_board.turnAllTilesCollider(false);
				m_step = STEP_FRUIT;
				showPrompt(STR_FRUIT, setupFruitStep);
				break;

			case STEP_FRUIT:
				clearMarkers();
				m_board.turnAllTilesCollider(false);
				// The HUD goes off again once the fruit is used.
				GameSystem.InGamePanel.setButtonAvailable(false);
				m_step = STEP_FRUIT_CONFIRM;
				StartCoroutine(setupFruitConfirmStep());
				break;

			case STEP_FRUIT_CONFIRM:
				clearMarkers();
				m_board.turnAllTilesCollider(false);
				m_step = STEP_SHOP_TAB;
				showPrompt(STR_SHOP, setupShopStep);
				break;

			case STEP_SHOP_TAB:
				clearMarkers();
				m_step = STEP_SHOP_BUY;
				m_shop.setShopIdEnabled(ShopId.ITEM_LUCKYPACK, true);
				Vector3 packPos = m_shop.getShopIdPosition(ShopId.ITEM_LUCKYPACK);
				showHand(packPos, packPos);
				break;
		}
	}

	// The tutorial's inventory goes back to the saved one; the board plays on as the first game, now saved.
	private void finishBasicTutorial()
	{
		clearMarkers();
		m_hasTutorial = false;
		m_isTutorialRunning = false;

		PlayerSystem.getInstance().getSetting().setBasicTutorialDone(true);
		PlayerSystem.getInstance().getInventory().reloadAfterTutorialInventory();
		m_board.turnAllTilesCollider(true);
		m_board.onTutorialFinish();
		// This is saved only after the board has taken over the game.
		PlayerSystem.getInstance().saveTutorial();

		GameSystem.InGamePanel.setButtonAvailable(true);
		GameSystem.InGamePanel.onRefreshUiPanel();
		m_board = null;
		m_shop = null;
	}

	// The hive game ended during the tutorial.
	public void clearTutorial()
	{
		clearMarkers();
		m_hasTutorial = false;
		m_isTutorialRunning = false;
		m_board = null;
		m_shop = null;
	}

	public void clearMarkers()
	{
		if (m_handPointer != null)
		{
			m_handPointer.destoryHandPointer();
			m_handPointer = null;
		}
		if (m_arrowPointer != null)
		{
			m_arrowPointer.destroyArrow();
			m_arrowPointer = null;
		}
	}

	// The hand presses at _from and goes to _to, over and over.
	private void showHand(Vector3 _from, Vector3 _to)
	{
		// One marker at a time: a new hand or arrow drops the old one.
		clearMarkers();
		GameObject obj = Instantiate(Resources.Load("Prefab/HandPointer") as GameObject);
		m_handPointer = obj.GetComponent<HandPointer>();
		m_handPointer.init();
		m_handPointer.setPointerPosition(_from);
		m_handPointer.movePointerToPosition(_to, true, true);
	}

	private void showArrow(Vector3 _pos)
	{
		clearMarkers();
		GameObject obj = Instantiate(Resources.Load("Prefab/ArrowPointer") as GameObject);
		m_arrowPointer = obj.GetComponent<ArrowPointer>();
		m_arrowPointer.setArrowPosition(_pos + new Vector3(0, ARROW_OFFSET, 0));
	}

	private void showPrompt(int _strId, GlobalDefination.onVoidFunction _onClose)
	{
		PopUpTutorialBigPrompt popComv = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP, GlobalDefination.PopInsertType.QUEUE) as PopUpTutorialBigPrompt;
		popComv.setTitle(string.Empty);
		popComv.setTextMessage(StringTable.getString(_strId));
		popComv.setCloseCallback(_onClose);
	}

	// Mini tutorials

	private static bool isMiniTutorialDue(string _name)
	{
		PlayerSetting setting = PlayerSystem.getInstance().getSetting();
		// Mini tutorials wait for the basic one, and each shows once.
		return setting.isBasicTutorialDone && !setting.isMiniTutorialShown(_name);
	}

	private void showMiniTutorial(string _name, int _strId)
	{
		PlayerSystem.getInstance().getSetting().setMiniTutorialShown(_name);
		// Marked and saved before the prompt, so quitting during it won't show it again.
		PlayerSystem.getInstance().saveFPTutorial();
		// Closing the prompt removes the arrow.
		showPrompt(_strId, clearMarkers);
	}

	// Back in the main menu after the first hive game: Blitz Mode is open.
	public static void checkFPActivatedTutorial()
	{
		if (isMiniTutorialDue(FP_ACTIVATED)
			&& PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty) >= 1)
		{
			getInstance().showMiniTutorial(FP_ACTIVATED, STR_FP_ACTIVATED);
		}
	}

	// A hive game starts with the items unlocked by the first one.
	public static void checkPowerUpIntroTutorial()
	{
		if (isMiniTutorialDue(POWER_UP_INTRO)
			&& PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty) >= 1)
		{
			// The arrow comes before the prompt, whose close callback clears it.
			getInstance().showArrow(GameSystem.InGamePanel.m_shuffleButton.transform.position);
			getInstance().showMiniTutorial(POWER_UP_INTRO, STR_POWER_UP);
		}
	}

	// The wormhole is on and the player owns the magnet, which spends wormhole moves.
	public static void checkMagnetoIntroTutorial()
	{
		if (isMiniTutorialDue(MAGNET_INTRO) && PlayerSystem.getInstance().getSetting().isMagnetOn)
		{
			getInstance().showArrow(GameSystem.InGamePanel.m_magnetButton.transform.position);
			getInstance().showMiniTutorial(MAGNET_INTRO, STR_MAGNET);
		}
	}

	// After each normal move: the moves have charged the first wormhole move.
	public static void incrementMoveCheckWormholeTutorial()
	{
		if (isMiniTutorialDue(WORMHOLE_INTRO) && PlayerSystem.getInstance().getGameData().getWarpPowerLeftCount() > 0)
		{
			getInstance().showArrow(GameSystem.InGamePanel.m_warpButton.transform.position);
			getInstance().showMiniTutorial(WORMHOLE_INTRO, STR_WORMHOLE);
		}
	}

	public static bool checkNaughtyBotsTutorial()
	{
		return isMiniTutorialDue(NAUGHTY_BOTS);
	}

	// _bot: a bot that freezes a tile.
	public void setupNaughtyBotsTutorial(Pos _bot)
	{
		showArrow(Util.getTilePosAt(_bot, 0));
		showMiniTutorial(NAUGHTY_BOTS, STR_NAUGHTY_BOTS);
	}
}
