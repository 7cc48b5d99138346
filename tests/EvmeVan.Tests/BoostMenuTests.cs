/*
 * Drives the boost menu before a hive game the way a player would. The constructor's Game.fresh
 * gives each test a clean start, and toBoostMenu brings it to the menu with a known gold balance.
 * Each test then taps buttons through Game.tap and advances the engine loop so spins and scene
 * changes can finish. A spin's price and any locked slots decide how much gold it takes and which
 * slots roll.
 */
using System;
using UnityEngine;
using Xunit;
using static GlobalDefination;

// The boost menu before a hive game (BEGIN_GAME).
public class BoostMenuTests
{
	BoostMenu m_menu;

	public BoostMenuTests() { Game.fresh(); }

	static PlayerInventory inventory { get { return PlayerSystem.getInstance().getInventory(); } }

	// A player with two hive games and _gold reaches the boost menu from the main menu's hive button.
	void toBoostMenu(int _gold)
	{
		Game.toMainMenu();
		PlayerSystem.getInstance().getMetaData().setIntoAchievement(AchievementType.GAMECOUNT, string.Empty, 2);
		// Adds the difference between _gold and the current balance, so the balance ends at
		// exactly _gold; the difference is negative when more than _gold is already held.
		inventory.addItemAmount(ItemID.GOLD, _gold - inventory.getItemAmount(ItemID.GOLD));
		// The handler is called by name on the main menu's object, and then the test waits for
		// BEGIN_GAME before it takes BeginGame's instance as the BoostMenu.
		MainMenu.m_instance.gameObject.SendMessage("changeToBeginGame");
		Game.waitForScene(Scene.BEGIN_GAME);
		m_menu = (BoostMenu)BeginGame.m_instance;
	}

	void spin()
	{
		Game.tap(m_menu.m_spinBtn.gameObject);
		// Two seconds of frames let the slot animations run out before any name or price is read.
		EngineLoop.RunSeconds(2f);
	}

	[Fact]
	public void spinForGoldRollsTheOpenSlotsAtARisingPrice()
	{
		toBoostMenu(1000);
		Game.tap(m_menu.m_spinBtn.gameObject);

		// This is read right after the tap with no frame run yet, so the first spin's cost of 250
		// (1000 down to 750) is taken at once.
		Assert.Equal("750", m_menu.m_goldTextMesh.text);
		Assert.True(m_menu.m_slots[0].m_animating && m_menu.m_slots[2].m_animating);
		Assert.False(m_menu.m_slots[3].m_animating);	// the fourth waits for the first alien species
		EngineLoop.RunSeconds(2f);
		// An open slot ends on a rolled boost name, and the closed fourth slot keeps string 254;
		// the button then shows the next price, 500.
		Assert.NotEqual(string.Empty, m_menu.m_txtSlotNames[2].text);
		Assert.Equal(StringTable.getString(254), m_menu.m_txtSlotNames[3].text);
		Assert.Equal("500", m_menu.m_spinBtn.m_textMesh.text);
	}

	[Fact]
	public void spinShortOfGoldOpensTheGoldShop()
	{
		toBoostMenu(100);
		Game.tap(m_menu.m_spinBtn.gameObject);

		Assert.NotNull(GameObject.Find(PopType.POP_SHOP_NOT_ENOUGH_GOLD.ToString()));
		// The spin is refused whole when its price can't be paid: the gold stays at 100 and no
		// slot starts.
		Assert.Equal(100, inventory.getItemAmount(ItemID.GOLD));
		Assert.False(m_menu.m_slots[0].m_animating);
	}

	[Fact]
	public void freeSpinWithoutAVideoSaysSoAndSpinsNothing()
	{
		toBoostMenu(0);
		string shown = Game.dialogs(() => Game.tap(m_menu.m_freeSpinBtn.gameObject));

		// With no video to show, the free spin only puts up string 244 and rolls nothing.
		Assert.Contains(StringTable.getString(244), shown);
		Assert.False(m_menu.m_slots[0].m_animating);
	}

	[Fact]
	public void aLockedSlotKeepsItsBoostThroughTheNextSpin()
	{
		toBoostMenu(1000);
		spin();
		string kept = m_menu.m_txtSlotNames[0].text;
		// A tap on a rolled slot locks it, as its lock sign shows; the next spin skips that slot
		// but still animates the unlocked ones.
		Game.tap(m_menu.m_slots[0].gameObject);
		Assert.True(m_menu.m_slots[0].m_lockSign.activeSelf);

		Game.tap(m_menu.m_spinBtn.gameObject);

		Assert.False(m_menu.m_slots[0].m_animating);
		Assert.True(m_menu.m_slots[1].m_animating);
		EngineLoop.RunSeconds(2f);
		Assert.Equal(kept, m_menu.m_txtSlotNames[0].text);
	}

	[Fact]
	public void withEveryOpenSlotLockedTheSpinTakesNoGold()
	{
		toBoostMenu(1000);
		spin();
		// Locks slots 0 to 2, which are all the open slots, because the fourth stays closed.
		for (int i = 0; i < 3; i++)
			Game.tap(m_menu.m_slots[i].gameObject);

		Game.tap(m_menu.m_spinBtn.gameObject);

		// The balance is still 750 from the first spin, and the price stays 500, since there was
		// nothing left to roll.
		Assert.Equal(750, inventory.getItemAmount(ItemID.GOLD));
		Assert.Equal("500", m_menu.m_spinBtn.m_textMesh.text);
	}

	[Fact]
	public void backAfterASpinAsksBeforeLeaving()
	{
		toBoostMenu(1000);
		spin();
		Game.tap(m_menu.m_homeButton.gameObject);

		PopUpConfirmation confirm = GameObject.Find(PopType.POP_CONFIRMATION.ToString()).GetComponent<PopUpConfirmation>();
		// The home tap alone must not start a scene change; only the confirmation's yes leads back
		// to the main menu.
		Assert.False(GameSystem.isChangingScene);
		Game.tap(confirm.m_btnYes.gameObject);
		Assert.True(EngineLoop.RunUntil(() => GameSystem.CurrentScene == Scene.MAIN_MENU, 5f));
	}

	[Fact]
	public void startPlaysAHiveGameWithTheRolledBoosts()
	{
		toBoostMenu(1000);
		spin();
		string name = m_menu.m_txtSlotNames[1].text;
		Game.tap(m_menu.m_startBtn.gameObject);

		Assert.True(EngineLoop.RunUntil(() => GameSystem.CurrentScene == Scene.IN_GAME, 5f));
		PlayerInGameState game = PlayerSystem.getInstance().getGameData();
		// The boost named in slot 1 must be on in the new game's state; NONE is skipped because it
		// names no boost.
		Assert.Contains(Enum.GetValues<HiveBoostId>(), id => id != HiveBoostId.NONE && game.isHiveBoostsEnable(id) && BoostSystem.Instance.getHiveBoostName(id) == name);
	}

	[Fact]
	public void buyGoldOpensTheShopOnItsGold()
	{
		toBoostMenu(100);
		// Found by its child name because the menu has no field for it; the shop must open on the
		// gold tab, with the item tab hidden.
		Game.tap(m_menu.transform.Find("buyGold").gameObject);

		PopUpShop shop = GameObject.Find(PopType.POP_MENU_STORE.ToString()).GetComponent<PopUpShop>();
		Assert.True(shop.m_goldTabButtons[0].gameObject.activeSelf);
		Assert.False(shop.m_itemTabButtons[0].gameObject.activeSelf);
	}
}
