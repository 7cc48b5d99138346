/*
 * Tests the hive board by loading a known saved map and playing moves through the board's own
 * input. Hive.open builds the player at the main menu, starts a new game, writes the map and any
 * extra saved state, enters IN_GAME through the main menu's handler, waits for the board, then
 * queues the drops; Hive.move is a drag followed by settle. Tiles are read back from the saved
 * game data in row-major order. Assertions check merges, refills in queued order, score, energy,
 * wormhole charges, inventory and which popup opens.
 */
using System;
using UnityEngine;
using Xunit;
using T = TileScript.CELL_TYPE;

// The hive board (IN_GAME) through its own input: moves are presses dragged from a tile and released, frames between.
public class HiveBoardTests
{
	/// <summary>
	/// A new instance runs for every test, so statics and the save folder are reset each time.
	/// </summary>
	public HiveBoardTests() { Game.fresh(); }

	[Fact]
	public void aNewHiveGameLaysTheStartingTilesAroundTheBlank()
	{
		Hive.player();
		// No map is set, so the game's own new-game layout is checked.
		MainMenu.m_instance.gameObject.SendMessage("changeToBeginGame");
		Hive.waitForBoard();

		T[] tiles = Hive.data.getTiles();
		// The new game's blank sits at (3,3), with exact counts of the three starting kinds.
		Assert.Equal(T.BLANK_SLOT, Hive.tile(3, 3));
		Assert.Equal(12, Array.FindAll(tiles, t => t == T.ALIEN_01).Length);
		Assert.Equal(10, Array.FindAll(tiles, t => t == T.FRUIT_01).Length);
		Assert.Equal(7, Array.FindAll(tiles, t => t == T.MINE_DAY).Length);
		Assert.Equal(PlayerInGameState.START_ENERGY.ToString("N0"), GameSystem.InGamePanel.m_energyUi.m_energyText.text);
	}

