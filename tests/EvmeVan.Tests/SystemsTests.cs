using UnityEngine;
using Xunit;
using GD = GlobalDefination;

// The game's hub systems: the scene flow, the shop, in-app purchase, the native dialog, the basic tutorial
// and the aliens collection.
public class SystemsTests
{
	public SystemsTests() { Game.fresh(); }

	/// <summary>
	/// These are shortcuts over the singletons the tests read.
	/// </summary>
	static PopUpManager pops { get { return MonoSingleton<PopUpManager>.Instance; } }
	static PlayerSystem player { get { return PlayerSystem.getInstance(); } }
	static int gold { get { return player.getInventory().getItemAmount(ItemID.GOLD); } }

	static int powerItems
	{
		get
		{
			int count = 0;
			// Power items are the sum over these six ids.
			foreach (ItemID id in new[] { ItemID.FRUIT, ItemID.FORK, ItemID.SHUFFLE, ItemID.K_BUG, ItemID.G_PLANT, ItemID.CONVERTER })
				count += player.getInventory().getItemAmount(id);
			return count;
		}
	}

	// The main menu's store, open on its item tab.
	static PopUpShop openStore()
	{
		MainMenu.m_instance.SendMessage("onMainMenuStoreClick");
		// A second of frames passes before the pop-up is looked up.
		EngineLoop.RunSeconds(1f);
		return pops.getPopUpByType(GD.PopType.POP_MENU_STORE) as PopUpShop;
	}

	// The tutorial's next prompt, read and closed by its button.
	static void nextPrompt()
	{
		Assert.True(EngineLoop.RunUntil(() => pops.getPopUpByType(GD.PopType.POP_TUTORIAL_BIG_POP) != null, 10f));
		EngineLoop.RunSeconds(1f);
		Game.tap(((PopUpTutorialBigPrompt)pops.getPopUpByType(GD.PopType.POP_TUTORIAL_BIG_POP)).m_btnDone.gameObject);
		EngineLoop.RunSeconds(1f);
	}

	// A finger pressed on _from, slid to _to and lifted.
	static void drag(Vector3 _from, Vector3 _to)
	{
		Game.drag(Game.screenPos(_from), Game.screenPos(_to));
		EngineLoop.RunSeconds(1f);
	}

	[Fact]
	public void changeSceneWaitsForTheOpenPopUpThenLoadsTheScene()
	{
		Game.toMainMenu();
		MainMenu.m_instance.openOptionPop();
		EngineLoop.RunSeconds(1f);

		// While the option pop-up is open, the change waits: after 3 seconds the scene is still
		// the main menu.
		GameSystem.changeScene(GD.Scene.BEGIN_GAME, 0.6f, 0.6f);
		EngineLoop.RunSeconds(3f);
		Assert.Equal(GD.Scene.MAIN_MENU, GameSystem.CurrentScene);
		Assert.Null(Object.FindObjectOfType(typeof(BoostMenu)));

		pops.getPopUpByType(GD.PopType.POP_OPTION).closeThePop();
		Assert.True(EngineLoop.RunUntil(() => !GameSystem.isChangingScene, 5f));

		Assert.Equal(GD.Scene.BEGIN_GAME, GameSystem.CurrentScene);
		// The boost menu appears a tick after the change ends.
		EngineLoop.Tick();
		Assert.NotNull(Object.FindObjectOfType(typeof(BoostMenu)));
	}

	// The first tap on an entry chooses it, the second buys it; the purchase is saved as the shop closes.
	[Fact]
	public void buyingWithGoldTakesTheGoldAndAddsTheItems()
	{
		MainMenuTests.returningPlayer(1);
		// The lucky pack costs 3000: 3500 leaves 500, and the 2999 case below is refused.
		player.getInventory().addItemAmount(ItemID.GOLD, 3500);
		int items = powerItems;
		PopUpShop shop = openStore();

		shop.SendMessage("onShopItemEntryClick", ShopId.ITEM_LUCKYPACK);
		Assert.Equal(3500, gold);
		shop.SendMessage("onShopItemEntryClick", ShopId.ITEM_LUCKYPACK);

		Assert.Equal(500, gold);
		// One pack gives 3 power items and lowers its buy limit to 2.
		Assert.Equal(items + 3, powerItems);
		Assert.Equal(2, ShopSystem.getInstance().getShopEntryById(ShopId.ITEM_LUCKYPACK).m_itemBuyLimit);
		shop.closeThePop();
		// Reloading the inventory reads the saved value, which shows the close saved the purchase.
		player.getInventory().init();
		Assert.Equal(500, gold);
	}

