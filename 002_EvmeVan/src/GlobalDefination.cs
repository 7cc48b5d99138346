/// <summary>
/// Shared constants, delegate types and enums for scenes, pop-ups, board and tile states,
/// directions, button actions, floating effects and fonts. It holds no behaviour of its own.
/// </summary>
public static class GlobalDefination
{
	/// <summary>
	/// Side length of the square board. PlayerInGameState stores BOARD_SIZE * BOARD_SIZE = 36
	/// tiles.
	/// </summary>
	public const int BOARD_SIZE = 6;

	/// <summary>
	/// A callback with no arguments. FadeInOutObject and FontSystem use it for their completion and
	/// change callbacks.
	/// </summary>
	public delegate void onVoidFunction();
	public delegate void onBoolFunction(bool _value);
	public delegate void onVoidActionFunction(bool _success, string _error);

	public enum Scene
	{
		SPLASH_SCREEN,
		MAIN_MENU,
		BEGIN_GAME,
		IN_GAME,
		FASTPACE_SELECTION,
		FASTPACE_MODE,
		ALIENS_COLLECTION,
		GAME_OTW_MAIN,
	}

	// names are the pop-ups' prefab names
	public enum PopType
	{
		POP_CHANGE_LANG,
		POP_CONFIRMATION,
		POP_CREDIT,
		POP_ENDGAME,
		POP_FAIRY,
		POP_FASTPACE_CONFIRMATION,
		POP_FASTPACE_SHOP,
		POP_FREEGOLD,
		POP_GPLAY_SETTING,
		POP_HELP,
		POP_HIGHSCORE,
		POP_INFORMATION,
		POP_MENU_STORE,
		POP_OPTION,
		POP_SHOP_NOT_ENOUGH_GOLD,
		POP_SHOP_NOT_ENOUGH_SPARK,
		POP_TUTORIAL_BIG_POP,
	}

	public enum PopInsertType
	{
		QUEUE,
		DIRECT,
		RIGHT_AFTER_THIS,
		/// <summary>
		/// IMMEDIATE has the same value as DIRECT, so the two can't be told apart once stored or
		/// compared.
		/// </summary>
		IMMEDIATE = DIRECT,
	}

	public enum PopUpMethod
	{
		DIRECT,
		FADE,
		MOVE,
	}

	public enum ShopTabType
	{
		ITEM,
		GOLD,
	}

	// saved as int: append only
	public enum AchievementType
	{
		ALIEN_SPECIES,
		COLLECT_GOLD,
		EVOLVE,
		FP_EVOLVE,
		FP_EVOLVE_SAME,
		FP_GAMECOUNT,
		FP_GAMESCORE,
		FP_GAMETIME,
		GAMECOUNT,
		KILL_BOT,
		USE_ITEM,
	}

	public enum BoardStatus
	{
		WAITING_FOR_INPUT,
		ERROR_INPUT,
		CHECK_COMBINATION,
		COMBINING,
		CHECK_END_GAME,
		END_GAME_PRE,
		END_GAME,
		GENERATE_NEW_TILES,
		TILES_FALLING,
		TILES_SHUFFLING,
		POWERUP_EFFECTS,
		REACH_TOP_TILE_PRE_ACTION,
		REACH_TOP_TILE_ACTION,
		SAVE_GAME,
		ITEM_INHAND_MOVING,
		MAGNET_TARGETTING,
		CHECK_BREAK_STONE,
		STONE_BREAKING,
		TILE_MOVING_ITSELF,
		TILE_INHAND_MOVING,
	}

	public enum TileDataStatus
	{
		NONE,
		CHECK,
		FOUND_MATCH,
		BUG_CHECK,
		FREEZE,
	}

	public enum Direction
	{
		NONE,
		LEFT,
		RIGHT,
		UP,
		DOWN,
	}

	public enum TileMoveOrientation
	{
		NONE,
		HORIZONTAL,
		VERTICAL,
	}

	public enum MoveType
	{
		DEFAULT,
		TILE_FALLING,
	}

	// names are the handlers' method names (SendMessage)
	public enum ControllerAction
	{
		/// <summary>
		/// NONE is pinned to 0, so the real actions start at 1.
		/// </summary>
		NONE = 0,
		onUploadingCancel,
		onTutorialCloseShop,
		onTutorialClickItemTab,
		onShopTabItemClick,
		onViewMyHiveClickAnywhere,
		onMainMenuClickPlay,
		changeToBeginGame,
		onMainMenuClickFastPace,
		onMainMenuGPlayClick,
		openOptionPop,
		onMainMenuClickHelp,
		onMainMenuStoreClick,
		onMainMenuClickAliensCollection,
		toggleDebugConsole,
		onMainMenuClickBack,
		onClickedFairyButton,
		onlvlSelectSpinBoost,
		onlvlSelectFreeSpin,
		onlvlClickSelectedPower,
		onlvlSelectBack,
		onlvlSelectPlayGame,
		onlvlSelectBuyGold,
		onlvlClickPowerSelections,
		onFastPaceClickBuyTicket,
		onOptQuitGame,
		onOptResumeGame,
		onOptToggleSound,
		onOptToggleMusic,
		onOptHelp,
		onOptRestart,
		onOptChangeLang,
		onOptAliensCollection,
		onOptAchievement,
		onOptLeaderboard,
		onOptHighScore,
		onOptCredit,
		onOptRestore,
		onOptGoldBooster,
		onOptHome,
		onOptPrivacyPolicy,
		onGPlayButton,
		onHelpClickOk,
		onHelpPageDown,
		onHelpPageExit,
		onHelpPageUp,
		onHighScoreHiveClick,
		onHighScoreFPClick,
		onShopTabGoldClick,
		onShopItemEntryClick,
		onShopCoreWormholeInfoClick,
		onClickedLanguageButton,
		onChangeLangConfirm,
		onChangeLangCancel,
		onConfirmationYes,
		onConfirmationNo,
		onEndGamePlayButtonClick,
		onEndGameShareButtonClick,
		onEndGameViewMyHiveClick,
		onEndGameClickGoldBooster,
		onFreeGoldFacebookClick,
		onFreeGoldTwitterClick,
		onFreeGoldYoutubeClick,
		onFreeGoldTapjoyClick,
		onTutorialContinueClick,
		closeThePop,
		onWarpPowerClick,
		/// <summary>
		/// The names onFastPacePause and onActivePowerUpClick match FastPaceUiPanel's handler
		/// methods, so renaming either side breaks the button.
		/// </summary>
		onFastPacePause,
		onActivePowerUpClick,
		onAlienCollectionClick,
		onAliensCollectionBack,
	}

	public enum FloatingType
	{
		ENERGY,
		/// <summary>
		/// FastPaceUiPanel sends GOLD effects to its gold position; all other types fly to the
		/// score position.
		/// </summary>
		GOLD,
		FP_TICKET,
		SCORE,
	}

	public enum FontDefination
	{
		/// <summary>
		/// FontSystem keys its Font cache by these values.
		/// </summary>
		DEFAULT,
	}
}