	[Fact]
	public void aMoveThatBringsThreeAlikeTogetherMergesThemOnTheMovedTileScoresSavesAndShowsOnTheHud()
	{
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), "ALIEN_05", "FRUIT_04");

		// The alien at (3,4) moves up into the blank and lines up with the two at (1,3) and (2,3).
		// The merge lands on the moved tile as ALIEN_02, and (1,3), (2,3) take the queued drops in
		// order.
		Hive.move(3, 4, 3, 3);

		Assert.Equal(T.ALIEN_02, Hive.tile(3, 3));
		Assert.Equal(T.BLANK_SLOT, Hive.tile(3, 4));
		Assert.Equal(T.ALIEN_05, Hive.tile(1, 3));
		Assert.Equal(T.FRUIT_04, Hive.tile(2, 3));
		Assert.Equal(4u, Hive.data.getScoreValue());
		// One move costs one energy: 100 to 99.
		Assert.Equal(99, Hive.data.getEnergyLeft());

		PlayerInGameState saved = new PlayerInGameState();
		// A new PlayerInGameState reads the save back, so equal tiles and score prove the move was
		// saved.
		saved.init();
		Assert.Equal(Hive.data.getTiles(), saved.getTiles());
		Assert.Equal(4u, saved.getScoreValue());

		// The HUD score uses string 84 with the score filled in.
		Assert.Equal(string.Format(StringTable.getString(84), "4"), GameSystem.InGamePanel.m_scoreUi.m_tx.text);
		Assert.Equal("99", GameSystem.InGamePanel.m_energyUi.m_energyText.text);
	}

	[Fact]
	public void aMoveThatMatchesNothingMergesNothingAndEveryTenthMoveChargesTheWormhole()
	{
		// Nine energy is used before loading, so this move takes the count from 91 to 90, the
		// tenth move.
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), () => Hive.data.useEnergy(9));
		T[] before = Hive.data.getTiles();

		// The alien at (2,3) moves into the blank. It touches only the one at (3,4) and leaves
		// (1,3) apart, so no three form.
		Hive.move(2, 3, 3, 3);

		Assert.Equal(T.ALIEN_01, Hive.tile(3, 3));
		Assert.Equal(T.BLANK_SLOT, Hive.tile(2, 3));
		// Only the two cells of the move differ from the starting map.
		Assert.Equal(before.Length - 2, countSame(before, Hive.data.getTiles()));
		Assert.Equal(0u, Hive.data.getScoreValue());
		Assert.Equal(90, Hive.data.getEnergyLeft());
		// The tenth move adds one wormhole charge.
		Assert.Equal(1, Hive.data.getWarpPowerLeftCount());
	}

	[Fact]
	public void aMergeThatMakesANewThreeCascades()
	{
		// ALIEN_02 are placed at (3,1) and (3,2). Drops 1–2 refill the first merge; drops 3–4
		// refill the second.
		Hive.open(Hive.map(T.ALIEN_02, T.ALIEN_02), "ALIEN_05", "FRUIT_04", "ALIEN_06", "FRUIT_03");

		Hive.move(3, 4, 3, 3);

		// The first merge's ALIEN_02 on (3,3) joins the two above it, and the second merge makes
		// ALIEN_03 there.
		Assert.Equal(T.ALIEN_03, Hive.tile(3, 3));
		Assert.Equal(T.ALIEN_06, Hive.tile(3, 1));
		Assert.Equal(T.FRUIT_03, Hive.tile(3, 2));
		// 4 for the second kind, 16 for the third, 5 for the second merge of the turn
		Assert.Equal(25u, Hive.data.getScoreValue());
	}

	[Fact]
	public void aMaxAlienLeavesTheBoardAsASupremeAlienAndItsPointsRaiseTheLevel()
	{
		T[] map = Hive.map(T.FRUIT_01, T.FRUIT_02);
		// The three ALIEN_01 of the map become ALIEN_07, at (1,3), (2,3) and (3,4).
		map[3 * 6 + 1] = map[3 * 6 + 2] = map[4 * 6 + 3] = T.ALIEN_07;
		Hive.open(map, "ALIEN_05", "FRUIT_04", "ALIEN_06");
		int gold = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD);
		UiPanel hud = GameSystem.InGamePanel;

		Hive.move(3, 4, 3, 3);

		Assert.Equal(T.FRUIT_04, Hive.tile(2, 3));
		// The ALIEN_07 merge leaves no tile on (3,3), which takes the third queued drop, ALIEN_06.
		Assert.Equal(T.ALIEN_06, Hive.tile(3, 3));
		// Making the supreme alien counts one species in the achievements.
		Assert.Equal(1, PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.ALIEN_SPECIES, string.Empty));
		// 4096 points: two levels (650 and 1400), each with 30 energy and 100 gold
		Assert.Equal(4096u, Hive.data.getScoreValue());
		Assert.Equal(3, Hive.data.getLvlValue());
		// Starts at 99 after the move, plus 30 energy for each of the two levels gained.
		Assert.Equal(99 + 60, Hive.data.getEnergyLeft());
		Assert.Equal(gold + 200, PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD));

		// the supreme alien shows first, then the level-up
		Assert.True(hud.m_maxAlienPop.gameObject.activeSelf);
		Game.tap(hud.m_maxAlienPop.m_okButton.gameObject);
		EngineLoop.Tick();
		Assert.True(hud.m_levelUpPop.gameObject.activeSelf);
	}

	[Fact]
	public void theLevelUpPopShownAgainShowsTwoDigitsAndTheBoosterRows()
	{
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02));
		PopUpLevelUp pop = GameSystem.InGamePanel.m_levelUpPop;
		float y = pop.m_energy.transform.localPosition.y;
		// Puts the lone-row position 20 below the current one, so a wrong repositioning of the
		// energy row would show.
		pop.m_yPosAlone = y - 20f;
		pop.readyThePop();
		pop.setPopUpText(9, 30, 100, 0, 0);
		// With both second-row values zero, neither second-row text nor second energy is shown.
		Assert.False(pop.m_text2.gameObject.activeSelf || pop.m_energy2.gameObject.activeSelf);

		pop.readyThePop();
		pop.setPopUpText(10, 30, 100, 15, 50);

		Assert.True(pop.m_text2.gameObject.activeSelf);
		Assert.True(pop.m_energy2.gameObject.activeSelf && pop.m_gold2.gameObject.activeSelf);
		// With second-row values given, the energy row stays at its first position instead of the
		// lone-row one.
		Assert.Equal(y, pop.m_energy.transform.localPosition.y);
		Assert.Equal("+ 50", pop.m_gold2.text);
	}

	[Fact]
	public void whenTheEnergyRunsOutInTheFirstGamesTheGameEndsWithNoSecondChance()
	{
		// 99 energy is used before loading, so one energy is left and the next drag spends it.
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), () => Hive.data.useEnergy(99));

		Hive.drag(2, 3, 3, 3);
		EngineLoop.RunSeconds(4f);

		Assert.Equal(GlobalDefination.BoardStatus.END_GAME, BaseBoardSystem.m_boardStatus);
		// The first games offer no second chance, so no confirmation opens.
		Assert.Null(Hive.pop(GlobalDefination.PopType.POP_CONFIRMATION));
		// the first game's end shows the items it unlocks first
		Game.tap(((PopUpTutorialBigPrompt)Hive.pop(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP)).m_btnDone.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.True(Hive.isOpen(GlobalDefination.PopType.POP_ENDGAME));
		Assert.Equal(1, PlayerSystem.getInstance().getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty));
	}

	[Fact]
	public void laterGamesOfferOneSecondChanceFor5000Gold()
	{
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), () =>
		{
			Hive.data.useEnergy(99);
			// Three hive games are already counted, which brings the second-chance offer.
			PlayerSystem.getInstance().getMetaData().setIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 3);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, 6000);
		});
		int gold = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD);

		Hive.drag(2, 3, 3, 3);
		EngineLoop.RunSeconds(4f);
		// The offer comes before the end screen.
		Assert.Null(Hive.pop(GlobalDefination.PopType.POP_ENDGAME));
		Game.tap(((PopUpConfirmation)Hive.pop(GlobalDefination.PopType.POP_CONFIRMATION)).m_btnYes.gameObject);
		Hive.settle();

		// Accepting costs 5000 gold and sets energy to SECOND_CHANCE_ENERGY.
		Assert.Equal(gold - 5000, PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD));
		Assert.Equal(PlayerInGameState.SECOND_CHANCE_ENERGY, Hive.data.getEnergyLeft());

		// the second chance is spent: the next time the energy runs out, the game ends
		Hive.data.useEnergy(PlayerInGameState.SECOND_CHANCE_ENERGY - 1);
		Hive.drag(3, 3, 2, 3);
		EngineLoop.RunSeconds(4f);
		Assert.True(Hive.isOpen(GlobalDefination.PopType.POP_ENDGAME));
	}

	[Fact]
	public void aTileFrozenByABotCannotSlide()
	{
		T[] map = Hive.map(T.FRUIT_01, T.FRUIT_02);
		// A bot tile is placed at (5,3), the right-hand neighbour of (4,3).
		map[3 * 6 + 5] = T.BUG_DAY_LEFT;
		Hive.open(map);

		Hive.move(4, 3, 3, 3);

		// The slide is refused: the fruit stays at (4,3), the blank stays at (3,3), and no energy
		// is spent.
		Assert.Equal(T.FRUIT_02, Hive.tile(4, 3));
		Assert.Equal(T.BLANK_SLOT, Hive.tile(3, 3));
		Assert.Equal(100, Hive.data.getEnergyLeft());
	}

	[Fact]
	public void aMagicFruitDraggedOntoTwoAlikeMergesThemOnceConfirmed()
	{
		// One magic fruit is added; one ALIEN_05 is queued for the refill.
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), () => PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.FRUIT, 1), "ALIEN_05");
		int fruits = PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.FRUIT);

		// The fruit is dragged from its HUD button onto (1,3), whose neighbour (2,3) is the same
		// alien kind.
		Game.drag(Game.screenPos(GameSystem.InGamePanel.m_fruitButton.transform.position), Hive.at(1, 3));
		Game.tap(((PopUpConfirmation)Hive.pop(GlobalDefination.PopType.POP_CONFIRMATION)).m_btnYes.gameObject);
		Hive.settle();

		Assert.Equal(T.ALIEN_02, Hive.tile(1, 3));
		Assert.Equal(T.ALIEN_05, Hive.tile(2, 3));
		Assert.Equal(fruits - 1, PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.FRUIT));
		Assert.Equal(4u, Hive.data.getScoreValue());
		// Score 4 is earned, but the fruit costs no energy.
		Assert.Equal(100, Hive.data.getEnergyLeft());
	}

	[Fact]
	public void aMagicFruitOnATileWithTwoAlikeNeighboursTakesOnlyTheHighlightedOne()
	{
		T[] map = Hive.map(T.FRUIT_01, T.FRUIT_02);
		// A third ALIEN_01 at (2,4) gives the target (2,3) two alike neighbours, (1,3) and (2,4).
		map[4 * 6 + 2] = T.ALIEN_01;
		Hive.open(map, () => PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.FRUIT, 1), "ALIEN_05", "FRUIT_04");

		Game.drag(Game.screenPos(GameSystem.InGamePanel.m_fruitButton.transform.position), Hive.at(2, 3));
		Game.tap(((PopUpConfirmation)Hive.pop(GlobalDefination.PopType.POP_CONFIRMATION)).m_btnYes.gameObject);
		Hive.settle();

		Assert.Equal(T.ALIEN_02, Hive.tile(2, 3));
		Assert.Equal(T.ALIEN_05, Hive.tile(1, 3));
		// Only (1,3) joins the merge; (2,4) keeps its ALIEN_01.
		Assert.Equal(T.ALIEN_01, Hive.tile(2, 4));
	}

	[Fact]
	public void aWormholeMoveTurnsAWholeRowForOneChargedMove()
	{
		// One wormhole charge is saved before loading.
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), () => Hive.data.addWarpPower(1));
		T[] row = new T[6];
		// Builds the expected row turned right by one, with wrap: the tile at x ends at (x+1) mod
		// 6, so x = 5 ends at 0.
		for (int x = 0; x < 6; x++) row[(x + 1) % 6] = Hive.tile(x, 0);

		Game.tap(GameSystem.InGamePanel.m_warpButton.gameObject);
		Hive.move(0, 0, 1, 0);

		for (int x = 0; x < 6; x++) Assert.Equal(row[x], Hive.tile(x, 0));
		Assert.False(Hive.data.isWarpActive());
		Assert.Equal(0, Hive.data.getWarpPowerLeftCount());
		// The wormhole move spends the charge but no energy.
		Assert.Equal(100, Hive.data.getEnergyLeft());

		// none left: the wormhole says so and stays off
		Game.tap(GameSystem.InGamePanel.m_warpButton.gameObject);
		// With no charge left, the button opens an information popup and the wormhole stays off.
		Assert.True(Hive.isOpen(GlobalDefination.PopType.POP_INFORMATION));
		Assert.False(Hive.data.isWarpActive());
	}

	[Fact]
	public void aGameLeftWithItsWormholeMoveWaitingResumesWithIt()
	{
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), () =>
		{
			Hive.data.addWarpPower(1);
			// The game is saved with the wormhole already turned on, so the first move after
			// loading is a wormhole move.
			Hive.data.setTurnWormhole(true);
		});
		T[] row = new T[6];
		// Expected row turned left by one: the tile at x ends at (x+5) mod 6, so x = 0 ends at 5.
		for (int x = 0; x < 6; x++) row[(x + 5) % 6] = Hive.tile(x, 0);

		Hive.move(1, 0, 0, 0);

		for (int x = 0; x < 6; x++) Assert.Equal(row[x], Hive.tile(x, 0));
		Assert.False(Hive.data.isWarpActive());
	}

	[Fact]
	public void theMagnetPullsTheTilesOfTheTargetsKindTogetherForTwoWormholeMoves()
	{
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), () =>
		{
			// The magnet is switched on and two charges saved; the magnet uses both.
			PlayerSystem.getInstance().getSetting().setMagnetOn();
			Hive.data.addWarpPower(2);
		}, "ALIEN_05", "FRUIT_04", "ALIEN_06", "FRUIT_03", "ALIEN_07");

		Game.drag(Game.screenPos(GameSystem.InGamePanel.m_magnetButton.transform.position), Hive.at(2, 3));
		Hive.settle();

		// the first alien below the blank was pulled next to the other two, and they merged on the target
		Assert.Equal(T.ALIEN_02, Hive.tile(2, 3));
		// The alien that was below the blank has left (3,4).
		Assert.NotEqual(T.ALIEN_01, Hive.tile(3, 4));
		Assert.Equal(0, Hive.data.getWarpPowerLeftCount());
	}

	[Fact]
	public void aSecondChanceWithoutTheGoldOpensTheGoldShopAndIsOfferedAgainWhenItCloses()
	{
		Hive.open(Hive.map(T.FRUIT_01, T.FRUIT_02), () =>
		{
			Hive.data.useEnergy(99);
			// Three games counted but no gold added, so the second chance cannot be paid.
			PlayerSystem.getInstance().getMetaData().setIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 3);
		});

		Hive.drag(2, 3, 3, 3);
		EngineLoop.RunSeconds(4f);
		Game.tap(((PopUpConfirmation)Hive.pop(GlobalDefination.PopType.POP_CONFIRMATION)).m_btnYes.gameObject);
		EngineLoop.RunSeconds(1f);

		PopUpShop shop = (PopUpShop)Hive.pop(GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_GOLD);
		Assert.True(shop.gameObject.activeInHierarchy);
		// Energy stays at 0 while the gold shop is up.
		Assert.Equal(0, Hive.data.getEnergyLeft());
		Game.tap(shop.m_buttonDone.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.True(Hive.isOpen(GlobalDefination.PopType.POP_CONFIRMATION));
		// Closing the shop brings the offer back, and the second chance is still not spent.
		Assert.False(Hive.data.is2ndChanceGiven);
	}

	/// <summary>
	/// Counts positions holding the same kind in both arrays. It indexes _b with _a's indices, so
	/// _b must be at least as long as _a.
	/// </summary>
	static int countSame(T[] _a, T[] _b)
	{
		int same = 0;
		for (int i = 0; i < _a.Length; i++) if (_a[i] == _b[i]) same++;
		return same;
	}
}

