using System;
using UnityEngine;
using Xunit;
using T = TileScript.CELL_TYPE;

// The hive end-game pop-up, reached as the player reaches it: a later game, its second chance spent, runs out of energy.
public class EndGameTests
{
	public EndGameTests() { Game.fresh(); }

	[Fact]
	public void theEndOfAHiveGamePaysItsRewardsKeepsTheHighScoreAndClearsTheSavedGame()
	{
		int gold = 0;
		// _saved runs after the player is set up and before the end, so this reads the gold before
		// any reward is paid.
		PopUpEndGame pop = endTheGame(() => gold = gameGold());

		// level 1: 100, the fourth alien on the board: 40, the 100 energy used: 100
		Assert.Equal("240", pop.m_totalRewards.text);
		// The 240 shown is also added to the inventory, on top of the gold read at setup.
		Assert.Equal(gold + 240, gameGold());
		Assert.Equal(1234, PlayerSystem.getInstance().getHighScores().getAllHighScores()[0].score);
		Assert.True(PlayerSystem.getInstance().getSetting().isThisAlienTypeUnlock(T.ALIEN_04));
		// A new state loaded from the save: the ended game leaves nothing for the hive button to
		// resume.
		PlayerInGameState saved = new PlayerInGameState();
		saved.init();
		Assert.False(saved.HasSaveGame);
	}

	[Fact]
	public void theGoldBoosterLeftUnpaidCreditsNothing()
	{
		PopUpEndGame pop = shownEndGame();
		int gold = gameGold();

		string shown = Game.dialogs(() => Game.tap(pop.m_goldBooster.gameObject));
		EngineLoop.RunSeconds(1f);

		// Only the text before the first '{' is compared, since the rest of string 308 is filled
		// in at run time.
		Assert.Contains(StringTable.getString(308).Split('{')[0], shown);
		Assert.False(PlayerSystem.getInstance().getSetting().isGoldBoosterOn());
		Assert.Equal(gold, gameGold());
	}

	[Fact]
	public void sharingTheHiveWithNobodyLoggedInToFacebookSaysSoAndKeepsThePopUp()
	{
		PopUpEndGame pop = shownEndGame();

		string shown = Game.dialogs(() => Game.tap(pop.m_btnShare.gameObject));
		EngineLoop.RunSeconds(1f);

		Assert.Contains(StringTable.getString(128), shown);
		Assert.True(Hive.isOpen(GlobalDefination.PopType.POP_ENDGAME));
		Assert.False(FacebookActionManager.getInstance().isProcessing());
	}

	[Fact]
	public void viewMyHiveSlidesThePopUpAwayUntilATapAnywhere()
	{
		PopUpEndGame pop = shownEndGame();
		float y = pop.transform.position.y;

		Game.tap(pop.m_btnViewHive.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.Equal(-500f, pop.transform.position.y);

		Game.tap(MonoSingleton<PopUpManager>.Instance.m_mask);
		EngineLoop.RunSeconds(1f);
		Assert.Equal(y, pop.transform.position.y);
	}

	[Fact]
	public void continueGoesToTheAliensCollection()
	{
		PopUpEndGame pop = shownEndGame();

		Game.tap(pop.m_btnContinue.gameObject);

		Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(AliensCollection)) != null, 5f));
		Assert.Equal(GlobalDefination.Scene.ALIENS_COLLECTION, GameSystem.CurrentScene);
	}

	// The prompt waits for its answer: "Rate now" opens the store page and pays the rating gold, "No thanks" neither.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void aNewHighScoreAfterTheThirdGameAsksForARatingOnce(bool _rate)
	{
		shownEndGame();
		int gold = gameGold();
		// By the time the rewards have shown, the rating prompt has been counted once.
		Assert.Equal(1, PlayerSystem.getInstance().getSetting().Rate5StarPopCount);
		Assert.Null(Application.lastOpenedURL);

		// This answers the prompt that is waiting; one frame lets the answer act.
		PelroLia.MetroCommon.Common.PressOptionButton(_rate);
		EngineLoop.Tick();

		Assert.Equal(_rate ? "market://details?id=com.evmevan.alienhive" : null, Application.lastOpenedURL);
		Assert.Equal(_rate, PlayerSystem.getInstance().getSetting().is5StarGoldGive());
		Assert.Equal(_rate, gameGold() > gold);
	}

	static int gameGold() { return PlayerSystem.getInstance().getInventory().getItemAmount(ItemID.GOLD); }

	// The saved game: a fourth alien at (0,0), 1234 points, the second chance spent, one energy left; then a move and
	// the end effects.
	static PopUpEndGame endTheGame(Action _saved = null)
	{
		T[] map = Hive.map(T.FRUIT_01, T.FRUIT_02);
		map[0] = T.ALIEN_04;
		Hive.open(map, () =>
		{
			Hive.data.addScore(1234);
			Hive.data.set2ndChance(true);
			// 100 energy minus 99 leaves one, so the single drag below ends the game.
			Hive.data.useEnergy(99);
			// Three games played makes this a later game, and with the second chance already spent
			// the end pop-up follows at once.
			PlayerSystem.getInstance().getMetaData().setIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 3);
			_saved?.Invoke();
		});
		Hive.drag(2, 3, 3, 3);
		Assert.True(EngineLoop.RunUntil(() => Hive.isOpen(GlobalDefination.PopType.POP_ENDGAME), 10f));
		return (PopUpEndGame)Hive.pop(GlobalDefination.PopType.POP_ENDGAME);
	}

	// Its buttons wake once its rewards have been shown.
	static PopUpEndGame shownEndGame()
	{
		PopUpEndGame pop = endTheGame();
		// Three seconds lets the rewards finish showing; until then the buttons do not respond.
		EngineLoop.RunSeconds(3f);
		return pop;
	}
}