	[Fact]
	public void buyingWithTooLittleGoldIsRefusedWithTheOfferOfTheGoldTab()
	{
		MainMenuTests.returningPlayer(1);
		player.getInventory().addItemAmount(ItemID.GOLD, 2999);
		int items = powerItems;
		PopUpShop shop = openStore();

		shop.SendMessage("onShopItemEntryClick", ShopId.ITEM_LUCKYPACK);
		EngineLoop.RunSeconds(1f);
		Assert.Equal(2999, gold);
		Assert.Equal(items, powerItems);

		PopUpConfirmation ask = (PopUpConfirmation)pops.getPopUpByType(GD.PopType.POP_CONFIRMATION);
		// The prompt is string 62 upper-cased.
		Assert.Equal(StringTable.getString(62).ToUpper(), ask.m_textMesh.text);
		Game.tap(ask.m_btnYes.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.True(shop.m_goldTabButtons[0].gameObject.activeInHierarchy);
		Assert.False(shop.m_itemTabButtons[0].gameObject.activeInHierarchy);
	}

	// Billing reports the purchase unpaid (the player cancelled).
	[Fact]
	public void anInAppPurchaseLeftUnpaidCreditsNothing()
	{
		MainMenuTests.returningPlayer(1);
		PopUpShop shop = openStore();
		// Payment is possible, so the zero gold and the booster left off come from the unpaid
		// result alone.
		Assert.True(ShopSystem.getInstance().isShopCanMakePayment);

		shop.SendMessage("onShopItemEntryClick", ShopId.ITEM_GOLDBOOST);
		shop.SendMessage("onShopItemEntryClick", ShopId.ITEM_GOLDBOOST);
		EngineLoop.RunSeconds(1f);

		Assert.False(ShopSystem.getInstance().isPurchasing);
		Assert.False(player.getSetting().isGoldBoosterOn());
		Assert.Equal(0, gold);
	}

	// The first hive game's tutorial, played as its prompts say: a move, the magic fruit, a lucky pack from the shop.
	[Fact]
	public void theBasicTutorialRunToItsEndMarksItselfDone()
	{
		Game.toMainMenu();
		MainMenu.m_instance.SendMessage("changeToBeginGame");
		Game.waitForScene(GD.Scene.IN_GAME);

		nextPrompt();
		// The move slides the tile at (3,4) onto (3,3).
		drag(Util.getTilePosAt(new Pos(3, 4), 0), Util.getTilePosAt(new Pos(3, 3), 0));
		nextPrompt();
		drag(GameSystem.InGamePanel.m_fruitButton.transform.position, Util.getTilePosAt(new Pos(4, 1), 0));
		Game.tap(((PopUpConfirmation)pops.getPopUpByType(GD.PopType.POP_CONFIRMATION)).m_btnYes.gameObject);
		nextPrompt();
		PopUpShop shop = pops.getPopUpByType(GD.PopType.POP_MENU_STORE) as PopUpShop;
		Game.tap(shop.m_itemTab.gameObject);
		GameObject pack = shop.m_itemTabButtons.Find(_b => _b.m_shopItemId == ShopId.ITEM_LUCKYPACK).gameObject;
		Game.tap(pack);
		Game.tap(pack);
		Assert.Equal(5000, gold);
		Game.tap(shop.m_buttonDone.gameObject);
		// The tutorial is not marked done until its last prompt is closed.
		Assert.False(player.getSetting().isBasicTutorialDone);
		nextPrompt();

		Assert.False(TutorialSystem.hasTutorial);
		Assert.True(player.getSetting().isBasicTutorialDone);
		// Reloading the settings shows the done flag was saved.
		player.getSetting().init();
		Assert.True(player.getSetting().isBasicTutorialDone);
		Assert.Equal(0, gold);
	}

	// A tile for each supreme alien, its count once met; a tap shows its detail; the back button goes to the main menu.
	[Fact]
	public void theAliensCollectionShowsTheMetAliensAndGoesBack()
	{
		Game.toMainMenu();
		// Met twice, the first alien's tile reads "2"; the second, never met, hides its count.
		player.getMetaData().addMaxAlien(SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1);
		player.getMetaData().addMaxAlien(SupremeScript.SUPREME_TYPE.ALIEN_EVOLVE_1);
		GameSystem.changeScene(GD.Scene.ALIENS_COLLECTION, 0.6f, 0.6f);
		Game.waitForScene(GD.Scene.ALIENS_COLLECTION);
		AliensCollection screen = (AliensCollection)Object.FindObjectOfType(typeof(AliensCollection));

		Assert.Equal("2", screen.m_alienTiles[0].m_textObject.text);
		Assert.True(screen.m_alienTiles[0].m_textObject.gameObject.activeSelf);
		Assert.False(screen.m_alienTiles[1].m_textObject.gameObject.activeSelf);
		Game.tap(screen.m_alienTiles[0].gameObject);
		Assert.True(screen.m_maxAlienPop.gameObject.activeSelf);
		Assert.Equal(string.Format(StringTable.getString(StringTableKey.POP_MAXALIEN_LEVEL), 2), screen.m_maxAlienPop.m_alienLvlText.text);
		Game.tap(screen.m_maxAlienPop.m_okButton.gameObject);
		EngineLoop.RunSeconds(1f);
		Assert.False(screen.m_maxAlienPop.gameObject.activeSelf);

		Game.tap(screen.transform.Find("back").gameObject);
		Game.waitForScene(GD.Scene.MAIN_MENU);
		Assert.NotNull(Object.FindObjectOfType(typeof(MainMenu)));
	}

	// A scene's script that asks for the audio manager in its Awake, before the manager's own Awake has run.
	class AsksForTheAudioOnAwake : MonoBehaviour
	{
		void Awake() { MonoSingleton<AudioManager>.Instance.ToString(); }
	}

	[Fact]
	public void aSingletonAskedForBeforeItsAwakeStaysAndReadiesItself()
	{
		GameObject scene = new GameObject("scene");
		// The scene is built inactive so both scripts wake together on activation, with the asker
		// added first.
		scene.SetActive(false);
		GameObject asker = new GameObject("asker");
		asker.transform.parent = scene.transform;
		asker.AddComponent<AsksForTheAudioOnAwake>();
		GameObject audio = new GameObject("AudioManager");
		audio.transform.parent = scene.transform;
		AudioManager manager = audio.AddComponent<AudioManager>();

		scene.SetActive(true);

		EngineLoop.Tick();
		// The early request returned the scene's own manager, not a second one, and its object
		// survives.
		Assert.Same(manager, MonoSingleton<AudioManager>.Instance);
		Assert.NotNull(GameObject.Find("AudioManager"));
		Assert.True(manager.m_sfxOnOff);	// its init ran
	}

	// The native dialog: a cloud copy with more hive games replaces this phone's data; the dialog's OK
	// refreshes the main menu's buttons.
	[Fact]
	public void aCloudSwapsDialogOkRefreshesTheMainMenu()
	{
		Social.signInAccepted = true;
		Game.toMainMenu();
		// the copy another phone saved: one hive game played
		player.getMetaData().setIntoAchievement(GD.AchievementType.GAMECOUNT, string.Empty, 1);
		player.getSetting().setBasicTutorialDone(true);
		player.saveTutorial();
		// this phone's own data: no game yet
		player.getMetaData().reset();
		player.getSetting().resetSetting();
		player.getSetting().Save();

		// With no game played here, the fast-pace button is disabled.
		Assert.True(MainMenu.m_instance.m_fastPaceButton.isDisable);

		// Fetching the player data brings in the cloud copy with the game played.
		PlayerSaveSystem.getInstance().getPlayerData();
		EngineLoop.RunSeconds(1f);

		Assert.False(PlayerSaveSystem.getInstance().m_isChangingProgress);
		Assert.False(MainMenu.m_instance.m_fastPaceButton.isDisable);
		Assert.True(player.getSetting().isBasicTutorialDone);
	}
}