// A player who has done the basic tutorial, and the hive game with a saved map that the main menu's hive button resumes.
static class Hive
{
	public static PlayerInGameState data { get { return PlayerSystem.getInstance().getGameData(); } }

	public static BoardSystem board { get { return GameSystem.InGamePanel.m_board; } }

	/// <summary>
	/// Reads the saved tile array in row-major order, the same order map() writes.
	/// </summary>
	public static T tile(int _x, int _y) { return data.getTiles()[_y * GlobalDefination.BOARD_SIZE + _x]; }

	// A board with no three alike anywhere: fruits in a checkerboard, two first aliens left of the blank at (3,3),
	// one below it, and _above1, _above2 at (3,1), (3,2).
	public static T[] map(T _above1, T _above2)
	{
		T[] tiles = new T[36];
		// (x + y) mod 2 with x = i mod 6 and y = i / 6 lays a checkerboard, so no two touching
		// fruits match.
		for (int i = 0; i < tiles.Length; i++) tiles[i] = (i % 6 + i / 6) % 2 == 0 ? T.FRUIT_01 : T.FRUIT_02;
		tiles[1 * 6 + 3] = _above1;
		tiles[2 * 6 + 3] = _above2;
		tiles[3 * 6 + 1] = T.ALIEN_01;
		tiles[3 * 6 + 2] = T.ALIEN_01;
		tiles[3 * 6 + 3] = T.BLANK_SLOT;
		// With (1,3), (2,3) and (3,4) set to ALIEN_01, a move from (3,4) into the blank completes
		// a row of three.
		tiles[4 * 6 + 3] = T.ALIEN_01;
		return tiles;
	}

