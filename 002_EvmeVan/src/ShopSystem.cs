/*
 * Holds the fixed list of shop entries and drives in-app purchases through IAPAgent. getInstance
 * creates the single instance on first use, and init starts the store: a successful init requests
 * the product list, and a successful product list fills in display prices and refreshes any open
 * shop pop-up. A purchase or restore sets its busy flag and shows the mask until the store answers
 * through onPurchaseDone or onRestoreDone. These clear the flag, hide the mask and grant goods or
 * services through PlayerSystem. Buy limits live on the entries themselves and are saved and
 * restored as a text string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Shop system: the shop entries, the in-app purchases through IAPAgent and the shop's buy limits.
/// </summary>
public class ShopSystem
{
	// store identifiers of the entries sold for money
	protected const string SKU_ENERGYAMP = "com.evmevan.alienhive.energybooster";
	protected const string SKU_MAGNET = "com.evmevan.alienhive.magnet";
	protected const string SKU_GOLDBOOST = "com.evmevan.alienhive.goldbooster";

	public ShopSystem()
	{
	}

	/// <summary>
	/// The first call also starts store init, whose answer comes later through onIAPInitDone, so
	/// prices are not ready when this returns.
	/// </summary>
	public static ShopSystem getInstance()
	{
		if(m_instance == null)
		{
			m_instance = new ShopSystem();
			m_instance.init();

			return m_instance;
		}
		return m_instance;
	}

	/// <summary>
	/// Lets callers check for the shop without creating it and starting the store.
	/// </summary>
	public static bool isInstanceReady()
	{
		if(m_instance == null)
			return false;

		return true;
	}

	protected void init()
	{
		// All flags start off; isShopCanMakePayment stays false until both store callbacks
		// succeed.
		m_isPurchasing = false;
		m_isRestoring = false;
		m_isIAPInit = false;
		m_isShopLoaded = false;

		// the shop entries, names and descriptions: string table (name id, name id + 1)
		m_shopEntries = new List<ShopEntry>();
		// Free entries cost 0 gold; the money entries below set no amount or display price, since
		// those come from the store.
		m_shopEntries.Add(new ShopEntry(){m_shopId = ShopId.GOLD_FREEGOLD,		m_itemName = "FreeGold",		m_itemNameId = 295,	m_itemTexStr = "shop_freegold",		m_itemPriceType = ShopPriceType.GOLD,	m_itemPriceAmount = 0,		m_itemDisplayPrice = string.Empty,	m_itemType = ShopItemType.GOLD,		m_itemId = ItemID.GOLD,			m_itemAmount = 0});
		m_shopEntries.Add(new ShopEntry(){m_shopId = ShopId.ITEM_FPTICKET_FREE,	m_itemName = "FreeSpark",		m_itemNameId = 297,	m_itemTexStr = "shop_freespark",	m_itemPriceType = ShopPriceType.GOLD,	m_itemPriceAmount = 0,		m_itemDisplayPrice = string.Empty,	m_itemType = ShopItemType.GOLD,		m_itemId = ItemID.FP_EXENTRY,	m_itemAmount = 1});
		m_shopEntries.Add(new ShopEntry(){m_shopId = ShopId.ITEM_LUCKYPACK,		m_itemName = "LuckyPack",		m_itemNameId = 299,	m_itemTexStr = "shop_luckypack",	m_itemPriceType = ShopPriceType.GOLD,	m_itemPriceAmount = 3000,	m_itemDisplayPrice = "3,000",		m_itemType = ShopItemType.GOLD,		m_itemId = ItemID.GOLD,			m_itemAmount = 3,	m_itemBuyLimit = 3});
		m_shopEntries.Add(new ShopEntry(){m_shopId = ShopId.ITEM_ENERGYAMP,		m_itemName = "EnergyBooster",	m_itemNameId = 301,	m_itemTexStr = "shop_energybooster",	m_itemPriceType = ShopPriceType.MONEY,	m_itemType = ShopItemType.SERVICE});
		m_shopEntries.Add(new ShopEntry(){m_shopId = ShopId.ITEM_MAGNET,		m_itemName = "Magnet",			m_itemNameId = 303,	m_itemTexStr = "shop_magnet",		m_itemPriceType = ShopPriceType.MONEY,	m_itemType = ShopItemType.SERVICE});
		m_shopEntries.Add(new ShopEntry(){m_shopId = ShopId.ITEM_GOLDBOOST,		m_itemName = "GoldBooster",		m_itemNameId = 305,	m_itemTexStr = "shop_goldbooster",	m_itemPriceType = ShopPriceType.MONEY,	m_itemType = ShopItemType.SERVICE});

		// Ties the three money entries to their store SKUs; the product callback finds entries by
		// this identifier.
		getShopEntryById(ShopId.ITEM_ENERGYAMP).setIdentifier(SKU_ENERGYAMP);
		getShopEntryById(ShopId.ITEM_MAGNET).setIdentifier(SKU_MAGNET);
		getShopEntryById(ShopId.ITEM_GOLDBOOST).setIdentifier(SKU_GOLDBOOST);

		// the buy limits a new player starts with
		m_defaultBuyLimits = new Dictionary<ShopId, int>();
		// Entries left at the no-limit value -1 are not recorded; in this list LuckyPack sets a
		// limit of 3.
		foreach(ShopEntry entry in m_shopEntries)
		{
			if(entry.m_itemBuyLimit != -1)
				m_defaultBuyLimits.Add(entry.m_shopId, entry.m_itemBuyLimit);
		}

		// the store: init, then the prices of the entries sold for money
		IAPAgent.Instance.init(onIAPInitDone);
	}

	/// <summary>
	/// Returns null for an id not in the list; callers here use the result directly, so every
	/// ShopId passed in must be one of the entries above.
	/// </summary>
	public ShopEntry getShopEntryById(ShopId _shopId)
	{
		return m_shopEntries.Find(entry => entry.m_shopId == _shopId);
	}

	protected ShopEntry getShopEntryByIdentifier(string _identifier)
	{
		// An entry without a store identifier never matches a product.
		return m_shopEntries.Find(entry => entry.Indentifier == _identifier);
	}

	#region IAP
	/// <summary>
	/// On failure the product list is never requested, so the shop stays unable to take payment.
	/// </summary>
	protected void onIAPInitDone(IAPCode _code, string _msg)
	{
		LogUtil.Log("ShopSystem IAP init: " + _code + " " + _msg);

		if(_code == IAPCode.SUCCESS)
		{
			m_isIAPInit = true;
			IAPAgent.Instance.requestIAPProduct(ShopEntry.ShopIdentifierList.ToArray(), onIAPProductReturned);
		}
	}

	protected void onIAPProductReturned(IAPCode _code, string _msg, List<IAPProduct> _products, List<string> _purchases)
	{
		LogUtil.Log("ShopSystem IAP products: " + _code + " " + _msg);

		// A failed product request leaves m_isShopLoaded false.
		if(_code != IAPCode.SUCCESS)
			return;

		m_isShopLoaded = true;

		// Products whose id no entry carries are skipped; entries the store did not return keep
		// their previous price text.
		foreach(IAPProduct product in _products)
		{
			ShopEntry entry = getShopEntryByIdentifier(product.m_id);
			if(entry != null)
			{
				entry.m_itemDisplayPrice = product.m_formattedPrice;
				entry.setCurrencyInfo(product.m_currencyCode, product.m_currencyAmount);
			}
		}

		// a shop already open shows the prices now
		if(MonoSingleton<PopUpManager>.isInstanceReady)
		{
			// Each pop-up type that can show cash prices; a null result or a pop-up that is not a
			// PopUpShop is skipped.
			GlobalDefination.PopType[] shopPops = {GlobalDefination.PopType.POP_MENU_STORE, GlobalDefination.PopType.POP_FASTPACE_SHOP, GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_GOLD, GlobalDefination.PopType.POP_SHOP_NOT_ENOUGH_SPARK};
			foreach(GlobalDefination.PopType popType in shopPops)
			{
				PopUpShop popShop = MonoSingleton<PopUpManager>.Instance.getPopUpByType(popType) as PopUpShop;
				if(popShop != null)
					popShop.updateAllCashProductPrice();
			}
		}
	}

	public void triggerInAppPurchase(ShopId _shopId, PopUpShop.onInAppPurchasedDone _callback)
	{
		ShopEntry entry = getShopEntryById(_shopId);

		// the entry must be the one the shop was built with
		if(!entry.verifyIdentifier())
		{
			showPurchaseFailed("Invalid item");
			return;
		}

		// One purchase at a time: the entry and callback wait in single fields until
		// onPurchaseDone reads them.
		m_isPurchasing = true;
		m_purchasingEntry = entry;
		m_purchaseCallback = _callback;
		// The mask stays up until onPurchaseDone fades it out, whatever the result.
		MonoSingleton<PopUpManager>.Instance.startMaskFadeInScreen(null, 0.2f, 0.5f, StringTable.getString(StringTableKey.SUPREME_ORGANIZATION_WORKING));

		// services are kept for ever, goods are consumed to be bought again
		if(entry.m_itemType == ShopItemType.SERVICE)
			IAPAgent.Instance.purchaseNonConsumableItem(entry.Indentifier, onPurchaseDone);
		else
			IAPAgent.Instance.purchaseComsumableItem(entry.Indentifier, onPurchaseDone);
	}

	protected void onPurchaseDone(IAPCode _code, string _msg, string _productId, string _transactionId, string[] _receipt)
	{
		LogUtil.Log("ShopSystem purchase: " + _code + " " + _msg + " " + _productId);

		// Takes and clears the pending state first, so it is reset on the failure path too and the
		// callback may start another purchase.
		ShopEntry entry = m_purchasingEntry;
		PopUpShop.onInAppPurchasedDone callback = m_purchaseCallback;
		m_purchasingEntry = null;
		m_purchaseCallback = null;
		m_isPurchasing = false;
		MonoSingleton<PopUpManager>.Instance.startMaskFadeOutScreen(0.3f);

		// On failure nothing is granted and the caller's callback is not called.
		if(_code != IAPCode.SUCCESS)
		{
			showPurchaseFailed(_msg);
			return;
		}

		if(entry.m_itemType == ShopItemType.SERVICE)
		{
			PlayerSystem.getInstance().onBuyServicesDone(entry.m_shopId);
		}
		else
		{
			int amount = entry.m_itemAmount;
			if(entry.m_itemId == ItemID.GOLD && PlayerSystem.getInstance().getSetting().isGoldBoosterOn())
			{
				// The gold booster adds half, rounded down by the int cast: 1000 becomes 1500, 3
				// becomes 4.
				amount += (int)((float)amount * 0.5f);
			}
			PlayerSystem.getInstance().getInventory().addItemAmount(entry.m_itemId, amount);
		}

		GAAgent.Instance.sendEcommerceEvent(_transactionId, entry.m_itemName, entry.Indentifier, entry.m_itemType.ToString(), entry.m_currencyCode, entry.m_currencyAmount, 0, 0, entry.m_currencyAmount);

		// Reached only after a successful grant.
		if(callback != null)
		{
			callback(entry);
		}
	}

	protected void showPurchaseFailed(string _msg)
	{
		// String 308 is a format that takes the store message as {0}; the OK button has no action,
		// and its answer comes in a later frame through PluginAgent.
		PluginAgent.Instance.callDialogBox(string.Empty, string.Format(StringTable.getString(308), _msg), StringTable.getString(StringTableKey.OK), null, true);
	}

	public void triggerRestorePurchases()
	{
		// Cleared by onRestoreDone on success and failure alike.
		m_isRestoring = true;
		MonoSingleton<PopUpManager>.Instance.startMaskFadeInScreen(null, 0.2f, 0.5f, StringTable.getString(StringTableKey.SUPREME_ORGANIZATION_WORKING));

		IAPAgent.Instance.restorePurchases(onRestoreDone);
	}

	protected void onRestoreDone(IAPCode _code, string _msg, List<string> _purchases)
	{
		LogUtil.Log("ShopSystem restore: " + _code + " " + _msg);

		// The failure text is prepared first and replaced only on success.
		string message = string.Format(StringTable.getString(308), _msg);

		if(_code == IAPCode.SUCCESS)
		{
			// the services the store still reports as owned (isRestoring stays on meanwhile)
			foreach(ShopEntry entry in m_shopEntries)
			{
				// Only services are restored, not consumed goods; _purchases holds store
				// identifiers, so entries are matched by Indentifier.
				if(entry.m_itemType == ShopItemType.SERVICE && _purchases.Contains(entry.Indentifier))
				{
					PlayerSystem.getInstance().onBuyServicesDone(entry.m_shopId);
				}
			}
			// One save for all restored services.
			PlayerSystem.getInstance().saveAfterShop();
			message = StringTable.getString(307);
		}

		// Cleared just before the result dialog, whatever the result.
		m_isRestoring = false;
		MonoSingleton<PopUpManager>.Instance.startMaskFadeOutScreen(0.3f);

		PluginAgent.Instance.callDialogBox(StringTable.getString(StringTableKey.RESTORE), message, StringTable.getString(StringTableKey.OK), null, true);
	}
	#endregion

	#region Lucky Pack
	public LuckyPackEntry[] getRandomLuckyPacks(int _count)
	{
		LuckyPackEntry[] luckyPacks = new LuckyPackEntry[_count];

		for(int i = 0; i < luckyPacks.Length; i++)
		{
			// The int overload of Range excludes its upper bound, so each of the six items is
			// equally likely and repeats are allowed; a count of 0 gives an empty array.
			luckyPacks[i].m_itemId = m_luckyPackItems[UnityEngine.Random.Range(0, m_luckyPackItems.Length)];
			luckyPacks[i].m_itemAmount = 1;
		}

		return luckyPacks;
	}
	#endregion

	#region Buy Limit
	/// <summary>
	/// a bought entry has one buy less left (m_itemBuyLimit: -1 = no limit)
	/// </summary>
	public void onBuyShopItemSuccess(ShopId _shopId)
	{
		ShopEntry entry = getShopEntryById(_shopId);

		// -1 means no limit and 0 means sold out; neither changes, so the count never drops below
		// 0. For example, 3 becomes 2.
		if(entry.m_itemBuyLimit > 0)
		{
			entry.m_itemBuyLimit--;
		}
	}

	public void resetFirstGameShop()
	{
		foreach(KeyValuePair<ShopId, int> limit in m_defaultBuyLimits)
		{
			// Only entries recorded in m_defaultBuyLimits are restored.
			getShopEntryById(limit.Key).m_itemBuyLimit = limit.Value;
		}
	}

	/// <summary>
	/// the buys left, saved inside the inventory string: "ITEM_LUCKYPACK:2,..." (no | ; $ =)
	/// </summary>
	public string getGameShopLimitStr()
	{
		List<string> limitList = new List<string>();

		// Follows the dictionary's enumeration order; setGameShopLimit does not depend on that
		// order.
		foreach(ShopId shopId in m_defaultBuyLimits.Keys)
		{
			limitList.Add(shopId.ToString() + ":" + getShopEntryById(shopId).m_itemBuyLimit.ToString());
		}

		return string.Join(",", limitList.ToArray());
	}

	public void setGameShopLimit(string _limitStr)
	{
		// Resetting first means entries absent from the string keep their default limit, and an
		// empty string restores every default.
		resetFirstGameShop();

		if(_limitStr == string.Empty)
			return;

		foreach(string limitStr in _limitStr.Split(','))
		{
			string[] limitDetails = limitStr.Split(':');

			// An unknown name makes Enum.Parse throw and a bad count makes int.Parse throw;
			// neither is caught here.
			getShopEntryById((ShopId)Enum.Parse(typeof(ShopId), limitDetails[0])).m_itemBuyLimit = int.Parse(limitDetails[1]);
		}
	}
	#endregion

	#region property
	public bool isPurchasing { get { return m_isPurchasing; } }
	public bool isRestoring { get { return m_isRestoring; } }
	/// <summary>
	/// True only after both store init and the product list have succeeded.
	/// </summary>
	public bool isShopCanMakePayment { get { return m_isIAPInit && m_isShopLoaded; } }
	#endregion

	protected static ShopSystem m_instance;

	protected List<ShopEntry> m_shopEntries;
	protected Dictionary<ShopId, int> m_defaultBuyLimits;
	/// <summary>
	/// Every item id except GOLD and the two fast-pace entry items.
	/// </summary>
	protected ItemID[] m_luckyPackItems = {ItemID.FRUIT, ItemID.FORK, ItemID.SHUFFLE, ItemID.K_BUG, ItemID.G_PLANT, ItemID.CONVERTER};

	protected bool m_isPurchasing;
	protected bool m_isRestoring;
	protected bool m_isIAPInit;
	protected bool m_isShopLoaded;

	protected ShopEntry m_purchasingEntry;
	/// <summary>
	/// Set by triggerInAppPurchase and cleared by onPurchaseDone before the callback runs.
	/// </summary>
	protected PopUpShop.onInAppPurchasedDone m_purchaseCallback;
}
