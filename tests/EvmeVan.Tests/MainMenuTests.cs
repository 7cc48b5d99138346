using UnityEngine;
using Xunit;
using GD = GlobalDefination;

// The main menu's jobs, each by its button's handler on the running main menu.
public class MainMenuTests
{
	public MainMenuTests() { Game.fresh(); }

	static MainMenu menu { get { return MainMenu.m_instance; } }
	static PopUpManager pops { get { return MonoSingleton<PopUpManager>.Instance; } }
	static PlayerSystem player { get { return PlayerSystem.getInstance(); } }

	// A player back after _hiveGames hive games, the basic tutorial done: saved, then the program started again on the same phone.
	internal static void returningPlayer(int _hiveGames, int _blitzGames = 0)
	{
		Game.fresh();
		Game.toMainMenu();
		player.getSetting().setBasicTutorialDone(true);
		player.getMetaData().setIntoAchievement(GD.AchievementType.GAMECOUNT, string.Empty, _hiveGames);
		player.getMetaData().setIntoAchievement(GD.AchievementType.FP_GAMECOUNT, string.Empty, _blitzGames);
		// Writes the tutorial flag and both counters, so the restart reads them back as a saved
		// player.
		player.saveTutorial();
		Game.restart();
		// the Blitz-unlocked prompt of the first return, read and closed
		while (pops.hasPopStack())
		{
			pops.closeFirstPopUp();
			EngineLoop.RunSeconds(1f);
		}
	}

	// A tap on the menu's button that sends _handler, then the frames until any scene change it started is done.
	static void press(string _handler)
	{
		Game.tap(buttonFor(menu.transform, _handler).gameObject);
		// False if the scene change is still running after 10 seconds.
		Assert.True(EngineLoop.RunUntil(() => !GameSystem.isChangingScene, 10f));
		// The extra 1.5 seconds let the menu's slide end; the logo checks need its final place.
		EngineLoop.RunSeconds(1.5f);
	}

	/// <summary>
	/// Depth-first through every child. Only a button active in the hierarchy matches, so a hidden
	/// one with the same handler is passed over. Null when none matches.
	/// </summary>
	static ButtonBasic buttonFor(Transform _parent, string _handler)
	{
		foreach (Transform t in _parent)
		{
			ButtonBasic b = t.GetComponent<ButtonBasic>();
			if (b != null && b.gameObject.activeInHierarchy && b.message.ToString() == _handler) return b;
			if ((b = buttonFor(t, _handler)) != null) return b;
		}
		return null;
	}

	[Fact]
	public void playSlidesTheMenuAwayToTheModeButtons()
	{
		Game.toMainMenu();
		float logoY = menu.m_logoObject.transform.position.y;

		press("onMainMenuClickPlay");

		Assert.False(menu.m_mainMenuButtons.activeSelf);
		// The logo ends 400 units higher, checked to one decimal place.
		Assert.Equal(logoY + 400f, menu.m_logoObject.transform.position.y, 1);
		Assert.True(menu.onMainMenuClickBack());
	}

	// Back, by the menu's button or the phone's back key; the key first closes an open pop-up, and quits the game when
	// the menu has nothing to go back from.
	[Fact]
	public void backFromTheModeButtonsBringsTheMenuBackAndTheBackKeyThenQuits()
	{
		Game.toMainMenu();
		float logoY = menu.m_logoObject.transform.position.y;
		press("onMainMenuClickPlay");
		press("onMainMenuClickBack");
		Assert.True(menu.m_mainMenuButtons.activeSelf);
		Assert.Equal(logoY, menu.m_logoObject.transform.position.y, 1);

		press("openOptionPop");
		// With a pop-up open, the key only closes it.
		backKey();
		Assert.False(pops.hasPopStack());
		press("onMainMenuClickPlay");
		backKey();
		Assert.True(menu.m_mainMenuButtons.activeSelf);
		Assert.False(EngineLoop.hasQuit);
		// Now with nothing to go back from, the key quits.
		backKey();
		Assert.True(EngineLoop.hasQuit);
	}

	static void backKey()
	{
		Input.pressKey(KeyCode.Escape);
		EngineLoop.RunSeconds(1.5f);
	}

	// The first hive game starts with the first-game boosts
	[Fact]
	public void hiveModeStartsTheFirstGameWithItsBoosts()
	{
		Game.toMainMenu();

		press("changeToBeginGame");

		Assert.Equal(GD.Scene.IN_GAME, GameSystem.CurrentScene);
		Assert.True(player.getGameData().isHiveBoostsEnable(HiveBoostId.Boost_04));
		Assert.True(player.getGameData().isHiveBoostsEnable(HiveBoostId.Boost_05));
	}

	[Fact]
	public void theSecondHiveGameKeepsOneFirstGameBoostAndLaterOnesGoToTheBoostMenu()
	{
		// One hive game played, so the next is the second.
		returningPlayer(1);
		press("changeToBeginGame");
		Assert.Equal(GD.Scene.IN_GAME, GameSystem.CurrentScene);
		Assert.True(player.getGameData().isHiveBoostsEnable(HiveBoostId.Boost_04));
		Assert.False(player.getGameData().isHiveBoostsEnable(HiveBoostId.Boost_05));

		returningPlayer(2);
		press("changeToBeginGame");
		// From the third game on, the boost menu comes before the game.
		Assert.Equal(GD.Scene.BEGIN_GAME, GameSystem.CurrentScene);
	}

