/*
 * Runs the shop pop-up, which has an item tab and a gold tab, each with its own list of entry
 * buttons. Opening it resets the buttons and labels, and the tab handlers then show one list and
 * hide the other. Tapping an entry first selects it and a second tap on the same entry buys it,
 * through one of two paths. Gold-priced items are paid from the inventory at once, and their save
 * waits until the pop closes. Cash items go through the in-app purchase flow, and the reward
 * arrives in a callback. Tutorial helpers can redirect the item tab and the done button and report
 * their world positions for pointers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpShop : PopUpBase
{
	/// <summary>
	/// Identifies where the shop was opened from; setOpenPlace stores it in m_openPlace.
	/// </summary>
	public enum ShopOpenPlace
	{
		NONE,
		HIVE_SHOP,
		HIVE_BOOST,
		HIVE_2NDLIFE,
		BLITZ_SHOP,
		BLITZ_BOOST,
		BLITZ_2NDLIFE,
		HIVE_WARP,
		MAIN_MENU
	}

	public delegate void onInAppPurchasedDone(ShopEntry _shopEntry);

	public SpriteButtonTab m_itemTab;

	public SpriteButtonTab m_goldTab;

	public SpriteButtonWithText m_buttonDone;

	public TextMesh m_txtMsg;

	/// <summary>
	/// Tab whose buttons are shown; the tab handlers use it to skip a click on the tab already
	/// open.
	/// </summary>
	protected GlobalDefination.ShopTabType m_currentType;

	/// <summary>
	/// Entry picked by the first tap of the two-tap buy; NONE means nothing is awaiting
	/// confirmation.
	/// </summary>
	protected ShopId m_currentSelectedId = ShopId.NONE;

	protected GlobalDefination.onVoidFunction m_callback;

	public List<SpriteButtonShopEntry> m_itemTabButtons;

	public List<SpriteButtonShopEntry> m_goldTabButtons;

	protected ShopOpenPlace m_openPlace;

	/// <summary>
	/// Set by gold purchases so the save runs once in closeThePop instead of after every purchase.
	/// </summary>
	protected bool m_needSaved;

	/// <summary>
	/// m_currentType is not reset here, so a later setShopTabType for the same tab changes nothing;
	/// onShowActivePop restores the buttons that initShopItems hides.
	/// </summary>
	public override void readyThePop()
	{
		base.readyThePop();
		initShopItems();
		m_callback = null;
		m_needSaved = false;
		m_buttonDone.setTextStr(StringTable.getString(258).ToUpper());
		m_itemTab.setTextStr(StringTable.getString(274).ToUpper());
		m_goldTab.setTextStr(StringTable.getString(275).ToUpper());
	}

	public void setOpenPlace(ShopOpenPlace _place)
	{
		m_openPlace = _place;
	}

	/// <summary>
	/// Passes the gold booster state to every entry, then hides them all until a tab or
	/// onShowActivePop shows one list.
	/// </summary>
	protected void initShopItems()
	{
		bool flag = PlayerSystem.getInstance().getSetting().isGoldBoosterOn();
		for (int i = 0; i < m_itemTabButtons.Count; i++)
		{
			m_itemTabButtons[i].updateShop(flag);
			m_itemTabButtons[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < m_goldTabButtons.Count; j++)
		{
			m_goldTabButtons[j].updateShop(flag);
			m_goldTabButtons[j].gameObject.SetActive(false);
		}
		m_goldTab.updateTexture();
		m_itemTab.updateTexture();
	}

	public void setTheCallback(GlobalDefination.onVoidFunction _callback)
	{
		m_callback = _callback;
	}

	/// <summary>
	/// Returns at once if the item tab is already open. Otherwise it clears any pending selection,
	/// swaps the tab textures and shows only the item buttons. Only item buttons get updateScene.
	/// </summary>
	protected void onShopTabItemClick()
	{
		if (m_currentType != GlobalDefination.ShopTabType.ITEM)
		{
			m_currentSelectedId = ShopId.NONE;
			LogUtil.Log("onShopTabItemClick");
			m_currentType = GlobalDefination.ShopTabType.ITEM;
			m_itemTab.setTexture(true);
			m_goldTab.setTexture(false);
			for (int i = 0; i < m_itemTabButtons.Count; i++)
			{
				m_itemTabButtons[i].setActiveResursively(true);
				m_itemTabButtons[i].updateScene();
			}
			for (int j = 0; j < m_goldTabButtons.Count; j++)
			{
				m_goldTabButtons[j].setActiveResursively(false);
			}
			checkServicesButtons();
		}
	}

	protected void onShopTabGoldClick()
	{
		if (m_currentType != GlobalDefination.ShopTabType.GOLD)
		{
			m_currentSelectedId = ShopId.NONE;
			LogUtil.Log("onShopTabGoldClick");
			m_currentType = GlobalDefination.ShopTabType.GOLD;
			m_itemTab.setTexture(false);
			m_goldTab.setTexture(true);
			for (int i = 0; i < m_itemTabButtons.Count; i++)
			{
				m_itemTabButtons[i].setActiveResursively(false);
			}
			for (int j = 0; j < m_goldTabButtons.Count; j++)
			{
				m_goldTabButtons[j].setActiveResursively(true);
			}
			checkServicesButtons();
		}
	}

	/// <summary>
	/// Ignored while the pop animates. If a different entry was selected, its buy icon is hidden
	/// and the new tap is handled as a first tap. A second tap on the same entry goes straight to
	/// the purchase. Free gold opens its own pop, and the free ticket plays a video ad. A gold item
	/// the player cannot afford offers to switch to the gold tab. Any other entry becomes the
	/// selection and shows its buy icon.
	/// </summary>
	protected void onShopItemEntryClick(ShopId _shopId)
	{
		if (m_isAnimating)
		{
			return;
		}
		LogUtil.Log("onShopItemClick: " + _shopId);
		if (m_currentSelectedId != ShopId.NONE)
		{
			getShopButtonWithId(m_currentSelectedId).showBuyIcon(false);
			if (m_currentSelectedId != _shopId)
			{
				m_currentSelectedId = ShopId.NONE;
			}
			else
			{
				onConfirmBuyShopItems(true);
				return;
			}
		}
		ShopEntry shopEntryById = ShopSystem.getInstance().getShopEntryById(_shopId);
		if (shopEntryById.m_shopId == ShopId.GOLD_FREEGOLD)
		{
			PopUpFreeGold popUpFreeGold = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_FREEGOLD, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpFreeGold;
			popUpFreeGold.setTheCallback(onFinishPurchase);
		}
		else if (shopEntryById.m_shopId == ShopId.ITEM_FPTICKET_FREE)
		{
			if (GoogleAdsAgent.Instance.showVideoAds(onVideoPlayed))
			{
				// Audio stays paused and the watching flag stays set until onVideoPlayed clears
				// them.
				AudioListener.pause = true;
				GameSystem.m_isWatchingVideo = true;
			}
			else
			{
				PluginAgent.Instance.callDialogBox(string.Empty, StringTable.getString(244), StringTable.getString(StringTableKey.OK), null, true);
			}
		}
		else if (shopEntryById.m_itemPriceType == ShopPriceType.GOLD && !PlayerSystem.getInstance().getInventory().isItemEnough(ItemID.GOLD, shopEntryById.m_itemPriceAmount))
		{
			PopUpConfirmation popUpConfirmation = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_CONFIRMATION, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpConfirmation;
			popUpConfirmation.setTheCallback(onConfirmGotoGoldTab);
			popUpConfirmation.setTextMessage(StringTable.getString(62).ToUpper());
		}
		else
		{
			m_currentSelectedId = shopEntryById.m_shopId;
			getShopButtonWithId(m_currentSelectedId).showBuyIcon(true);
		}
	}

	/// <summary>
	/// Clears the audio pause and the watching flag whatever the result; the reward is granted only
	/// when _success is true.
	/// </summary>
	private void onVideoPlayed(bool _success)
	{
		AudioListener.pause = false;
		GameSystem.m_isWatchingVideo = false;
		if (_success)
		{
			StartCoroutine(onV4VCDone());
		}
	}

	/// <summary>
	/// Waits one fixed update before granting the ticket, saving and showing the reward animation.
	/// </summary>
	private IEnumerator onV4VCDone()
	{
		yield return new WaitForFixedUpdate();
		PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.FP_EXENTRY, 1);
		PlayerSystem.getInstance().getInventory().Save();
		GAAgent.Instance.sendEvent("Extra", "FreeSpark", "VideoAds", 1L);
		GameSystem.getInstance().m_popInPop.setTheContents(ItemID.FP_EXENTRY, 1);
		GameSystem.getInstance().m_popInPop.startAnimate();
		onFinishPurchase();
		yield break;
	}

	/// <summary>
	/// Searches the gold list before the item list and returns null when no button carries the id.
	/// </summary>
	protected SpriteButtonShopEntry getShopButtonWithId(ShopId _id)
	{
		for (int i = 0; i < m_goldTabButtons.Count; i++)
		{
			if (m_goldTabButtons[i].m_shopItemId == _id)
			{
				return m_goldTabButtons[i];
			}
		}
		for (int j = 0; j < m_itemTabButtons.Count; j++)
		{
			if (m_itemTabButtons[j].m_shopItemId == _id)
			{
				return m_itemTabButtons[j];
			}
		}
		return null;
	}

	protected void onConfirmGotoGoldTab(bool _ok)
	{
		if (_ok)
		{
			onShopTabGoldClick();
		}
	}

	/// <summary>
	/// Always clears the selection on exit, including on cancel and after starting an in-app
	/// purchase; the purchase callback gets the ShopEntry itself.
	/// </summary>
	protected void onConfirmBuyShopItems(bool _ok)
	{
		if (_ok)
		{
			ShopEntry shopEntryById = ShopSystem.getInstance().getShopEntryById(m_currentSelectedId);
			if (shopEntryById.m_itemPriceType == ShopPriceType.GOLD)
			{
				// The price is subtracted here; affordability was checked when the entry was
				// selected.
				PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, -shopEntryById.m_itemPriceAmount);
				LuckyPackEntry[] array = null;
				if (shopEntryById.m_shopId != ShopId.ITEM_LUCKYPACK)
				{
					PlayerSystem.getInstance().getInventory().addItemAmount(shopEntryById.m_itemId, shopEntryById.m_itemAmount);
					// For an ordinary item the full m_itemAmount goes to the inventory, while the
					// reward pop is given three entries of that item, each with amount 1.
					array = new LuckyPackEntry[3];
					for (int i = 0; i < array.Length; i++)
					{
						array[i].m_itemId = shopEntryById.m_itemId;
						array[i].m_itemAmount = 1;
					}
				}
				else
				{
					// A lucky pack draws m_itemAmount random entries and adds each of them to the
					// inventory.
					array = ShopSystem.getInstance().getRandomLuckyPacks(shopEntryById.m_itemAmount);
					for (int j = 0; j < array.Length; j++)
					{
						PlayerSystem.getInstance().getInventory().addItemAmount(array[j].m_itemId, array[j].m_itemAmount);
					}
				}
				if (!TutorialSystem.isTutorialRunning)
				{
					GAAgent.Instance.sendEvent("HiveMode_InGame", "BuyItem", shopEntryById.m_itemName, 1L);
				}
				GameSystem.getInstance().m_popInPop.setTheContents(array);
				GameSystem.getInstance().m_popInPop.startAnimate();
				ShopSystem.getInstance().onBuyShopItemSuccess(m_currentSelectedId);
				getShopButtonWithId(m_currentSelectedId).updateShopLimitBuy(true);
				// The inventory is not saved here; m_needSaved defers the save to closeThePop.
				onFinishPurchaseWithoutSave();
			}
			else if (!ShopSystem.getInstance().isShopCanMakePayment)
			{
				PluginAgent.Instance.callDialogBox(string.Empty, StringTable.getString(63), StringTable.getString(StringTableKey.OK), null, true);
			}
			else if (GameSystem.getInstance().checkInternetConnection(true))
			{
				ShopSystem.getInstance().triggerInAppPurchase(m_currentSelectedId, onInAppPurchasedFinished);
			}
		}
		m_currentSelectedId = ShopId.NONE;
	}

	public void setShopTabType(GlobalDefination.ShopTabType _type)
	{
		if (_type == GlobalDefination.ShopTabType.ITEM)
		{
			onShopTabItemClick();
		}
		else if (_type == GlobalDefination.ShopTabType.GOLD)
		{
			onShopTabGoldClick();
		}
	}

	/// <summary>
	/// Reapplies list visibility for the current tab after initShopItems hid both lists; if neither
	/// tab type is set, both lists stay hidden.
	/// </summary>
	protected override void onShowActivePop()
	{
		base.onShowActivePop();
		if (m_currentType == GlobalDefination.ShopTabType.GOLD)
		{
			for (int i = 0; i < m_goldTabButtons.Count; i++)
			{
				m_goldTabButtons[i].setActiveResursively(true);
			}
			for (int j = 0; j < m_itemTabButtons.Count; j++)
			{
				m_itemTabButtons[j].setActiveResursively(false);
			}
		}
		else if (m_currentType == GlobalDefination.ShopTabType.ITEM)
		{
			for (int k = 0; k < m_goldTabButtons.Count; k++)
			{
				m_goldTabButtons[k].setActiveResursively(false);
			}
			for (int l = 0; l < m_itemTabButtons.Count; l++)
			{
				m_itemTabButtons[l].setActiveResursively(true);
			}
		}
		checkServicesButtons();
	}

	/// <summary>
	/// Saves at once, unlike onFinishPurchaseWithoutSave, which only sets m_needSaved.
	/// </summary>
	protected void onFinishPurchase()
	{
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
		PlayerSystem.getInstance().saveAfterShop();
		if (m_callback != null)
		{
			m_callback();
		}
	}

	protected void onFinishPurchaseWithoutSave()
	{
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
		m_needSaved = true;
		if (m_callback != null)
		{
			m_callback();
		}
	}

	public void disableAllClickable()
	{
		m_goldTab.setAvailable(false);
		m_itemTab.setAvailable(false);
		for (int i = 0; i < m_goldTabButtons.Count; i++)
		{
			m_goldTabButtons[i].setAvailable(false);
		}
		for (int j = 0; j < m_itemTabButtons.Count; j++)
		{
			m_itemTabButtons[j].setAvailable(false);
		}
		m_buttonDone.setAvailable(false);
	}

	public void updateAllCashProductPrice()
	{
		for (int i = 0; i < m_goldTabButtons.Count; i++)
		{
			m_goldTabButtons[i].updateShopPrice();
		}
		for (int j = 0; j < m_itemTabButtons.Count; j++)
		{
			m_itemTabButtons[j].updateShopPrice();
		}
	}

	public void setShopIdEnabled(ShopId _shopId, bool _enable)
	{
		getShopButtonWithId(_shopId).setAvailable(_enable);
	}

	/// <summary>
	/// Converts the button's local position through its parent's transform, giving a world-space
	/// point.
	/// </summary>
	public Vector3 getShopIdPosition(ShopId _shopId)
	{
		SpriteButtonShopEntry shopButtonWithId = getShopButtonWithId(_shopId);
		return shopButtonWithId.gameObject.transform.parent.TransformPoint(shopButtonWithId.gameObject.transform.localPosition);
	}

	/// <summary>
	/// Enables the done button and points its action at onTutorialCloseShop, then returns the
	/// button's world position for the tutorial pointer.
	/// </summary>
	public Vector3 setTutorialClosePop()
	{
		m_buttonDone.setAvailable(true);
		m_buttonDone.message = GlobalDefination.ControllerAction.onTutorialCloseShop;
		return base.gameObject.transform.TransformPoint(m_buttonDone.m_transform.localPosition);
	}

	/// <summary>
	/// Points the item tab's action at the tutorial handler; onTutorialClickItemTab points it back
	/// at onShopTabItemClick.
	/// </summary>
	public Vector3 setNextStepClickItemTab()
	{
		m_itemTab.setAvailable(true);
		m_itemTab.message = GlobalDefination.ControllerAction.onTutorialClickItemTab;
		return m_itemTab.transform.position;
	}

	private void onTutorialClickItemTab()
	{
		m_itemTab.message = GlobalDefination.ControllerAction.onShopTabItemClick;
		onShopTabItemClick();
		TutorialSystem.getInstance().onTutorialStepFinish();
	}

	/// <summary>
	/// Re-enables every tab and entry button, which disableAllClickable turned off, before closing
	/// the pop.
	/// </summary>
	private void onTutorialCloseShop()
	{
		if (m_callback != null)
		{
			m_callback();
		}
		m_goldTab.setAvailable(true);
		m_itemTab.setAvailable(true);
		for (int i = 0; i < m_goldTabButtons.Count; i++)
		{
			m_goldTabButtons[i].setAvailable(true);
		}
		for (int j = 0; j < m_itemTabButtons.Count; j++)
		{
			m_itemTabButtons[j].setAvailable(true);
		}
		m_buttonDone.setAvailable(true);
		closeThePop();
	}

	/// <summary>
	/// Only gold-type products show a reward pop; other products refresh the service buttons
	/// instead.
	/// </summary>
	private void onInAppPurchasedFinished(ShopEntry _shopEntry)
	{
		if (_shopEntry.m_itemType == ShopItemType.GOLD)
		{
			int num = _shopEntry.m_itemAmount;
			if (_shopEntry.m_itemId == ItemID.GOLD)
			{
				if (PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
				{
					// With the gold booster on, the amount shown gains half, truncated: 100
					// becomes 150 and 15 becomes 22.
					num += (int)(num * 0.5f);
				}
			}
			GameSystem.getInstance().m_popInPop.setTheContents(_shopEntry.m_itemId, num);
			GameSystem.getInstance().m_popInPop.startAnimate();
		}
		else
		{
			checkServicesButtons();
		}
		onFinishPurchase();
	}

	/// <summary>
	/// Does nothing while a tutorial runs. The energy amp, magnet and gold boost entries show their
	/// disabled layer when their setting is on, and the second argument says whether the item tab
	/// is the open one. While the gold booster is on, the gold buttons refresh their icon, name and
	/// description with the boosted flag.
	/// </summary>
	public void checkServicesButtons()
	{
		if (TutorialSystem.isTutorialRunning)
		{
			return;
		}
		SpriteButtonShopEntry spriteButtonShopEntry = getShopButtonWithId(ShopId.ITEM_ENERGYAMP);
		if (spriteButtonShopEntry != null)
		{
			spriteButtonShopEntry.showDisabledLayer(PlayerSystem.getInstance().getSetting().isEnergyBoosterOn(), m_currentType == GlobalDefination.ShopTabType.ITEM);
		}
		spriteButtonShopEntry = getShopButtonWithId(ShopId.ITEM_MAGNET);
		if (spriteButtonShopEntry != null)
		{
			spriteButtonShopEntry.showDisabledLayer(PlayerSystem.getInstance().getSetting().isMagnetOn, m_currentType == GlobalDefination.ShopTabType.ITEM);
		}
		spriteButtonShopEntry = getShopButtonWithId(ShopId.ITEM_GOLDBOOST);
		if (spriteButtonShopEntry != null)
		{
			spriteButtonShopEntry.showDisabledLayer(PlayerSystem.getInstance().getSetting().isGoldBoosterOn(), m_currentType == GlobalDefination.ShopTabType.ITEM);
		}
		if (PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
		{
			for (int i = 0; i < m_goldTabButtons.Count; i++)
			{
				m_goldTabButtons[i].updateShopIcon(true);
				m_goldTabButtons[i].updateShopName(true);
				m_goldTabButtons[i].updateShopDescription(true);
			}
		}
	}

	protected void onShopCoreWormholeInfoClick()
	{
		PopUpHelp popUpHelp = MonoSingleton<PopUpManager>.Instance.openPop(GlobalDefination.PopType.POP_HELP, GlobalDefination.PopInsertType.IMMEDIATE) as PopUpHelp;
		popUpHelp.setPageNum(PopUpHelp.CORE_WORMHOLE_PAGE);
		popUpHelp.setFlipPage(false);
	}

	public void setTxtMsg(string _txt)
	{
		if (m_txtMsg != null)
		{
			m_txtMsg.text = _txt;
		}
	}

	public override void closeThePop()
	{
		// The flag is cleared before saving, so the save runs once per batch of gold purchases.
		if (m_needSaved)
		{
			m_needSaved = false;
			PlayerSystem.getInstance().saveAfterShop();
		}
		base.closeThePop();
	}
}
