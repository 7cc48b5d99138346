/*
 * Taps real menu objects through Game.tap after a fresh start on the main menu. The shop's item
 * tab gives the lucky pack entry, which needs two taps to buy and none once it is sold out. The
 * pop-up manager holds a second pop-up back until the first one is closed.
 */
using UnityEngine;
using Xunit;

// The buttons: a tap reaches its handler with the button's value; a disabled button sends nothing; pop-ups queue.
public class ButtonsTests
{
	public ButtonsTests() { Game.fresh(); }

	static PopUpManager popUps { get { return MonoSingleton<PopUpManager>.Instance; } }
	static PlayerInventory inventory { get { return PlayerSystem.getInstance().getInventory(); } }

	// The main menu's store button: the shop on its item tab.
	static SpriteButtonShopEntry openShopAt(ShopId _id)
	{
		MainMenu.m_instance.onMainMenuStoreClick();
		PopUpShop shop = (PopUpShop)popUps.getPopUpByType(GlobalDefination.PopType.POP_MENU_STORE);
		// List.Find returns null when no item-tab entry has that shop id.
		return shop.m_itemTabButtons.Find(_e => _e.m_shopItemId == _id);
	}

	[Fact]
	public void shopEntryTapSendsItsShopIdAndTheSecondTapBuysIt()
	{
		Game.toMainMenu();
		inventory.addItemAmount(ItemID.GOLD, 3000);
		int gold = inventory.getItemAmount(ItemID.GOLD);
		SpriteButtonShopEntry pack = openShopAt(ShopId.ITEM_LUCKYPACK);

		Game.tap(pack.gameObject);
		// The first tap only selects the entry, showing its buy icon and taking no gold; the
		// second tap buys it for 3000 and the limit text drops to 2.
		Assert.True(pack.m_buyIcon.activeSelf);
		Assert.Equal(gold, inventory.getItemAmount(ItemID.GOLD));

		Game.tap(pack.gameObject);
		Assert.False(pack.m_buyIcon.activeSelf);
		Assert.Equal(gold - 3000, inventory.getItemAmount(ItemID.GOLD));
		Assert.Equal("2", pack.m_txtLimit.text);
	}

	[Fact]
	public void soldOutEntryIsDisabledAndItsTapsSendNothing()
	{
		Game.toMainMenu();
		inventory.addItemAmount(ItemID.GOLD, 3000);
		int gold = inventory.getItemAmount(ItemID.GOLD);
		// Setting the lucky pack's shop limit to 0 before the shop opens makes it sold out, so
		// neither tap shows the buy icon or takes gold.
		ShopSystem.getInstance().setGameShopLimit("ITEM_LUCKYPACK:0");
		SpriteButtonShopEntry pack = openShopAt(ShopId.ITEM_LUCKYPACK);

		Game.tap(pack.gameObject);
		Assert.False(pack.m_buyIcon.activeSelf);
		Game.tap(pack.gameObject);
		Assert.Equal(gold, inventory.getItemAmount(ItemID.GOLD));
	}

	[Fact]
	public void popUpOpenedWhileAnotherIsOpenWaitsAndOpensWhenTheFirstCloses()
	{
		Game.toMainMenu();
		MainMenu.m_instance.openOptionPop();
		MainMenu.m_instance.onMainMenuClickHelp();
		PopUpBase option = popUps.getPopUpByType(GlobalDefination.PopType.POP_OPTION);
		PopUpBase help = popUps.getPopUpByType(GlobalDefination.PopType.POP_HELP);
		Assert.True(option.gameObject.activeSelf);
		// Help was asked for while the option pop-up was open, so it exists but stays inactive
		// until option is closed.
		Assert.False(help.gameObject.activeSelf);

		Game.tap(((PopUpOption)option).m_doneButton.gameObject);
		Assert.False(option.gameObject.activeSelf);
		Assert.True(help.gameObject.activeSelf);

		Game.tap(((PopUpHelp)help).m_doneButton.gameObject);
		// Once both are closed, nothing is stacked or running and the mask is hidden again.
		Assert.False(popUps.hasPopStack());
		Assert.False(PopUpManager.isPopRunning);
		Assert.False(popUps.m_mask.activeSelf);
	}
}
