// What Unity did for the game and what its lost scenes and prefabs held: the prefabs the game loads by name, the pop-ups
// it spawns, the objects of each scene it switches to, and the first (splash) scene. Nothing here is game logic.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	static readonly Dictionary<GlobalDefination.PopType, Type> s_popUps = new Dictionary<GlobalDefination.PopType, Type>
	{
		{ GlobalDefination.PopType.POP_CHANGE_LANG, typeof(PopUpChangeLang) },
		{ GlobalDefination.PopType.POP_CONFIRMATION, typeof(PopUpConfirmation) },
		{ GlobalDefination.PopType.POP_CREDIT, typeof(PopUpCredit) },
		{ GlobalDefination.PopType.POP_ENDGAME, typeof(PopUpEndGame) },
		{ GlobalDefination.PopType.POP_FAIRY, typeof(PopUpFairy) },
		{ GlobalDefination.PopType.POP_FASTPACE_CONFIRMATION, typeof(PopUpConfirmation) },
		{ GlobalDefination.PopType.POP_FASTPACE_SHOP, typeof(PopUpShop) },
		{ GlobalDefination.PopType.POP_FREEGOLD, typeof(PopUpFreeGold) },
		{ GlobalDefination.PopType.POP_GPLAY_SETTING, typeof(PopUpGooglePlay) },
		{ GlobalDefination.PopType.POP_HELP, typeof(PopUpHelp) },
		{ GlobalDefination.PopType.POP_HIGHSCORE, typeof(PopUpHighScore) },
		{ GlobalDefination.PopType.POP_INFORMATION, typeof(PopUpConfirmation) },
		{ GlobalDefination.PopType.POP_MENU_STORE, typeof(PopUpShop) },
		{ GlobalDefination.PopType.POP_OPTION, typeof(PopUpOption) },
		{ GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_GOLD, typeof(PopUpShop) },
		{ GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_SPARK, typeof(PopUpShop) },
		{ GlobalDefination.PopType.POP_TUTORIAL_BIG_POP, typeof(PopUpTutorialBigPrompt) },
	};

	// The board's tile prefab.
	static GameObject s_tile;

	// The game as Unity opens it: prefabs and scenes in place, then the splash scene.
	public static void open()
	{
		// The game ships for Android phones: the start is Unity on such a phone.
		Application.platform = RuntimePlatform.Android;
		Resources.Register("Prefab/EffectSystem", Prefabs.Create<EffectSystem>("EffectSystem", false).gameObject);
		foreach (KeyValuePair<GlobalDefination.PopType, Type> pop in s_popUps)
			PoolBoss.RegisterPrefab(popUp((PopUpBase)Prefabs.Create(pop.Value, pop.Key.ToString(), false)).transform);

		SceneManager.RegisterScene(GlobalDefination.Scene.SPLASH_SCREEN.ToString(), () => scene<EvmeVan.SplashScreen>());
		SceneManager.RegisterScene(GlobalDefination.Scene.MAIN_MENU.ToString(), mainMenu);
		s_tile = tilePrefab();
		SceneManager.RegisterScene(GlobalDefination.Scene.BEGIN_GAME.ToString(), boostMenu);
		SceneManager.RegisterScene(GlobalDefination.Scene.FASTPACE_SELECTION.ToString(), fastPaceSelection);
		SceneManager.RegisterScene(GlobalDefination.Scene.FASTPACE_MODE.ToString(), fastPaceMode);
		SceneManager.RegisterScene(GlobalDefination.Scene.IN_GAME.ToString(), inGame);
		SceneManager.RegisterScene(GlobalDefination.Scene.ALIENS_COLLECTION.ToString(), aliensCollection);
		// The tutorial's pointers, which it loads by name: a hand with its click ring, and an arrow.
		HandPointer hand = Prefabs.Create<HandPointer>("HandPointer", false);
		hand.m_clickObject.AddComponent<SpriteRenderer>();
		hand.m_handObject.AddComponent<SpriteRenderer>();
		Resources.Register("Prefab/HandPointer", hand.gameObject);
		Resources.Register("Prefab/ArrowPointer", Prefabs.Create<ArrowPointer>("ArrowPointer", false).gameObject);

		// The splash scene: the camera, the objects that stay for the whole run, and the splash itself.
		AudioManager audio = Prefabs.Create<AudioManager>("AudioManager");
		audio.setMusic(Enum.GetValues<Music>(), clips<Music>());
		audio.setSound(Enum.GetValues<Audio>(), clips<Audio>());
		audio.setLoopSound(Enum.GetValues<LoopAudio>(), clips<LoopAudio>());
		GameSystem gameSystem = Prefabs.Create<GameSystem>("GameSystem", false);
		gameSystem.m_versionName = "1.0";
		gameSystem.gameObject.SetActive(true);
		PopUpManager popUps = Prefabs.Create<PopUpManager>("PopUpManager", false);
		popUps.m_mask.AddComponent<MeshRenderer>();
		popUps.m_mask.AddComponent<BoxCollider>();
		popUps.m_mask.transform.localScale = new Vector3(2000f, 2000f, 1f);
		popUps.gameObject.SetActive(true);
		GAAgent ga = Prefabs.Create<GAAgent>("GAAgent", false);
		ga.GAV3 = Prefabs.Create<GoogleAnalyticsV3>("GAv3", false).gameObject;
		ga.gameObject.SetActive(true);
		scene<EvmeVan.SplashScreen>();
	}

	// What a pop-up prefab held beyond its own fields: the background PopUpBase finds by name, its buttons wired to the
	// pop-up's handlers (laid out in a column, in front of the mask), and the lists the editor filled in.
	static PopUpBase popUp(PopUpBase _pop)
	{
		GameObject bg = _pop.transform.Find("m_popBg").gameObject;
		bg.name = "pop_bg";
		bg.AddComponent<SpriteRenderer>().sprite = new Sprite { bounds = new Bounds(Vector3.zero, new Vector3(560f, 800f, 0f)) };
		List<(ButtonBasic, GlobalDefination.ControllerAction)> b = new List<(ButtonBasic, GlobalDefination.ControllerAction)>();
		switch (_pop)
		{
			case PopUpOption o:
				b.Add((o.m_soundToggleButton, GlobalDefination.ControllerAction.onOptToggleSound));
				b.Add((o.m_musicToggleButton, GlobalDefination.ControllerAction.onOptToggleMusic));
				b.Add((o.m_restartButton, GlobalDefination.ControllerAction.onOptRestart));
				b.Add((o.m_languageButton, GlobalDefination.ControllerAction.onOptChangeLang));
				b.Add((o.m_alienHallButton, GlobalDefination.ControllerAction.onOptAliensCollection));
				b.Add((o.m_achievementButton, GlobalDefination.ControllerAction.onOptAchievement));
				b.Add((o.m_leaderboardButton, GlobalDefination.ControllerAction.onOptLeaderboard));
				b.Add((o.m_highScoreButton, GlobalDefination.ControllerAction.onOptHighScore));
				b.Add((o.m_creditsButton, GlobalDefination.ControllerAction.onOptCredit));
				b.Add((o.m_restoreButton, GlobalDefination.ControllerAction.onOptRestore));
				b.Add((o.m_privacyButton, GlobalDefination.ControllerAction.onOptPrivacyPolicy));
				b.Add((o.m_homeButton, GlobalDefination.ControllerAction.onOptHome));
				b.Add((o.m_doneButton, GlobalDefination.ControllerAction.closeThePop));
				break;
			case PopUpShop s:
				b.Add((s.m_itemTab, GlobalDefination.ControllerAction.onShopTabItemClick));
				b.Add((s.m_goldTab, GlobalDefination.ControllerAction.onShopTabGoldClick));
				foreach (ShopId id in Enum.GetValues<ShopId>())
				{
					if (id == ShopId.NONE) continue;
					SpriteButtonShopEntry entry = part<SpriteButtonShopEntry>(_pop, id.ToString());
					entry.m_shopItemId = id;
					(id.ToString().StartsWith("GOLD_") ? s.m_goldTabButtons : s.m_itemTabButtons).Add(entry);
					b.Add((entry, GlobalDefination.ControllerAction.onShopItemEntryClick));
				}
				b.Add((s.m_buttonDone, GlobalDefination.ControllerAction.closeThePop));
				break;
			case PopUpChangeLang l:
				l.m_highlightObj = new GameObject("m_highlightObj").transform;
				l.m_highlightObj.parent = _pop.transform;
				foreach (LocalizationSystem.Languages lang in Enum.GetValues<LocalizationSystem.Languages>())
				{
					SpriteButtonLanguage button = part<SpriteButtonLanguage>(_pop, lang.ToString());
					button.m_correspondingId = lang;
					l.m_langButtons.Add(button);
					b.Add((button, GlobalDefination.ControllerAction.onClickedLanguageButton));
				}
				b.Add((l.m_applyButton, GlobalDefination.ControllerAction.onChangeLangConfirm));
				b.Add((l.m_cancelButton, GlobalDefination.ControllerAction.onChangeLangCancel));
				break;
			case PopUpConfirmation c:
				b.Add((c.m_btnYes, GlobalDefination.ControllerAction.onConfirmationYes));
				b.Add((c.m_btnNo, GlobalDefination.ControllerAction.onConfirmationNo));
				b.Add((c.m_btnOk, GlobalDefination.ControllerAction.onConfirmationYes));
				break;
			case PopUpFairy f:
				b.Add((f.m_btnYes, GlobalDefination.ControllerAction.onConfirmationYes));
				b.Add((f.m_btnNo, GlobalDefination.ControllerAction.onConfirmationNo));
				b.Add((f.m_btnClaim, GlobalDefination.ControllerAction.closeThePop));
				break;
			case PopUpHelp h:
				// seven pages (the shop's wormhole page is the sixth, fast-pace's the seventh), each a sprite and a text prefab
				for (int i = 1; i <= 7; i++)
				{
					h.m_helpPageList.Add("help_page_" + i);
					GameObject text = new GameObject("help_page_" + i);
					text.AddComponent<TextMesh>();
					Resources.Register("help_page_" + i, text);
				}
				h.m_helpPage.message = GlobalDefination.ControllerAction.onHelpPageUp;
				h.m_helpPage.m_downMessage = GlobalDefination.ControllerAction.onHelpPageDown;
				h.m_helpPage.m_exitMessage = GlobalDefination.ControllerAction.onHelpPageExit;
				h.m_helpPage.messagee = _pop.gameObject;
				h.m_helpPage.GetComponent<BoxCollider>().size = new Vector3(520f, 600f, 1f);
				h.m_prevButton.transform.localPosition = new Vector3(-240f, 0f, -2f);
				h.m_nextButton.transform.localPosition = new Vector3(240f, 0f, -2f);
				h.m_doneButton.message = GlobalDefination.ControllerAction.onHelpClickOk;
				h.m_doneButton.messagee = _pop.gameObject;
				h.m_doneButton.transform.localPosition = new Vector3(0f, -360f, -2f);
				break;
			case PopUpHighScore hs:
				hs.m_highScoreLists = new HighScoreItem[10];
				for (int i = 0; i < hs.m_highScoreLists.Length; i++)
				{
					hs.m_highScoreLists[i] = part<HighScoreItem>(_pop, "m_highScoreLists" + i);
					hs.m_highScoreLists[i].m_powers = new BasicSpriteSetup[4];
					for (int j = 0; j < 4; j++) hs.m_highScoreLists[i].m_powers[j] = part<BasicSpriteSetup>(hs.m_highScoreLists[i], "m_powers" + j);
				}
				b.Add((hs.m_hiveBtn, GlobalDefination.ControllerAction.onHighScoreHiveClick));
				b.Add((hs.m_fpBtn, GlobalDefination.ControllerAction.onHighScoreFPClick));
				b.Add((hs.m_okBtn, GlobalDefination.ControllerAction.closeThePop));
				break;
			case PopUpGooglePlay g:
				b.Add((g.m_button, GlobalDefination.ControllerAction.onGPlayButton));
				b.Add((g.m_achvButton, GlobalDefination.ControllerAction.onOptAchievement));
				b.Add((g.m_leaderButton, GlobalDefination.ControllerAction.onOptLeaderboard));
				b.Add((g.m_doneButton, GlobalDefination.ControllerAction.closeThePop));
				break;
			case PopUpFreeGold f:
				b.Add((f.m_FacebookButton, GlobalDefination.ControllerAction.onFreeGoldFacebookClick));
				b.Add((f.m_TwitterButton, GlobalDefination.ControllerAction.onFreeGoldTwitterClick));
				b.Add((f.m_YoutubeButton, GlobalDefination.ControllerAction.onFreeGoldYoutubeClick));
				b.Add((f.m_WatchVideoButton, GlobalDefination.ControllerAction.onFreeGoldTapjoyClick));
				b.Add((f.m_doneButton, GlobalDefination.ControllerAction.closeThePop));
				break;
			case PopUpEndGame e:
				for (int i = 0; i < 5; i++)
					e.m_alienList.Add(part<UiWithDoubleText>(_pop, "alien" + i));
				for (int i = 0; i < 4; i++)
				{
					SpriteStampingEffect reward = part<SpriteStampingEffect>(_pop, "powerUpReward" + i);
					reward.gameObject.AddComponent<BasicUnitySpriteSetup>();
					e.m_powerUpRewards.Add(reward);
				}
				e.m_scoreTween.gameObject.AddComponent<MeshRenderer>();
				e.m_goldTween.gameObject.AddComponent<MeshRenderer>();
				e.m_goldBooster.m_goldBoosterSpriteName = "end_gold_booster";
				b.Add((e.m_btnContinue, GlobalDefination.ControllerAction.onEndGamePlayButtonClick));
				b.Add((e.m_btnViewHive, GlobalDefination.ControllerAction.onEndGameViewMyHiveClick));
				b.Add((e.m_btnShare, GlobalDefination.ControllerAction.onEndGameShareButtonClick));
				b.Add((e.m_goldBooster, GlobalDefination.ControllerAction.onEndGameClickGoldBooster));
				break;
			case PopUpTutorialSmallPrompt t:
				b.Add((t.m_btnDone, GlobalDefination.ControllerAction.onTutorialContinueClick));
				if (t is PopUpTutorialBigPrompt big) big.m_titleObj.AddComponent<TextMesh>();
				break;
		}
		for (int i = 0; i < b.Count; i++)
		{
			b[i].Item1.message = b[i].Item2;
			b[i].Item1.messagee = _pop.gameObject;
			b[i].Item1.transform.localPosition = new Vector3(0f, 420f - i * 64f, -2f);
			b[i].Item1.GetComponent<BoxCollider>().size = new Vector3(480f, 56f, 1f);
		}
		return _pop;
	}

	// The sounds are not here: each id gets a silent clip.
	static AudioClip[] clips<T>() where T : struct, Enum
	{
		AudioClip[] list = new AudioClip[Enum.GetValues<T>().Length];
		for (int i = 0; i < list.Length; i++) list[i] = new AudioClip { name = Enum.GetValues<T>()[i].ToString() };
		return list;
	}

	// A scene: its camera (an orthographic view of the 640x960 layout), the sprite sheet and its screen script
	// (built inactive when its scene data must be in before it wakes).
	static T scene<T>(bool _active = true) where T : Component
	{
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.orthographicSize = 480f;
		camera.transform.position = new Vector3(0f, 0f, -200f);
		spriteSheet();
		return Prefabs.Create<T>(typeof(T).Name, _active);
	}

	// MAIN_MENU: the menu's buttons (play, options, help, more games, Google Play), the two mode buttons, back, the store
	// and the golden fairy, hidden until it is shown.
	static void mainMenu()
	{
		MainMenu menu = scene<MainMenu>(false);
		Component buttons = menu.m_mainMenuButtons.transform;
		button(part<SpriteButtonBasic>(buttons, "play"), menu, GlobalDefination.ControllerAction.onMainMenuClickPlay, 0f, -100f);
		button(part<SpriteButtonBasic>(buttons, "options"), menu, GlobalDefination.ControllerAction.openOptionPop, 240f, 400f);
		button(part<SpriteButtonBasic>(buttons, "help"), menu, GlobalDefination.ControllerAction.onMainMenuClickHelp, -240f, 400f);
		button(menu.m_moreGamesObj.AddComponent<SpriteButtonBasic>(), menu, GlobalDefination.ControllerAction.onMainMenuClickAliensCollection, -240f, -260f);
		button(menu.m_gplayButton.AddComponent<SpriteButtonBasic>(), menu, GlobalDefination.ControllerAction.onMainMenuGPlayClick, 240f, -260f);
		button(menu.m_hiveModeButton, menu, GlobalDefination.ControllerAction.changeToBeginGame, -120f, -100f);
		button(menu.m_fastPaceButton, menu, GlobalDefination.ControllerAction.onMainMenuClickFastPace, 120f, -100f);
		button(menu.m_backToMainMenuButton, menu, GlobalDefination.ControllerAction.onMainMenuClickBack, -240f, -400f);
		button(menu.m_storeButton, menu, GlobalDefination.ControllerAction.onMainMenuStoreClick, 240f, -400f);
		button(menu.m_fairyButton, menu, GlobalDefination.ControllerAction.onClickedFairyButton, 0f, 300f).gameObject.SetActive(false);
		menu.gameObject.SetActive(true);
	}

	// BEGIN_GAME: the four boost slots with their pictures, names and texts, and the menu's buttons.
	static void boostMenu()
	{
		BoostMenu menu = scene<BoostMenu>();
		menu.m_slots = new SpriteButtonSpinBoost[4];
		menu.m_texSlots = new BasicSpriteSetup[4];
		menu.m_txtSlotNames = new TextMesh[4];
		menu.m_txtSlotDescs = new TextMesh[4];
		for (int i = 0; i < 4; i++)
		{
			menu.m_slots[i] = button(part<SpriteButtonSpinBoost>(menu, "slot" + i), menu, GlobalDefination.ControllerAction.onlvlClickSelectedPower, -240f + i * 160f, 200f);
			menu.m_slots[i].m_slotIndex = i;
			menu.m_slots[i].m_lockSign.SetActive(false);
			menu.m_texSlots[i] = part<BasicSpriteSetup>(menu, "slotPicture" + i);
			menu.m_txtSlotNames[i] = part<TextMesh>(menu, "slotName" + i);
			menu.m_txtSlotDescs[i] = part<TextMesh>(menu, "slotText" + i);
		}
		button(menu.m_spinBtn, menu, GlobalDefination.ControllerAction.onlvlSelectSpinBoost, -160f, -200f);
		button(menu.m_freeSpinBtn, menu, GlobalDefination.ControllerAction.onlvlSelectFreeSpin, 160f, -200f);
		button(menu.m_startBtn, menu, GlobalDefination.ControllerAction.onlvlSelectPlayGame, 0f, -320f);
		button(menu.m_homeButton, menu, GlobalDefination.ControllerAction.onlvlSelectBack, -240f, -420f);
		button(part<SpriteButtonBasic>(menu, "buyGold"), menu, GlobalDefination.ControllerAction.onlvlSelectBuyGold, 240f, 420f);
	}

	// FASTPACE_SELECTION: the eight passive and four active power-ups, the three passive slots and the active one,
	// the five sparks and the screen's buttons.
	static void fastPaceSelection()
	{
		FastPaceSelection menu = scene<FastPaceSelection>();
		for (int i = 0; i < 8; i++)
			menu.m_powerItems.Add(power(menu, GlobalDefination.ControllerAction.onlvlClickPowerSelections, PowerSelection.PowerSelection01 + i, -280f + i * 80f, 200f));
		for (int i = 0; i < 4; i++)
			menu.m_activePowerItems.Add(power(menu, GlobalDefination.ControllerAction.onlvlClickPowerSelections, PowerSelection.ActivePowerSelection01 + i, -120f + i * 80f, 100f));
		menu.m_selectedPowerUps = new SpriteButtonPowerSelectionEntry[3];
		for (int i = 0; i < 3; i++)
			menu.m_selectedPowerUps[i] = power(menu, GlobalDefination.ControllerAction.onlvlClickSelectedPower, PowerSelection.NONE, -240f + i * 120f, 0f);
		button(menu.m_selectedActivePowerUp, menu, GlobalDefination.ControllerAction.onlvlClickSelectedPower, 240f, 0f);
		menu.m_entryTickets = new GameObject[5];
		for (int i = 0; i < 5; i++)
			menu.m_entryTickets[i] = child(menu, "spark" + i);
		button(menu.m_startButton, menu, GlobalDefination.ControllerAction.onlvlSelectPlayGame, 0f, -300f);
		button(menu.m_homeButton, menu, GlobalDefination.ControllerAction.onlvlSelectBack, -200f, -400f);
		button(menu.m_btnExEntry, menu, GlobalDefination.ControllerAction.onFastPaceClickBuyTicket, 200f, -400f);
		button(part<SpriteButtonBasic>(menu, "buyGold"), menu, GlobalDefination.ControllerAction.onlvlSelectBuyGold, 200f, 400f);
		button(part<SpriteButtonBasic>(menu, "options"), menu, GlobalDefination.ControllerAction.openOptionPop, -200f, 400f);
	}

	static SpriteButtonPowerSelectionEntry power(FastPaceSelection _menu, GlobalDefination.ControllerAction _message, PowerSelection _id, float _x, float _y)
	{
		SpriteButtonPowerSelectionEntry entry = button(part<SpriteButtonPowerSelectionEntry>(_menu, _id.ToString()), _menu, _message, _x, _y);
		entry.m_powerSelectionId = _id;
		entry.m_selectedMark.SetActive(false);
		return entry;
	}

	// FASTPACE_MODE: the HUD, which starts the board, with its pause and end panels; the board with its tiles, drops
	// and movement. The movement starts first (the board adds its falling tiles when the HUD starts it).
	static void fastPaceMode()
	{
		MovementSystem movement = Prefabs.Create<MovementSystem>("MovementSystem");
		FastPaceUiPanel hud = scene<FastPaceUiPanel>();
		FastPaceBoard board = hud.m_board;
		link(ref board.m_movementScript, movement);
		link(ref board.m_uiPanel, hud);
		link(ref hud.m_pausePanel.m_uiPanel, hud);
		link(ref hud.m_pausePanel.m_board, board);
		link(ref hud.m_endPanel.m_uiPanel, hud);
		link(ref hud.m_endPanel.m_board, board);
		UnityEngine.Object.DestroyImmediate(board.m_tileInstancePrefab);
		board.m_tileInstancePrefab = s_tile;

		DropSystem drops = board.m_dropScript;
		drops.m_isFastPace = true;
		drops.m_firstTimeDrops = drop(TileScript.CELL_TYPE.ALIEN_01, 6, TileScript.CELL_TYPE.FRUIT_01, 5, TileScript.CELL_TYPE.MINE_DAY, 2, TileScript.CELL_TYPE.ALIEN_02, 1);
		drops.m_subsequenceTimeDrops = drop(TileScript.CELL_TYPE.ALIEN_01, 4, TileScript.CELL_TYPE.ALIEN_02, 4, TileScript.CELL_TYPE.FRUIT_02, 2, TileScript.CELL_TYPE.MINE_DAY, 2);
		drops.m_fastPaceStoneDrops = drop(TileScript.CELL_TYPE.ALIEN_01, 2, TileScript.CELL_TYPE.FRUIT_01, 2, TileScript.CELL_TYPE.MINE_DAY, 1);

		hud.m_timerBar = child(hud, "timerBar").transform;
		hud.m_levelBar = child(hud, "levelBar").transform;
		hud.m_floatingObjectPrefab.gameObject.SetActive(false);
		hud.m_scoreEffectsPosition = new Vector3(-200f, 420f, 0f);
		hud.m_earnedGoldEffectsPosition = new Vector3(200f, 420f, 0f);
		button(hud.m_pauseButton, hud, GlobalDefination.ControllerAction.onFastPacePause, 260f, 420f);
		button(hud.m_activePowerUpButtons, hud, GlobalDefination.ControllerAction.onActivePowerUpClick, -220f, -400f);

		FastPacePausePanel pause = hud.m_pausePanel;
		button(pause.m_resumeButton, pause, GlobalDefination.ControllerAction.onOptResumeGame, 0f, 100f);
		button(pause.m_restartButton, pause, GlobalDefination.ControllerAction.onOptRestart, 0f, 0f);
		button(part<SpriteButtonBasic>(pause, "quit"), pause, GlobalDefination.ControllerAction.onOptQuitGame, 0f, -100f);
		button(part<SpriteButtonBasic>(pause, "help"), pause, GlobalDefination.ControllerAction.onOptHelp, 0f, -200f);
		button(pause.m_soundToggleButton, pause, GlobalDefination.ControllerAction.onOptToggleSound, -100f, 200f);
		button(pause.m_musicToggleButton, pause, GlobalDefination.ControllerAction.onOptToggleMusic, 100f, 200f);

		FastPaceEndPanel end = hud.m_endPanel;
		end.m_usedPowers = new BasicSpriteSetup[4];
		for (int i = 0; i < 4; i++)
			end.m_usedPowers[i] = part<BasicSpriteSetup>(end, "usedPower" + i);
		button(end.m_replayButton, end, GlobalDefination.ControllerAction.onOptRestart, -100f, -200f);
		button(end.m_homeButton, end, GlobalDefination.ControllerAction.onOptQuitGame, 100f, -200f);
		button(end.m_shareFbButton, end, GlobalDefination.ControllerAction.onEndGameShareButtonClick, 0f, -300f);
		// they show at the end of the panel's animation
		end.m_replayButton.transform.parent = end.m_homeButton.transform.parent = end.m_shareFbButton.transform.parent = end.m_buttons.transform;
	}

	// IN_GAME: the hive board with its drops and moves, and its HUD (score, level, energy, gold, the six items, the
	// wormhole, the magnet, options, the level-up and supreme alien pop-ups). The movement starts first (the board adds
	// its falling tiles as it starts) and the drops last (a resumed game's drops look at the board's cells).
	static void inGame()
	{
		const TileScript.CELL_TYPE A1 = TileScript.CELL_TYPE.ALIEN_01, A2 = TileScript.CELL_TYPE.ALIEN_02, F1 = TileScript.CELL_TYPE.FRUIT_01;
		const TileScript.CELL_TYPE F2 = TileScript.CELL_TYPE.FRUIT_02, MINE = TileScript.CELL_TYPE.MINE_DAY, BOT = TileScript.CELL_TYPE.BUG_DAY_IDLE;
		MovementSystem movement = scene<MovementSystem>();
		BoardSystem board = Prefabs.Create<BoardSystem>("BoardSystem", false);
		UiPanel hud = board.m_uiPanelScript;
		link(ref board.m_movementScript, movement);
		link(ref hud.m_board, board);
		UnityEngine.Object.DestroyImmediate(board.m_tileInstancePrefab);
		board.m_tileInstancePrefab = s_tile;

		// The drop sets get harder as the player meets more aliens: more bots, fewer easy pairs.
		DropSystem drops = board.m_dropScript;
		drops.m_boardSystem = board;
		drops.m_superEasyFirstDrops = drop(A1, 5, F1, 4, MINE, 2, A2, 1);
		drops.m_superEasySubsequenceDrops = drop(A1, 5, F1, 4, MINE, 2, BOT, 1);
		drops.m_beforeSupremeFirstDrops = drop(A1, 5, F1, 4, MINE, 2, F2, 1);
		drops.m_beforeSupremeSubsequenceDrops = drop(A1, 5, F1, 4, MINE, 2, BOT, 2);
		drops.m_firstTimeDrops = drop(A1, 5, F1, 4, MINE, 2, BOT, 1);
		drops.m_subsequenceTimeDrops = drop(A1, 5, F1, 3, MINE, 2, BOT, 3);

		UnityEngine.Object.DestroyImmediate(hud.m_scoreUi.m_tx.gameObject);
		hud.m_scoreUi.m_tx = hud.m_scoreUi.gameObject.AddComponent<TextMesh>();
		hud.m_expUi.m_expBar.AddComponent<MeshFilter>();
		hud.m_expUi.m_lvlText.AddComponent<TextMesh>();
		hud.m_floatingObjectPrefab.gameObject.SetActive(false);
		SpriteButtonWithText[] items = { hud.m_fruitButton, hud.m_forkButton, hud.m_shuffleButton, hud.m_killBugButton, hud.m_plantButton, hud.m_converterButton };
		for (int i = 0; i < items.Length; i++)
			button(items[i], hud, GlobalDefination.ControllerAction.NONE, -250f + i * 100f, -300f);
		hud.m_itemLockedSign.transform.localPosition = new Vector3(0f, -300f, -1f);
		button(hud.m_warpButton, hud, GlobalDefination.ControllerAction.onWarpPowerClick, -250f, 300f);
		button(hud.m_magnetButton, hud, GlobalDefination.ControllerAction.NONE, -150f, 300f);
		button(hud.m_optionButton, hud, GlobalDefination.ControllerAction.openOptionPop, 250f, 400f);
		board.m_magnetEffect.transform.localPosition = hud.m_magnetButton.transform.localPosition;
		board.m_magnetEffect.gameObject.SetActive(false);

		popUp(hud.m_levelUpPop).m_oriPos = new Vector3(0f, 0f, -5f);
		button(hud.m_levelUpPop.m_btnOk, hud.m_levelUpPop, GlobalDefination.ControllerAction.onConfirmationYes, 0f, -200f);
		alienDetail(hud.m_maxAlienPop);
		board.gameObject.SetActive(true);
	}

	// ALIENS_COLLECTION: a tile for each of the 24 supreme aliens, in rows of four, the detail pop-up and the way back.
	static void aliensCollection()
	{
		AliensCollection screen = scene<AliensCollection>(false);
		screen.m_alienTiles = new ButtonAlienCollection[24];
		for (int i = 0; i < screen.m_alienTiles.Length; i++)
		{
			ButtonAlienCollection tile = part<ButtonAlienCollection>(screen, "alien" + (i + 1));
			tile.m_script.gameObject.AddComponent<MeshFilter>();
			tile.m_script.gameObject.AddComponent<MeshRenderer>();
			tile.transform.localPosition = new Vector3(-180f + i % 4 * 120f, 330f - i / 4 * 120f, 0f);
			tile.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			screen.m_alienTiles[i] = tile;
		}
		alienDetail(screen.m_maxAlienPop).gameObject.SetActive(false);
		button(part<SpriteButtonBasic>(screen, "back"), screen, GlobalDefination.ControllerAction.onAliensCollectionBack, -240f, -420f);
		screen.gameObject.SetActive(true);
	}

	// A supreme alien's detail pop-up, which the screens hold: its portrait on the tile sheet and its OK button.
	static PopUpMaxAlien alienDetail(PopUpMaxAlien _pop)
	{
		popUp(_pop).m_oriPos = new Vector3(0f, 0f, -5f);
		_pop.m_alienPortrait.gameObject.AddComponent<MeshFilter>();
		_pop.m_alienPortrait.gameObject.AddComponent<MeshRenderer>();
		button(_pop.m_okButton, _pop, GlobalDefination.ControllerAction.closeThePop, 0f, -200f);
		return _pop;
	}

	// The board's tile: its quad, a collider the size of a cell, and its script. A prefab: the board clones it.
	static GameObject tilePrefab()
	{
		TileScript tile = Prefabs.Create<TileScript>("Tile", false);
		tile.gameObject.AddComponent<MeshFilter>();
		tile.gameObject.AddComponent<MeshRenderer>();
		tile.gameObject.AddComponent<BoxCollider>().size = new Vector3(46f, 46f, 1f);
		Resources.Register("Prefab/Tile", tile.gameObject);
		return tile.gameObject;
	}

	// A drop list: pairs of a tile kind and its count.
	static List<DropElementType> drop(params object[] _pairs)
	{
		List<DropElementType> list = new List<DropElementType>();
		for (int i = 0; i < _pairs.Length; i += 2)
			list.Add(new DropElementType { m_elementName = _pairs[i].ToString(), m_elementCount = (int)_pairs[i + 1] });
		return list;
	}

	// A part of a screen, as a child of it.
	static T part<T>(Component _parent, string _name) where T : Component
	{
		T part = Prefabs.Create<T>(_name);
		part.transform.parent = _parent.transform;
		return part;
	}

	static GameObject child(Component _parent, string _name)
	{
		GameObject child = new GameObject(_name);
		child.transform.parent = _parent.transform;
		return child;
	}

	// Prefabs.Create gives each field an object of its own: a field that points at another part of the scene is set to it.
	static void link<T>(ref T _field, T _part) where T : Component
	{
		UnityEngine.Object.DestroyImmediate(_field.gameObject);
		_field = _part;
	}

	// A button at its place on the screen, sending _message to _messagee; its collider is the size of the button.
	static T button<T>(T _button, Component _messagee, GlobalDefination.ControllerAction _message, float _x, float _y) where T : ButtonBasic
	{
		_button.message = _message;
		_button.messagee = _messagee.gameObject;
		_button.transform.localPosition = new Vector3(_x, _y, 0f);
		_button.GetComponent<BoxCollider>().size = new Vector3(70f, 70f, 1f);
		return _button;
	}

	// The sprite sheet lists one animation a frame of each shipped pack.
	static void spriteSheet()
	{
		TileSpriteSheet sheet = Prefabs.Create<TileSpriteSheet>("TileSpriteSheet", false);
		sheet.m_texturePackConfigFile = "tile_pack";
		sheet.m_textureSupremeConfigFile = "supreme_pack";
		sheet.m_textureBoostConfigFile = "boost_pack";
		sheet.m_listTileAnimation = animations("tile_pack");
		sheet.m_listSupremeAnimation = animations("supreme_pack");
		sheet.m_listBoosts = animations("boost_pack");
		sheet.gameObject.SetActive(true);
	}

	static List<tileAnimation> animations(string _pack)
	{
		TextAsset config = Resources.Load(Util.getTextureUsePath() + _pack, typeof(TextAsset)) as TextAsset;
		List<tileAnimation> list = new List<tileAnimation>();
		foreach (DictionaryEntry frame in (IDictionary)((IDictionary)MiniJSON.Json.Deserialize(config.text))["frames"])
			list.Add(new tileAnimation { m_animationName = frame.Key.ToString(), m_animationTextureList = new List<string> { frame.Key.ToString() }, m_framePerSeconds = 10f });
		return list;
	}
}