	public static void player()
	{
		Game.toMainMenu();
		PlayerSystem.getInstance().getSetting().setBasicTutorialDone(true);
		PlayerSystem.getInstance().getSetting().setMiniTutorialShown("PowerUpIntro");
		PlayerSystem.getInstance().getSetting().setMiniTutorialShown("WormholeIntro");
		PlayerSystem.getInstance().getSetting().setMiniTutorialShown("MagnetIntro");
		PlayerSystem.getInstance().getSetting().setMiniTutorialShown("NaughtyBots");
		// All these tutorials are marked shown and any running tutorial is ended before the board
		// opens.
		TutorialSystem.killTutorialIfAny();
	}

	public static void open(T[] _map, params string[] _drops) { open(_map, null, _drops); }

	// _saved: the rest of the saved game, set before the board loads it.
	public static void open(T[] _map, Action _saved, params string[] _drops)
	{
		player();
		// The new game is created first, then the map and _saved write into it, all before the
		// board loads the save.
		data.newGame();
		data.setTiles(_map);
		_saved?.Invoke();
		MainMenu.m_instance.gameObject.SendMessage("changeToBeginGame");
		waitForBoard();
		// The drops can only be queued once the board is up, since board reads the in-game panel,
		// which exists only after the scene loads.
		board.m_dropScript.setDropSequences(_drops);
	}