	[Fact]
	public void aSavedHiveGameIsResumed()
	{
		returningPlayer(2);
		PlayerInGameState game = player.getGameData();
		game.newGame();
		game.addScore(1234);
		TileScript.CELL_TYPE[] tiles = new TileScript.CELL_TYPE[GD.BOARD_SIZE * GD.BOARD_SIZE];
		// Tile 0 keeps the enum's default. The rest alternate, e.g. tile 1 FRUIT_01 and tile 2
		// ALIEN_01, with the pattern shifting by one at each new row.
		for (int i = 1; i < tiles.Length; i++) tiles[i] = (i + i / GD.BOARD_SIZE) % 2 == 0 ? TileScript.CELL_TYPE.ALIEN_01 : TileScript.CELL_TYPE.FRUIT_01;
		game.setTiles(tiles);
		// The save makes this third game resume in the game rather than open the boost menu.
		game.Save();

		press("changeToBeginGame");

		Assert.Equal(GD.Scene.IN_GAME, GameSystem.CurrentScene);
		Assert.Equal(1234u, player.getGameData().getScoreValue());
	}

	[Fact]
	public void fastPaceIsLockedUntilOneHiveGame()
	{
		Game.toMainMenu();

		press("onMainMenuClickFastPace");

		PopUpConfirmation info = pops.getPopUpByType(GD.PopType.POP_INFORMATION) as PopUpConfirmation;
		// The lock is told in string 170, upper-cased.
		Assert.Equal(StringTable.getString(170).ToUpper(), info.m_textMesh.text);
		Assert.Equal(GD.Scene.MAIN_MENU, GameSystem.CurrentScene);
	}

	[Fact]
	public void fastPaceFirstGoesStraightToARoundThenToTheSelection()
	{
		returningPlayer(1);
		press("onMainMenuClickFastPace");
		Assert.Equal(GD.Scene.FASTPACE_MODE, GameSystem.CurrentScene);

		// One Blitz game played as well, so the selection comes first.
		returningPlayer(1, 1);
		press("onMainMenuClickFastPace");
		Assert.Equal(GD.Scene.FASTPACE_SELECTION, GameSystem.CurrentScene);
	}

	// The options, the help, the Google Play settings and, once the tutorial is done, the store (on its item tab)
	// with the mode buttons
	[Fact]
	public void theMenuButtonsOpenTheirPopUps()
	{
		returningPlayer(1);
		(string, GD.PopType)[] buttons =
		{
			("openOptionPop", GD.PopType.POP_OPTION), ("onMainMenuClickHelp", GD.PopType.POP_HELP),
			("onMainMenuGPlayClick", GD.PopType.POP_GPLAY_SETTING), ("onMainMenuStoreClick", GD.PopType.POP_MENU_STORE),
		};
		foreach ((string handler, GD.PopType type) in buttons)
		{
			// The store button shows only with the mode buttons.
			if (type == GD.PopType.POP_MENU_STORE) press("onMainMenuClickPlay");
			press(handler);
			PopUpBase pop = pops.getPopUpByType(type);
			Assert.True(pop.gameObject.activeInHierarchy, handler);
			// Only the store has item tabs, and opening on the item tab shows its first tab
			// button.
			if (pop is PopUpShop shop) Assert.True(shop.m_itemTabButtons[0].gameObject.activeSelf);
			pop.closeThePop();
			EngineLoop.RunSeconds(1f);
			Assert.False(pops.hasPopStack());
		}
	}

	// Chartboost's more-apps page, which this player never has: the loading mask comes and goes
	[Fact]
	public void moreGamesWithoutAPageToShowGivesTheMenuBack()
	{
		Game.toMainMenu();

		menu.SendMessage("onMainMenuClickAliensCollection");
		// Set at once, then cleared within 1.5 seconds when there is no page.
		Assert.True(GameSystem.getInstance().m_showMoreGames);
		EngineLoop.RunSeconds(1.5f);

		Assert.False(GameSystem.getInstance().m_showMoreGames);
		Assert.False(pops.m_mask.activeSelf);
	}

	// The golden fairy comes only with a video ready, which this player never has
	[Fact]
	public void theGoldenFairyStaysAwayWithoutAVideo()
	{
		returningPlayer(1);

		press("onMainMenuClickPlay");

		Assert.False(menu.m_fairyButton.gameObject.activeSelf);
	}

	[Fact]
	public void debugResetStartsThePlayerOver()
	{
		returningPlayer(3);

		menu.toggleDebugConsole();

		Assert.True(menu.m_fastPaceButton.isDisable);
		Assert.True(TutorialSystem.hasTutorial);
		// Reading the prefs back shows the reset was saved, not only applied.
		player.loadDataFromPrefs();
		Assert.False(player.getSetting().isBasicTutorialDone);
		Assert.Equal(0, player.getMetaData().getAchievementCounter(GD.AchievementType.GAMECOUNT, string.Empty));
	}
}
