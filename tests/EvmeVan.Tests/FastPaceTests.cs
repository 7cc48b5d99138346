/*
 * Drives blitz mode end to end with simulated taps, drags and engine frames. Each test starts from
 * reset game statics and a new save folder, sets up a player at the main menu with a chosen blitz
 * game count, gold and sparks, then enters the selection screen and, through toRound, a running
 * timed round. setBoard rewrites the board's private tile array by reflection, so the result of a
 * move is known in advance; drag then moves the finger in four steps and lets the turn play out.
 * Assertions read HUD text meshes, the pause and end panels, the inventory and the achievement
 * counters. The helpers must run in order: player, then toSelection or toRound, then setBoard.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GlobalDefination;
using CELL = TileScript.CELL_TYPE;

// Fast-pace (blitz): the selection screen, the timed round on FastPaceBoard through FastPaceBackEnd, its pause and end
// panels.
public class FastPaceTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so Game.fresh runs before every test. It restores
	/// the captured statics and points persistentDataPath at a new empty temp folder.
	/// </summary>
	public FastPaceTests() { Game.fresh(); }

	static PlayerInventory inventory { get { return PlayerSystem.getInstance().getInventory(); } }
	static FastPaceBackEnd backEnd { get { return FastPaceBackEnd.Instance; } }

	static void setItem(ItemID _id, int _amount)
	{
		// Adds the difference between the wanted and the current amount, so the amount ends at
		// _amount either way: with 5 held and 2 wanted, it passes -3.
		inventory.addItemAmount(_id, _amount - inventory.getItemAmount(_id));
	}

	static T find<T>(object _name) where T : Component
	{
		// The name comes from ToString, so a PopType value finds the GameObject named after that
		// enum member. GameObject.Find only sees active objects, so a closed popup gives null
		// here.
		GameObject found = GameObject.Find(_name.ToString());
		return found == null ? null : found.GetComponent<T>();
	}

	// At the main menu: a player with one hive game, _fpGames blitz games, _gold and _sparks, who has seen the blitz help.
	static void player(int _fpGames, int _gold = 0, int _sparks = 5)
	{
		Game.toMainMenu();
		// The hive game count is set to 1 alongside the blitz count, which is set separately to
		// _fpGames.
		PlayerSystem.getInstance().getMetaData().setIntoAchievement(AchievementType.GAMECOUNT, string.Empty, 1);
		PlayerSystem.getInstance().getMetaData().setIntoAchievement(AchievementType.FP_GAMECOUNT, string.Empty, _fpGames);
		PlayerSystem.getInstance().getSetting().setMiniTutorialShown("FastPaceTutorial");
		setItem(ItemID.GOLD, _gold);
		setItem(ItemID.FP_ENTRY, _sparks);
		// Runs after the counters and items are set, so the main menu's blitz button reflects this
		// player's values.
		MainMenu.m_instance.refreshFastPaceButton();
	}

	static FastPaceSelection toSelection()
	{
		// SendMessage calls the handler by name on the menu object, the same path the button's own
		// callback takes.
		MainMenu.m_instance.gameObject.SendMessage("onMainMenuClickFastPace");
		Game.waitForScene(Scene.FASTPACE_SELECTION);
		// The scene's BeginGame instance is cast to the blitz selection type, so the cast throws
		// if another selection screen is loaded.
		return (FastPaceSelection)BeginGame.m_instance;
	}

	static FastPaceUiPanel toRound(PowerSelection _power = PowerSelection.NONE)
	{
		FastPaceSelection menu = toSelection();
		// A power is only picked when one is given. With NONE the round starts with no power-up.
		if (_power != PowerSelection.NONE)
			menu.gameObject.SendMessage("onlvlClickPowerSelections", _power);
		menu.gameObject.SendMessage("onlvlSelectPlayGame");
		Game.waitForScene(Scene.FASTPACE_MODE);
		// Waits up to 10 s of engine time until the back end runs the clock and the board accepts
		// input, so the test's first move lands in the live round.
		Assert.True(EngineLoop.RunUntil(() => backEnd.isGameUpdating && BaseBoardSystem.isAvailableForInput, 10f));
		return (FastPaceUiPanel)UnityEngine.Object.FindObjectOfType(typeof(FastPaceUiPanel));
	}

	// A fixed board: four kinds laid so that no two alike tiles touch, then _tiles; the next drops are ALIEN_05.
	static TileData[,] setBoard(FastPaceBoard _board, params (int x, int y, CELL type)[] _tiles)
	{
		// Reflection reads the private m_tileData declared on BaseBoardSystem. Arrays are
		// references, so writes through cells change the board's own data.
		TileData[,] cells = (TileData[,])typeof(BaseBoardSystem).GetField("m_tileData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_board);
		CELL[] kinds = { CELL.ALIEN_01, CELL.FRUIT_01, CELL.MINE_DAY, CELL.FRUIT_03 };
		for (int y = 0; y < 6; y++)
			for (int x = 0; x < 6; x++)
				cells[x, y].type = kinds[(x + 2 * y) % 4];
		foreach ((int x, int y, CELL type) in _tiles)
			cells[x, y].type = type;
		foreach (TileData cell in cells)
			cell.script.setupTile(cell.type);
		// Ten ALIEN_05 are queued, so refills after a merge come out as that kind.
		_board.m_dropScript.setDropSequences(new[] { "ALIEN_05", "ALIEN_05", "ALIEN_05", "ALIEN_05", "ALIEN_05", "ALIEN_05", "ALIEN_05", "ALIEN_05", "ALIEN_05", "ALIEN_05" });
		return cells;
	}

	static void drag(GameObject _tile, Vector3 _by)
	{
		Vector3 from = _tile.transform.position;
		Input.press(Game.screenPos(from));
		EngineLoop.Tick();
		// Four intermediate positions at quarter steps, each followed by a frame. A move of 46 on
		// x passes 11.5, 23, 34.5 and 46.
		for (int i = 1; i <= 4; i++)
		{
			Input.moveTo(Game.screenPos(from + _by * (i / 4f)));
			EngineLoop.Tick();
		}
		Input.release();
		// Two seconds after release give the turn time to merge and refill before the test reads
		// the cells.
		EngineLoop.RunSeconds(2f);
	}

	static void runToTheEnd(FastPaceUiPanel _hud)
	{
		// Allows up to 90 s of engine time for the round's clock to run out and the end panel to
		// show.
		Assert.True(EngineLoop.RunUntil(() => _hud.m_endPanel.m_isShown, 90f));
	}

	[Fact]
	public void aSwapThatMatchesMergesRewardsAndTheRoundEndsWhenTimeRunsOut()
	{
		// One blitz game is already counted and 1000 gold is held, so this round is the player's
		// second.
		player(1, 1000);
		FastPaceUiPanel hud = toRound();
		TileData[,] cells = setBoard(hud.m_board, (0, 0, CELL.ALIEN_02), (1, 1, CELL.ALIEN_02), (1, 2, CELL.ALIEN_02));

		drag(cells[0, 0].obj, new Vector3(46f, 0f, 0f));	// the top row turns right by one: three ALIEN_02 in column 1

		// The three ALIEN_02 merge into ALIEN_03 on (1,0), and (1,1) is refilled from the queued
		// ALIEN_05 drops.
		Assert.Equal(CELL.ALIEN_03, cells[1, 0].type);
		Assert.Equal(CELL.ALIEN_05, cells[1, 1].type);
		Assert.Equal("16", hud.m_scoreTextMesh.text);
		runToTheEnd(hud);
		FastPaceEndPanel end = hud.m_endPanel;
		Assert.Equal("16", end.m_score.text);
		Assert.Equal("100", end.m_earnedGold.text);	// level 1's gold
		Assert.True(end.m_bestScoreStamp.gameObject.activeSelf);
		Assert.Equal(1000 + 100 + 5000, inventory.getItemAmount(ItemID.GOLD));	// with the second game's unlock prompt
		// The blitz game count rises from the 1 set by player to 2 when this round ends.
		Assert.Equal(2, PlayerSystem.getInstance().getMetaData().getAchievementCounter(AchievementType.FP_GAMECOUNT));
	}

	[Fact]
	public void sparksComeBackWithTheTimeAway()
	{
		// Two sparks held at the start.
		player(1, 0, 2);
		// The spark timer is moved 2500 s into the past. Entering the selection screen counts the
		// time away and raises the sparks from 2 to 4, so ticket slot 3 is lit and slot 4 is not.
		PlayerSystem.getInstance().getSetting().setFPEntryTimer(DateTime.UtcNow.AddSeconds(-2500).Ticks);
		FastPaceSelection menu = toSelection();
		Assert.Equal(4, inventory.getItemAmount(ItemID.FP_ENTRY));
		Assert.True(menu.m_entryTickets[3].activeSelf && !menu.m_entryTickets[4].activeSelf);

		// A further 1300 s away; the resume event triggers the recount, which fills the fifth
		// slot.
		PlayerSystem.getInstance().getSetting().setFPEntryTimer(DateTime.UtcNow.AddSeconds(-1300).Ticks);
		EngineLoop.Pause(false);	// back from the background

		Assert.True(menu.m_entryTickets[4].activeSelf);
		Assert.Equal("--:--", menu.m_entryTimer.text);	// full
	}

	[Fact]
	public void choosingPowerUpsAddsUpTheirPriceAndTheSecondGameLocksSome()
	{
		player(1);
		FastPaceSelection menu = toSelection();
		// Slot 3 is locked for this player; slot 2 is the early boost.
		SpriteButtonPowerSelectionEntry locked = menu.m_powerItems[3], earlyBoost = menu.m_powerItems[2];
		Game.tap(locked.gameObject);
		// A tap on a locked power-up leaves it unselected.
		Assert.False(locked.m_selectedMark.activeSelf);

		Game.tap(earlyBoost.gameObject);
		Game.tap(menu.m_activePowerItems[0].gameObject);
		// The early boost sits in selected slot 0 as PowerSelection03. Together with the active
		// power-up, the cost is 700.
		Assert.Equal(PowerSelection.PowerSelection03, menu.m_selectedPowerUps[0].m_powerSelectionId);
		Assert.Equal("700", menu.m_cost.text);

		Game.tap(menu.m_selectedPowerUps[0].gameObject);
		Assert.False(earlyBoost.m_selectedMark.activeSelf);
		// Removing the early boost drops the cost by its 300, leaving 400 for the active power-up.
		Assert.Equal("400", menu.m_cost.text);
	}

	[Fact]
	public void startSpendsASparkAndTheGoldOfThePowerUps()
	{
		// Two blitz games are already counted, so the power-up locks of the second game are
		// passed.
		player(2, 1000);
		FastPaceSelection menu = toSelection();
		Game.tap(menu.m_powerItems[0].gameObject);	// time booster, 800
		Game.tap(menu.m_startButton.gameObject);

		// Start takes one of the five sparks and the booster's 800 of the 1000 gold, leaving 200.
		Assert.Equal(4, inventory.getItemAmount(ItemID.FP_ENTRY));
		Assert.Equal(200, inventory.getItemAmount(ItemID.GOLD));
		Game.waitForScene(Scene.FASTPACE_MODE);
		// The booster shows in the round's starting clock of 01:10.
		Assert.Equal("01:10", ((FastPaceUiPanel)UnityEngine.Object.FindObjectOfType(typeof(FastPaceUiPanel))).m_timerTextMesh.text);
	}

	[Fact]
	public void startWithoutASparkOrTheGoldOpensTheShop()
	{
		// No sparks and only 100 gold.
		player(2, 100, 0);
		FastPaceSelection menu = toSelection();
		Game.tap(menu.m_startButton.gameObject);
		PopUpShop shop = find<PopUpShop>(PopType.POP_SHOP_NOT_ENOUGH_SPARK);
		Assert.NotNull(shop);
		Game.tap(shop.m_buttonDone.gameObject);

		// One extra entry is given, so the spark check passes. The chosen 800-gold booster then
		// fails against the 100 gold held.
		setItem(ItemID.FP_EXENTRY, 1);
		Game.tap(menu.m_powerItems[0].gameObject);
		Game.tap(menu.m_startButton.gameObject);

		Assert.NotNull(find<PopUpShop>(PopType.POP_SHOP_NOT_ENOUGH_GOLD));
		// A refused start spends nothing: the extra entry is still 1 and the scene stays on the
		// selection screen.
		Assert.Equal(1, inventory.getItemAmount(ItemID.FP_EXENTRY));
		Assert.Equal(Scene.FASTPACE_SELECTION, GameSystem.CurrentScene);
	}

	[Fact]
	public void buyTicketsOpensTheBlitzShopOnItsItems()
	{
		player(1);
		FastPaceSelection menu = toSelection();
		Game.tap(menu.m_btnExEntry.gameObject);

		PopUpShop shop = find<PopUpShop>(PopType.POP_FASTPACE_SHOP);
		// The blitz shop opens on its item tabs, with the gold tabs hidden.
		Assert.True(shop.m_itemTabButtons[0].gameObject.activeSelf);
		Assert.False(shop.m_goldTabButtons[0].gameObject.activeSelf);
	}

	[Fact]
	public void backGoesHomeAndForgetsTheChosenPowerUps()
	{
		player(2);
		FastPaceSelection menu = toSelection();
		Game.tap(menu.m_powerItems[0].gameObject);
		Game.tap(menu.m_homeButton.gameObject);

		Game.waitForScene(Scene.MAIN_MENU);
		// The power-up picked from slot 0 is checked by its id, PowerSelection01, in the back
		// end's passive list after returning home.
		Assert.DoesNotContain(PowerSelection.PowerSelection01, backEnd.PassivePowerUpIds);
	}

	[Fact]
	public void theCrystalCollectorTakesTheCrystalsForGoldAndTimeTwice()
	{
		player(2, 1000);
		// Starts with the active power-up ActivePowerSelection04 selected.
		FastPaceUiPanel hud = toRound(PowerSelection.ActivePowerSelection04);
		setBoard(hud.m_board);	// nine MINE_DAY
		EngineLoop.RunSeconds(20f);
		// PercentCounterTimer is a fraction of the clock; times 60 it gives the seconds left, read
		// before the power-up is used.
		float left = backEnd.PercentCounterTimer * 60f;
		Game.tap(hud.m_activePowerUpButtons.gameObject);
		EngineLoop.RunSeconds(1f);

		// 72 gold is 8 for each of the nine MINE_DAY crystals the pattern lays.
		Assert.Equal("72", hud.m_goldTextMesh.text);
		// The counter falls to 1, so the power-up can be used once more.
		Assert.Equal("1", hud.m_activePowerUpTextMesh.text);
		Assert.InRange(backEnd.PercentCounterTimer * 60f - left, 7.9f, 8.1f);	// 9 s back, 1 s gone
		// The board must take input again before the second use is tapped.
		Assert.True(EngineLoop.RunUntil(() => BaseBoardSystem.isAvailableForInput, 5f));
		Game.tap(hud.m_activePowerUpButtons.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.Equal("0", hud.m_activePowerUpTextMesh.text);
		// After the second use the counter reads 0 and the back end reports the power-up unusable.
		Assert.False(backEnd.isActivePowerUpUseable);
	}

	[Fact]
	public void theSecondChanceBuysThirtySecondsForGold()
	{
		player(2, 2500);
		FastPaceUiPanel hud = toRound();
		// The second-chance confirmation only opens when the clock runs out, so this waits up to
		// 70 s of engine time.
		Assert.True(EngineLoop.RunUntil(() => find<PopUpConfirmation>(PopType.POP_FASTPACE_CONFIRMATION) != null, 70f));
		Game.tap(find<PopUpConfirmation>(PopType.POP_FASTPACE_CONFIRMATION).m_btnYes.gameObject);

		// 2500 − 500 = 2000 gold paid for the extra 30 seconds.
		Assert.Equal(500, inventory.getItemAmount(ItemID.GOLD));
		Assert.Equal("00:30", hud.m_timerTextMesh.text);
		Assert.True(BaseBoardSystem.isAvailableForInput);
		Assert.False(hud.m_endPanel.gameObject.activeSelf);
	}

	[Fact]
	public void pauseStopsTheClockAsDoTheBackKeyAndTheBackgroundAndResumeGoesOn()
	{
		player(1);
		FastPaceUiPanel hud = toRound();
		Game.tap(hud.m_pauseButton.gameObject);
		// The clock text when paused; three seconds later the back end's clock string must still
		// equal it.
		string paused = hud.m_timerTextMesh.text;
		EngineLoop.RunSeconds(3f);
		Assert.True(hud.m_pausePanel.gameObject.activeSelf);
		Assert.Equal(paused, backEnd.StrCounterTimer);

		Game.tap(hud.m_pausePanel.m_resumeButton.gameObject);
		EngineLoop.RunSeconds(3f);
		Assert.False(hud.m_pausePanel.gameObject.activeSelf);
		// After resume the clock runs again, so its text has moved on.
		Assert.NotEqual(paused, backEnd.StrCounterTimer);

		// The Escape key opens the same pause panel as the pause button.
		Input.pressKey(KeyCode.Escape);
		EngineLoop.Tick();
		Assert.True(hud.m_pausePanel.gameObject.activeSelf);
		EngineLoop.RunSeconds(1f);
		Game.tap(hud.m_pausePanel.m_resumeButton.gameObject);
		EngineLoop.RunSeconds(1f);

		EngineLoop.Pause(true);	// the phone sends the game to the background: paused at once, the board takes no input
		Assert.True(hud.m_pausePanel.gameObject.activeSelf);
		Assert.False(backEnd.isGameUpdating || BaseBoardSystem.isAvailableForInput);
	}

	[Fact]
	public void quitAndRestartAskFirst()
	{
		player(1);
		FastPaceUiPanel hud = toRound();
		Game.tap(hud.m_pauseButton.gameObject);
		EngineLoop.RunSeconds(1f);
		// The quit button has no field and is found by its child name under the pause panel.
		Game.tap(hud.m_pausePanel.transform.Find("quit").gameObject);
		Game.tap(find<PopUpConfirmation>(PopType.POP_CONFIRMATION).m_btnNo.gameObject);
		// Answering No leaves the round in place with no scene change started.
		Assert.False(GameSystem.isChangingScene);

		Game.tap(hud.m_pausePanel.m_restartButton.gameObject);
		Game.tap(find<PopUpConfirmation>(PopType.POP_CONFIRMATION).m_btnYes.gameObject);
		// A confirmed restart goes back to the selection screen, not straight into a new round.
		Game.waitForScene(Scene.FASTPACE_SELECTION);
	}

	[Fact]
	public void theSoundAndMusicTogglesTurnThemOff()
	{
		player(1);
		FastPaceUiPanel hud = toRound();
		Game.tap(hud.m_pauseButton.gameObject);
		EngineLoop.RunSeconds(1f);
		Game.tap(hud.m_pausePanel.m_soundToggleButton.gameObject);
		Game.tap(hud.m_pausePanel.m_musicToggleButton.gameObject);

		Assert.False(AudioManager.Instance.m_sfxOnOff);
		// Both the sound and music flags start on, and each toggle turns its flag off.
		Assert.False(AudioManager.Instance.m_bgmOnOff);
	}

	// The alarm of the last ten seconds is stopped with the sound off, by quitting the round or by its end.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void theLastSecondsAlarmStoppedWithTheSoundOffStaysStoppedWhenTheSoundComesBack(bool _quit)
	{
		player(1);
		FastPaceUiPanel hud = toRound();
		AudioSource alarm = AudioManager.Instance.m_loopSound.GetComponent<AudioSource>();
		// The looping alarm only starts near the end of the clock, hence the wait of up to 70 s.
		Assert.True(EngineLoop.RunUntil(() => alarm.isPlaying, 70f));
		Game.tap(hud.m_pauseButton.gameObject);
		EngineLoop.RunSeconds(1f);
		Game.tap(hud.m_pausePanel.m_soundToggleButton.gameObject);
		if (_quit)
		{
			Game.tap(hud.m_pausePanel.transform.Find("quit").gameObject);
			Game.tap(find<PopUpConfirmation>(PopType.POP_CONFIRMATION).m_btnYes.gameObject);
			Game.waitForScene(Scene.MAIN_MENU);
		}
		else
		{
			Game.tap(hud.m_pausePanel.m_resumeButton.gameObject);
			runToTheEnd(hud);
		}

		// Sound is switched back on only after the round is left or has ended. The alarm must then
		// stay silent.
		AudioManager.Instance.ToggleSFX();

		Assert.True(AudioManager.Instance.m_sfxOnOff);
		Assert.False(alarm.isPlaying);
	}

	[Fact]
	public void aTappedTileShowsTheMoveIndicatorAndKeepsItsPlace()
	{
		player(1);
		FastPaceUiPanel hud = toRound();
		TileData[,] cells = setBoard(hud.m_board);
		Vector3 place = cells[2, 2].objPos;

		Game.tap(cells[2, 2].obj);

		Assert.True(GameObject.Find("tile_Indicator").activeSelf);
		// A tap with no drag shows the indicator, but the tile stays at the same position.
		Assert.Equal(place, cells[2, 2].objPos);
	}

	[Fact]
	public void helpOpensOnTheBlitzPage()
	{
		player(1);
		FastPaceUiPanel hud = toRound();
		Game.tap(hud.m_pauseButton.gameObject);
		EngineLoop.RunSeconds(1f);
		Game.tap(hud.m_pausePanel.transform.Find("help").gameObject);
		EngineLoop.Tick();

		// Help opens on its last page, 7 of 7.
		Assert.Equal("7/7", find<PopUpHelp>(PopType.POP_HELP).m_pageText.text);
	}

	[Fact]
	public void theEndPanelSharesNothingWithoutFacebookAndReplays()
	{
		player(1);
		FastPaceUiPanel hud = toRound();
		runToTheEnd(hud);
		// After the round ends, a tutorial prompt covers the end panel and is dismissed first.
		find<PopUpTutorialBigPrompt>(PopType.POP_TUTORIAL_BIG_POP).SendMessage("onTutorialContinueClick");
		int gold = inventory.getItemAmount(ItemID.GOLD);
		string shown = Game.dialogs(() => Game.tap(hud.m_endPanel.m_shareFbButton.gameObject));	// the Facebook stand-in refuses the sign-in
		Assert.Contains(StringTable.getString(128), shown);
		// The failed share gives no gold.
		Assert.Equal(gold, inventory.getItemAmount(ItemID.GOLD));

		Game.tap(hud.m_endPanel.m_replayButton.gameObject);
		// Replay returns to the selection screen.
		Game.waitForScene(Scene.FASTPACE_SELECTION);
	}
}