	public static void waitForBoard()
	{
		// The scene must be IN_GAME, done changing, and have its panel before the tiles are
		// awaited.
		Assert.True(EngineLoop.RunUntil(() => GameSystem.CurrentScene == GlobalDefination.Scene.IN_GAME && !GameSystem.isChangingScene && GameSystem.InGamePanel != null, 10f));
		settle();
	}

	// The tiles have stopped and the board waits for the finger.
	public static void settle()
	{
		// The board must accept input and the movement script must have no pending movement.
		Assert.True(EngineLoop.RunUntil(() => BaseBoardSystem.isAvailableForInput && !board.m_movementScript.isMovementTriggered, 10f));
	}

	/// <summary>
	/// Converts tile (_x, _y) at depth 0 to screen coordinates for the simulated finger.
	/// </summary>
	public static Vector3 at(int _x, int _y) { return Game.screenPos(Util.getTilePosAt(_x, _y, 0f)); }

	public static PopUpBase pop(GlobalDefination.PopType _type)
	{
		return MonoSingleton<PopUpManager>.Instance.getPopUpByType(_type);
	}

	public static bool isOpen(GlobalDefination.PopType _type)
	{
		// A popup counts as open only when it exists and is active in the hierarchy.
		return pop(_type) != null && pop(_type).gameObject.activeInHierarchy;
	}

	// A finger pressed on tile (_x, _y), dragged to (_x2, _y2) and lifted.
	public static void drag(int _x, int _y, int _x2, int _y2)
	{
		Game.drag(at(_x, _y), at(_x2, _y2));
	}

	// A move: the drag, then the turn played out.
	public static void move(int _x, int _y, int _x2, int _y2)
	{
		drag(_x, _y, _x2, _y2);
		settle();
	}
}
