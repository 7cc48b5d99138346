/*
 * Checks what Game.restart, which stops the game and starts it again over the same stored prefs,
 * brings back. That covers settings, counters, a mid-game hive save, the fallback when the data
 * was edited, the cloud copy each save call writes, and the choice between local and cloud copies
 * when they differ. Two readers look past the game's objects: stored reads the PlayerPrefs JSON
 * file on disk, and cloud loads the GameAgent blob and splits it into key/value pairs. Each
 * checked key holds three '|'-separated parts, the second checked against the third by
 * Util.verifyMd5Hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Saving, and the player's data coming back at the next start.
public class SavingTests
{
	public SavingTests() { Game.fresh(); }

	static PlayerSystem player { get { return PlayerSystem.getInstance(); } }

	// What PlayerPrefs wrote to the phone's storage.
	static string stored(string _key)
	{
		// The file on disk is read instead of PlayerPrefs, so a value counts only once it has been
		// written to storage. A missing file or key gives null.
		string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		if (!File.Exists(file)) return null;
		JsonElement strings = JsonDocument.Parse(File.ReadAllText(file)).RootElement.GetProperty("strings");
		return strings.TryGetProperty(_key, out JsonElement value) ? value.GetString() : null;
	}

	// The cloud copy, read back through GameAgent.
	static Dictionary<string, string> cloud()
	{
		string blob = null;
		GameAgent.Instance.loadCloudData("0", (_code, _data) => blob = _data);
		EngineLoop.RunUntil(() => blob != null, 5f);
		Dictionary<string, string> data = new Dictionary<string, string>();
		// The blob is '$'-separated key=value pairs. For example, "a=1$b=2$" splits into two
		// entries, with RemoveEmptyEntries dropping the empty piece after the trailing '$'. A
		// repeated key keeps its last value.
		foreach (string pair in blob.Split('$', StringSplitOptions.RemoveEmptyEntries))
			data[pair.Split('=')[0]] = pair.Split('=')[1];
		return data;
	}

	/// <summary>
	/// This is the key whose stored value PlayerMetaData.getHiveGameCounter reads the hive-game
	/// count from in the conflict test.
	/// </summary>
	const string GAMES = "default_hMD";

	static int hiveGames { get { return player.getMetaData().getAchievementCounter(GlobalDefination.AchievementType.GAMECOUNT, string.Empty); } }
	static int gold { get { return player.getInventory().getItemAmount(ItemID.GOLD); } }

	static TileScript.CELL_TYPE[] someTiles()
	{
		TileScript.CELL_TYPE[] tiles = new TileScript.CELL_TYPE[GlobalDefination.BOARD_SIZE * GlobalDefination.BOARD_SIZE];
		// i % 23 gives the values 0 to 22 repeating across the board. Every call builds the same
		// array, so a board loaded after a restart can be compared with a new call.
		for (int i = 0; i < tiles.Length; i++) tiles[i] = (TileScript.CELL_TYPE)(i % 23);
		return tiles;
	}

	[Fact]
	public void settingsAndCountersComeBackAtTheNextStart()
	{
		Game.toMainMenu();
		PlayerSetting setting = player.getSetting();
		setting.setBasicTutorialDone(true);
		setting.setMiniTutorialShown("WORMHOLE_INTRO");
		player.onBuyServicesDone(ShopId.ITEM_GOLDBOOST);
		setting.setAlienTypeUnlock(TileScript.CELL_TYPE.ALIEN_06);
		setting.incrementRate5StarPopCount();
		setting.setFacebookGoldGive();
		setting.setFPEntryTimer(636000000000000000L);
		setting.setHiveBoostRolled();
		player.getMetaData().addIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 3);
		player.getMetaData().addMaxAlien(SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_2);
		// This single saveTutorial call writes all the setters above; nothing is saved between
		// them, yet every value comes back after the restart.
		player.saveTutorial();

		Game.restart();

		setting = player.getSetting();
		Assert.True(setting.isBasicTutorialDone);
		Assert.True(setting.isMiniTutorialShown("WORMHOLE_INTRO"));
		Assert.True(player.isServiceOn(ShopId.ITEM_GOLDBOOST));
		Assert.False(player.isServiceOn(ShopId.ITEM_ENERGYAMP));
		Assert.True(setting.isThisAlienTypeUnlock(TileScript.CELL_TYPE.ALIEN_06));
		Assert.Equal(1, setting.Rate5StarPopCount);
		Assert.True(setting.isFacebookGoldGive());
		Assert.Equal(200, gold);
		Assert.Equal(636000000000000000L, setting.getFPEntryTimer());
		Assert.True(setting.isHiveBoostRolled);
		Assert.Equal(3, hiveGames);
		Assert.Equal(1, player.getMetaData().getMaxAlienByType(SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_2).m_counter);
		Assert.Equal(1, player.getMetaData().getAchievementCounter(GlobalDefination.AchievementType.ALIEN_SPECIES));
	}

	[Fact]
	public void hiveGameSavedMidGameResumesWithTheSameTilesAndScore()
	{
		Game.toMainMenu();
		PlayerInGameState game = player.getGameData();
		game.newGame();
		game.setHiveBoosts(new[] { HiveBoostId.Boost_04, HiveBoostId.Boost_05, HiveBoostId.NONE, HiveBoostId.NONE });
		game.setTiles(someTiles());
		game.addScore(12345);
		// The experience given is the next level's need plus 7, which makes one level-up, reaches
		// level 2 and leaves 7 over, as checked after the restart.
		int levelUps = game.addExp(game.getNextLevelExpRequirement() + 7);
		game.useEnergy(9);
		game.setDropSetCount(4);
		game.addWarpPower(3);
		// Adding 3 warp power and using 1 leaves 2, with a use count of 1.
		game.useWarpPower(1);
		game.setTurnWormhole(true);
		game.set2ndChance(true);
		game.addPowerItemUseCount(2);
		// Energy left is read after 9 was used, so the compare after the restart includes that
		// use.
		int energy = game.getEnergyLeft();
		player.saveEachTurn();

		Game.restart();

		game = player.getGameData();
		Assert.True(game.HasSaveGame);
		Assert.Equal(someTiles(), game.getTiles());
		Assert.Equal(12345u, game.getScoreValue());
		Assert.Equal(1, levelUps);
		Assert.Equal(2, game.getLvlValue());
		Assert.Equal(7, game.getExpValue());
		Assert.Equal(energy, game.getEnergyLeft());
		Assert.Equal(9, game.getEnergyUsedValue());
		Assert.True(game.isHiveBoostsEnable(HiveBoostId.Boost_05));
		Assert.False(game.isHiveBoostsEnable(HiveBoostId.Boost_06));
		Assert.Equal(4, game.getDropSetCount());
		Assert.Equal(2, game.getWarpPowerLeftCount());
		Assert.Equal(1, game.WarpPowerUseCount);
		Assert.True(game.isWarpActive());
		Assert.True(game.is2ndChanceGiven);
		Assert.Equal(2, game.PowerItemUseCount);
	}

	[Fact]
	public void newGameLeavesNoGameToResume()
	{
		Game.toMainMenu();
		PlayerInGameState game = player.getGameData();
		game.setTiles(someTiles());
		game.addScore(500);
		player.saveEachTurn();

		// newGame clears HasSaveGame in memory at once. Only the next saveEachTurn writes that to
		// storage, replacing the saved game with score 500, which the restart confirms.
		game.newGame();
		Assert.False(game.HasSaveGame);
		player.saveEachTurn();
		Game.restart();

		Assert.False(player.getGameData().HasSaveGame);
		Assert.Equal(0u, player.getGameData().getScoreValue());
	}

	[Fact]
	public void savedDataWhoseHashNoLongerMatchesLoadsTheDefaults()
	{
		string[] keys = { "default_hSU", GAMES, "default_hSP" };
		Game.toMainMenu();
		player.onBuyServicesDone(ShopId.ITEM_MAGNET);
		player.getMetaData().addIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 3);
		player.getGameData().setTiles(someTiles());
		player.saveTutorial();

		// edited on the phone: one more character in each data part, the hash left as it was
		Game.restart(() =>
		{
			foreach (string key in keys)
			{
				string[] parts = PlayerPrefs.GetString(key).Split('|');
				// A "1" is appended to the second part, so for example x|d|h becomes x|d1|h and
				// the unchanged hash in the third part no longer matches.
				PlayerPrefs.SetString(key, parts[0] + "|" + parts[1] + "1|" + parts[2]);
			}
			PlayerPrefs.Save();
		});

		// Every edited key falls back to defaults: no magnet service, zero hive games and no saved
		// game.
		Assert.False(player.isServiceOn(ShopId.ITEM_MAGNET));
		Assert.Equal(0, hiveGames);
		Assert.False(player.getGameData().HasSaveGame);
		foreach (string key in keys)
		{
			string[] parts = PlayerPrefs.GetString(key).Split('|');
			// After the load, each key's data and hash match again, so the defaults were written
			// back with a fresh hash.
			Assert.True(Util.verifyMd5Hash(parts[1], parts[2]), key);
		}
	}

	[Fact]
	public void eachSavePathWritesThePhoneAndTheCloudCopy()
	{
		// These are the six keys the storage and cloud copies must agree on. aDateh changes on
		// every save, which shows that a save call wrote something.
		string[] keys = { "aDateh", "default_hSI", "default_hSU", GAMES, "default_hSS", "default_hSP" };
		Social.signInAccepted = true;
		Game.toMainMenu();
		player.getSetting().setBasicTutorialDone(true);
		TutorialSystem.killTutorialIfAny();
		PlayerSystem p = player;
		// the cloud has answered: its 10-second fallback to the local data must not load the data again over the play
		p.getInventory().addItemAmount(ItemID.GOLD, 40);
		// Eleven seconds runs past that fallback. Gold still at 40 shows the local data was not
		// reloaded over the gold added during play.
		EngineLoop.RunSeconds(11f);
		Assert.Equal(40, gold);

		// These are seven save entry points. Before each one, ten more gold, a new board and a
		// game-data save give it fresh data to write.
		foreach (Action save in new Action[] { p.saveEachTurn, p.saveAfterShop, p.saveEndGame, p.saveEndBlitzMode, p.saveTutorial, p.saveFPTutorial, p.quitGame })
		{
			p.getInventory().addItemAmount(ItemID.GOLD, 10);
			p.getGameData().setTiles(someTiles());
			p.getGameData().Save();
			string before = stored("aDateh");
			save();

			Assert.NotEqual(before, stored("aDateh"));
			Dictionary<string, string> copy = cloud();
			foreach (string key in keys)
				Assert.Equal(stored(key) ?? string.Empty, copy[key]);
		}
		// 40 plus ten from each of the seven saves makes 100 gold in the stored inventory.
		Assert.Contains("GOLD:100,", stored("default_hSI"));
		// default_hSP ends up absent from storage; at that point the cloud copy holds an empty
		// string for it.
		Assert.Null(stored("default_hSP"));
	}

	// The main menu's Google Play pop-up, its connect/disconnect button pressed, then closed.
	static void pressGooglePlayButton()
	{
		MainMenu.m_instance.SendMessage("onMainMenuGPlayClick");
		EngineLoop.RunSeconds(1f);
		// The pop-up is found with FindObjectOfType instead of the manager; the second of frames
		// before this lets it open.
		PopUpGooglePlay pop = (PopUpGooglePlay)UnityEngine.Object.FindObjectOfType(typeof(PopUpGooglePlay));
		// The button toggles the connection, signing out when signed in and signing in otherwise,
		// as the asserts after each call in the conflict test show.
		pop.SendMessage("onGPlayButton");
		EngineLoop.RunSeconds(1f);
		pop.closeThePop();
		EngineLoop.RunSeconds(1f);
	}

	[Fact]
	public void cloudConflictKeepsTheCopyWithMoreHiveGames()
	{
		Social.signInAccepted = true;
		Game.toMainMenu();
		PlayerMetaData meta = player.getMetaData();
		meta.addIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 5);
		player.getInventory().addItemAmount(ItemID.GOLD, 900);
		// Saved while signed in, so the cloud holds five games and the added 900 gold.
		player.saveEndGame();

		// signed out, this phone goes on alone from a reset: fewer games, saved later
		pressGooglePlayButton();
		Assert.False(GameAgent.Instance.isLogined());
		meta.reset();
		meta.addIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 1);
		player.getInventory().addItemAmount(ItemID.GOLD, -800);
		// This local copy now has one game and 800 less gold, and it is saved after the cloud
		// copy.
		player.saveEndGame();
		// Kept so it can be planted later as another phone's cloud copy.
		string oneGame = stored(GAMES);

		// signed in again: the cloud's five games win over the newer local copy
		pressGooglePlayButton();
		Assert.True(GameAgent.Instance.isLogined());
		Assert.True(PlayerSaveSystem.getInstance().m_dataQuery);
		Assert.Equal(5, hiveGames);
		Assert.Equal(900, gold);
		// The cloud copy replaced the local one both in memory and on storage.
		Assert.Equal(5, PlayerMetaData.getHiveGameCounter(stored(GAMES)));

		// another phone saves a newer cloud copy with one game; this one, signed out, plays a sixth: its six win
		GameAgent.Instance.saveCloudData("0", "aDateh=" + DateTime.Now.AddHours(1).Ticks + "$" + GAMES + "=" + oneGame + "$", null);
		pressGooglePlayButton();
		meta.addIntoAchievement(GlobalDefination.AchievementType.GAMECOUNT, string.Empty, 1);
		player.saveEndGame();
		pressGooglePlayButton();
		Assert.True(GameAgent.Instance.isLogined());
		Assert.Equal(6, hiveGames);
		Assert.Equal(6, PlayerMetaData.getHiveGameCounter(stored(GAMES)));
	}
}
