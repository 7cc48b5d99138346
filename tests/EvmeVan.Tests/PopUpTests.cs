/*
 * Drives the game's pop-ups through the running engine loop. Each test opens a pop-up the way the
 * game does: from the main menu, from the in-game HUD, or straight through the PopUpManager. It
 * then taps the buttons the prefab wires and checks prefs, scene, inventory, sign-in state or the
 * pop-up stack. Pop-ups are looked up by type in the shared manager, so a test reads the same
 * instance the game shows, and reads null once that pop-up has closed. Frames are advanced between
 * taps wherever a pop-up animates, a scene changes or a callback answers later.
 */
using System;
using System.Threading;
using Prime31;
using UnityEngine;
using Xunit;

// The pop-ups' jobs, each from the pop-up opened the way the game opens it, through the buttons its prefab wires.
public class PopUpTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so Game.fresh runs before every test and no test
	/// starts from another's state.
	/// </summary>
	public PopUpTests() { Game.fresh(); }

	static PopUpManager popUps { get { return MonoSingleton<PopUpManager>.Instance; } }

	/// <summary>
	/// This is a plain cast of whatever the manager holds for _type. A pop-up of another class
	/// throws, while a closed one gives null, which the Null asserts and the tip loop's pattern
	/// test depend on.
	/// </summary>
	static T pop<T>(GlobalDefination.PopType _type) where T : PopUpBase { return (T)popUps.getPopUpByType(_type); }

	// The main menu's option button.
	static PopUpOption openOptions()
	{
		Game.toMainMenu();
		// The handler is called directly instead of through a tap, so no button lookup is needed,
		// but the menu instance must exist first.
		MainMenu.m_instance.openOptionPop();
		return pop<PopUpOption>(GlobalDefination.PopType.POP_OPTION);
	}

	[Fact]
	public void soundAndMusicTogglesAreSaved()
	{
		PopUpOption option = openOptions();
		Game.tap(option.m_soundToggleButton.gameObject);
		Game.tap(option.m_musicToggleButton.gameObject);

		// Each GetInt default is the opposite of the expected value, so a key that was never
		// written fails the assert instead of passing on its default.
		Assert.Equal(0, PlayerPrefs.GetInt("SoundSet", 1));
		Assert.Equal(0, PlayerPrefs.GetInt("MusicSet", 1));
		// A second sound tap turns only sound back on: the AudioManager flags then show sound
		// effects on and music still off from its single tap.
		Game.tap(option.m_soundToggleButton.gameObject);
		Assert.Equal(1, PlayerPrefs.GetInt("SoundSet", 0));
		Assert.True(MonoSingleton<AudioManager>.Instance.m_sfxOnOff);
		Assert.False(MonoSingleton<AudioManager>.Instance.m_bgmOnOff);
	}

	// A hive game started from the main menu (a player past the basic tutorial), then the HUD's option button.
	static PopUpOption optionsInGame()
	{
		Game.toMainMenu();
		PlayerSystem.getInstance().getSetting().setBasicTutorialDone(true);
		MainMenu.m_instance.SendMessage("changeToBeginGame");
		// The HUD's option button is read from GameSystem.InGamePanel, so the IN_GAME scene must
		// be current before that read.
		Game.waitForScene(GlobalDefination.Scene.IN_GAME);
		// the game's first tips, each continued as the player does
		for (int i = 0; i < 5 && pop<PopUpTutorialBigPrompt>(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP) is PopUpTutorialBigPrompt tip; i++)
		{
			// The loop continues at most five tips and stops as soon as no big prompt is open. The
			// second of frames after each tap lets the next tip open before the check runs again.
			Game.tap(tip.m_btnDone.gameObject);
			EngineLoop.RunSeconds(1f);
		}
		Game.tap(GameSystem.InGamePanel.m_optionButton.gameObject);
		return pop<PopUpOption>(GlobalDefination.PopType.POP_OPTION);
	}

	[Fact]
	public void abandonAfterYesClearsTheHiveGameAndGoesToTheMainMenu()
	{
		PopUpOption option = optionsInGame();
		Game.tap(option.m_restartButton.gameObject);
		PopUpConfirmation ask = pop<PopUpConfirmation>(GlobalDefination.PopType.POP_CONFIRMATION);
		// No closes only the confirmation: the option pop-up stays active and the game goes on.
		Game.tap(ask.m_btnNo.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.True(option.gameObject.activeSelf);

		Game.tap(option.m_restartButton.gameObject);
		Game.tap(pop<PopUpConfirmation>(GlobalDefination.PopType.POP_CONFIRMATION).m_btnYes.gameObject);
		// The wait also requires MainMenu.m_instance, so the save check runs only once the new
		// menu object exists, not merely once the scene value has switched.
		Assert.True(EngineLoop.RunUntil(() => GameSystem.CurrentScene == GlobalDefination.Scene.MAIN_MENU && MainMenu.m_instance != null, 10f));
		Assert.False(PlayerSystem.getInstance().getGameData().HasSaveGame);
	}

	[Fact]
	public void homeLeavesTheHiveGameSavedForLater()
	{
		PopUpOption option = optionsInGame();
		// Home, unlike the confirmed restart, keeps HasSaveGame true, so the menu's begin-game
		// button can resume that game.
		Game.tap(option.m_homeButton.gameObject);

		Assert.True(EngineLoop.RunUntil(() => GameSystem.CurrentScene == GlobalDefination.Scene.MAIN_MENU && MainMenu.m_instance != null, 10f));
		Assert.True(PlayerSystem.getInstance().getGameData().HasSaveGame);
	}

	[Fact]
	public void aliensCollectionButtonChangesSceneOnceTheOptionsClose()
	{
		PopUpOption option = openOptions();
		Game.tap(option.m_alienHallButton.gameObject);

		// The scene change happens only after the options close, so the pop-up stack is already
		// empty when ALIENS_COLLECTION becomes current.
		Assert.True(EngineLoop.RunUntil(() => GameSystem.CurrentScene == GlobalDefination.Scene.ALIENS_COLLECTION, 10f));
		Assert.False(popUps.hasPopStack());
	}

	[Fact]
	public void highScoresListHiveScoresThenFastPaceScoresOnTheirTab()
	{
		PopUpOption option = openOptions();
		PlayerHighScore scores = PlayerSystem.getInstance().getHighScores();
		scores.addNewScore(800);
		scores.addNewScore(1200);
		// The blitz score stores a time and powers. For example, 65 seconds is shown as "01:05",
		// and the active power plus the single chosen power give two lit icons.
		scores.addNewScoreFP(500, 65f, PowerSelection.ActivePowerSelection01, new[] { PowerSelection.PowerSelection01 }, out bool _, out bool _);
		Game.tap(option.m_highScoreButton.gameObject);
		PopUpHighScore high = pop<PopUpHighScore>(GlobalDefination.PopType.POP_HIGHSCORE);

		// The scores were added out of order but are listed highest first with thousands
		// separators: 1200 shows as "1,200" above 800, and an empty slot shows "-".
		Assert.Equal(new[] { "1,200", "800", "-" }, Array.ConvertAll(high.m_highScoreLists[..3], _i => _i.m_scoreText.text));
		Game.tap(high.m_fpBtn.gameObject);
		// The fast-pace tab refills the same row objects, so rows 0 and 1 now hold the blitz list.
		Assert.Equal(new[] { "500", "-" }, Array.ConvertAll(high.m_highScoreLists[..2], _i => _i.m_scoreText.text));
		Assert.Equal("01:05", high.m_highScoreLists[0].m_detailText.text);
		Assert.Equal(2, Array.FindAll(high.m_highScoreLists[0].m_powers, _p => _p.gameObject.activeSelf).Length);
	}

	[Fact]
	public void creditsOpenOverTheOptionsWhichComeBackWhenTheyClose()
	{
		PopUpOption option = openOptions();
		Game.tap(option.m_creditsButton.gameObject);
		PopUpCredit credit = pop<PopUpCredit>(GlobalDefination.PopType.POP_CREDIT);
		// The credits replace the options on screen; half a second of frames lets that switch
		// finish before the asserts.
		EngineLoop.RunSeconds(0.5f);

		Assert.True(credit.gameObject.activeSelf);
		Assert.False(option.gameObject.activeSelf);
		// Contains is used instead of Equal, so only this substring of the credit text is pinned.
		Assert.Contains("1.0", credit.m_textMesh.text);
		Game.tap(credit.m_btnYes.gameObject);
		Assert.True(option.gameObject.activeSelf);
		Assert.Null(pop<PopUpCredit>(GlobalDefination.PopType.POP_CREDIT));
	}

	[Fact]
	public void restoreGrantsNoServiceTheVerificationServerDoesNotConfirm()
	{
		// One purchase is already in the billing list, so restore has something to send for
		// verification.
		GoogleIAB.testPurchases.Add(new GooglePurchase { productId = "com.evmevan.alienhive.energybooster", orderId = "GPA.1", originalJson = "{}", signature = string.Empty });
		PopUpOption option = openOptions();
		// Game.dialogs gathers what the native dialogs showed during the action; that text is
		// asserted below.
		string said = Game.dialogs(() =>
		{
			Game.tap(option.m_restoreButton.gameObject);
			// the verification post runs on a real socket (nothing listens): wall-clock time while frames pass
			Assert.True(EngineLoop.RunUntil(() => { Thread.Sleep(2); return !ShopSystem.getInstance().isRestoring; }, 30f));
		});

		Assert.False(PlayerSystem.getInstance().getSetting().isEnergyBoosterOn());
		// Each dialog is recorded as title and message joined by " | ". Here the message is string
		// 308 formatted with an empty argument.
		Assert.Contains(StringTable.getString(5) + " | " + string.Format(StringTable.getString(308), string.Empty), said);
	}

	[Fact]
	public void languageButtonSendsItselfAndApplyingTheSameLanguageJustCloses()
	{
		PopUpOption option = openOptions();
		Game.tap(option.m_languageButton.gameObject);
		PopUpChangeLang lang = pop<PopUpChangeLang>(GlobalDefination.PopType.POP_CHANGE_LANG);
		// The first language button is the one already in use, so apply changes nothing and only
		// closes the chooser.
		Game.tap(lang.m_langButtons[0].gameObject);
		Game.tap(lang.m_applyButton.gameObject);
		EngineLoop.RunSeconds(1f);

		Assert.Null(pop<PopUpChangeLang>(GlobalDefination.PopType.POP_CHANGE_LANG));
		Assert.True(option.gameObject.activeSelf);
		// No reload follows: the scene is still the main menu and the language is still English.
		Assert.Equal(GlobalDefination.Scene.MAIN_MENU, GameSystem.CurrentScene);
		Assert.Equal(LocalizationSystem.Languages.ENGLISH, LocalizationSystem.getCurrentLanguage());
	}

	[Fact]
	public void googlePlayButtonSignsInShowingThePlayerThenSignsOut()
	{
		Game.toMainMenu();
		// Accepting sign-in makes the button's connect succeed, unlike the refused path in the
		// leaderboard test.
		Social.signInAccepted = true;
		MainMenu.m_instance.SendMessage("onMainMenuGPlayClick");
		PopUpGooglePlay gplay = pop<PopUpGooglePlay>(GlobalDefination.PopType.POP_GPLAY_SETTING);
		// The signed-out label is kept whatever its text, so the label after sign-out can be
		// compared against it.
		string signedOut = gplay.m_playerName.text;

		Game.tap(gplay.m_button.gameObject);
		// Sign-in answers over several frames, so the test waits up to 15 seconds for the player's
		// name, in capitals, to appear on the label.
		Assert.True(EngineLoop.RunUntil(() => gplay.m_playerName.text == "TEST PLAYER", 15f));
		Assert.True(GameAgent.Instance.isLogined());

		Game.tap(gplay.m_button.gameObject);
		Assert.False(GameAgent.Instance.isLogined());
		Assert.Equal(signedOut, gplay.m_playerName.text);
	}

	// The refused sign-in answers a frame later; the options' retry then ends with nobody signed in.
	[Fact]
	public void leaderboardWithTheSignInRefusedLeavesNobodySignedIn()
	{
		PopUpOption option = openOptions();
		// One second lets the options finish opening. The three seconds after the tap cover the
		// refusal arriving a frame late and the retry that follows.
		EngineLoop.RunSeconds(1f);
		Game.tap(option.m_leaderboardButton.gameObject);
		EngineLoop.RunSeconds(3f);

		// Both flags must be false: the retry has to have ended, not merely failed to succeed yet.
		Assert.False(GameAgent.Instance.isLogined() || GameAgent.Instance.isLoggingIn());
		Assert.True(option.gameObject.activeSelf);
	}

	[Fact]
	public void helpPageTurnsBySideHeldAndNotWhenThePressLeavesThePage()
	{
		Game.toMainMenu();
		MainMenu.m_instance.onMainMenuClickHelp();
		PopUpHelp help = pop<PopUpHelp>(GlobalDefination.PopType.POP_HELP);
		// The help pop-up has seven pages and opens on the first.
		Assert.Equal("1/7", help.m_pageText.text);

		// The x values are positions on the page, mapped to the screen by Game.screenPos. Pressed
		// at 150 and released at 150 moves forward one page, so the side that was held decides the
		// turn, not the distance moved.
		swipe(150f, 150f);
		Assert.Equal("2/7", help.m_pageText.text);
		// A release at 400, off the page, cancels the turn, so the page stays at 2/7.
		swipe(150f, 400f);
		Assert.Equal("2/7", help.m_pageText.text);
		swipe(-150f, -150f);
		Assert.Equal("1/7", help.m_pageText.text);

		Game.tap(help.m_doneButton.gameObject);
		Assert.False(popUps.hasPopStack());
	}

	// Pressed on the page at _x, moved to _to, released.
	static void swipe(float _x, float _to)
	{
		Game.drag(Game.screenPos(new Vector3(_x, 0f, 0f)), Game.screenPos(new Vector3(_to, 0f, 0f)));
	}

	[Fact]
	public void freeGoldFacebookGivesItsGoldOnceAndNoVideoGivesNone()
	{
		Game.toMainMenu();
		PlayerInventory inventory = PlayerSystem.getInstance().getInventory();
		// Gold is read at the start, so the checks compare against it instead of a fixed amount.
		int gold = inventory.getItemAmount(ItemID.GOLD);
		MainMenu.m_instance.onMainMenuStoreClick();
		PopUpShop shop = pop<PopUpShop>(GlobalDefination.PopType.POP_MENU_STORE);
		Game.tap(shop.m_goldTab.gameObject);
		Game.tap(shop.m_goldTabButtons[0].gameObject);
		PopUpFreeGold free = pop<PopUpFreeGold>(GlobalDefination.PopType.POP_FREEGOLD);

		Game.tap(free.m_FacebookButton.gameObject);
		Assert.Equal("https://www.facebook.com/evmevan", Application.lastOpenedURL);
		Assert.Equal(gold + 200, inventory.getItemAmount(ItemID.GOLD));
		// With no video ready, the watch button only shows a dialog containing string 244 and adds
		// no gold.
		Assert.Contains(StringTable.getString(244), Game.dialogs(() => Game.tap(free.m_WatchVideoButton.gameObject)));
		Game.tap(free.m_doneButton.gameObject);
		EngineLoop.RunSeconds(1f);
		// When the pop-up is reopened, the Facebook gift gives nothing more: gold stays at the
		// start plus 200.
		Game.tap(shop.m_goldTabButtons[0].gameObject);
		Game.tap(pop<PopUpFreeGold>(GlobalDefination.PopType.POP_FREEGOLD).m_FacebookButton.gameObject);
		Assert.Equal(gold + 200, inventory.getItemAmount(ItemID.GOLD));
	}

	[Fact]
	public void tutorialPromptContinueRunsItsCallbackAndCloses()
	{
		Game.toMainMenu();
		bool continued = false;
		// The prompt is opened through the manager with no caller of its own, so the callback is
		// attached by hand once the pop-up exists.
		PopUpTutorialBigPrompt prompt = (PopUpTutorialBigPrompt)popUps.openPop(GlobalDefination.PopType.POP_TUTORIAL_BIG_POP);
		prompt.setTheCallback(() => continued = true);
		EngineLoop.RunSeconds(1f);

		Game.tap(prompt.m_btnDone.gameObject);
		Assert.True(continued);
		Assert.False(popUps.hasPopStack());
	}
}
