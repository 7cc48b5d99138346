using UnityEngine;

// an entry of the shop, shown from ShopSystem's entry of its ShopId: icon, name, description, price, buys left,
// the buy sign of the first tap and the layer over an owned service; a tap sends its ShopId
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteButtonShopEntry : SpriteButtonBasic
{
	/// <summary>
	/// The booster adds half again to the gold of a money pack.
	/// </summary>
	protected const float GOLD_BOOSTER_BONUS = 0.5f;
	protected static readonly Vector3 LIMIT_PUNCH = new Vector3(0.5f, 0.5f, 0f);

	public ShopId m_shopItemId;
	public SpriteRenderer m_icon;
	public TextMesh m_txtName;
	public TextMesh m_txtDescription;
	public TextMesh m_txtPrice;
	public TextMesh m_txtLimit;
	public GameObject m_buyIcon;
	public GameObject m_disabledLayer;

	protected ShopEntry getShopEntry()
	{
		return ShopSystem.getInstance().getShopEntryById(m_shopItemId);
	}

	// gold bought for money comes with the booster's bonus
	protected bool isGoldBoosted(ShopEntry _entry, bool _goldBoost)
	{
		return _goldBoost && _entry.m_itemPriceType == ShopPriceType.MONEY && _entry.m_itemId == ItemID.GOLD;
	}

	public void updateShop(bool _goldBoosterOn)
	{
		updateShopIcon(_goldBoosterOn);
		updateShopName(_goldBoosterOn);
		updateShopDescription(_goldBoosterOn);
		updateShopPrice();
		// False, so opening the shop sets the count without the punch of a purchase.
		updateShopLimitBuy(false);
		showBuyIcon(false);
	}

	public void setActiveResursively(bool _active)
	{
		gameObject.SetActive(_active);
	}

	// back to what the entry shows with nothing chosen
	public void updateScene()
	{
		showBuyIcon(false);
		updateShopPrice();
		updateShopLimitBuy(false);
	}

	public void showBuyIcon(bool _show)
	{
		m_buyIcon.SetActive(_show);
	}

	public void showDisabledLayer(bool _isOwned, bool _isVisible)
	{
		m_disabledLayer.SetActive(_isOwned && _isVisible);
		// An owned entry takes no taps even when its layer is hidden.
		m_isEnabled = !_isOwned;
	}

	public void updateShopIcon(bool _goldBoost)
	{
		ShopEntry entry = getShopEntry();
		// The booster's icon only when the entry has one; otherwise the plain icon.
		m_icon.sprite = Util.getSpriteByName(_goldBoost && entry.m_itemTexGBoostStr != string.Empty ? entry.m_itemTexGBoostStr : entry.m_itemTexStr, false);
	}

	public void updateShopName(bool _goldBoost)
	{
		ShopEntry entry = getShopEntry();
		m_txtName.text = StringTable.getString(entry.m_itemNameId);
		if (isGoldBoosted(entry, _goldBoost))
			m_txtName.text += " +50%";
	}

	public void updateShopDescription(bool _goldBoost)
	{
		ShopEntry entry = getShopEntry();
		// The description is the string right after the name in the table.
		m_txtDescription.text = StringTable.getString(entry.m_itemNameId + 1);
		// Boosted, the amount plus half of it, cut to an int: 1,001 shows (1,501). N0 adds group
		// separators.
		if (isGoldBoosted(entry, _goldBoost))
			m_txtDescription.text += " (" + (entry.m_itemAmount + (int)(entry.m_itemAmount * GOLD_BOOSTER_BONUS)).ToString("N0") + ")";
	}

	// the buys left (-1: no limit, nothing shown); none left: the entry greys out
	public void updateShopLimitBuy(bool _justBought)
	{
		ShopEntry entry = getShopEntry();
		// A limit of -1 hides the count, and the button state is left as it is.
		m_txtLimit.gameObject.SetActive(entry.m_itemBuyLimit != -1);
		if (entry.m_itemBuyLimit == -1)
			return;
		m_txtLimit.text = entry.m_itemBuyLimit.ToString();
		if (entry.m_itemBuyLimit == 0)
			setButtonDisabled();
		else
			setButtonEnabled();
		if (_justBought)
			iTween.PunchScale(m_txtLimit.gameObject, LIMIT_PUNCH, 0.5f);
	}

	public void updateShopPrice()
	{
		m_txtPrice.text = getShopEntry().m_itemDisplayPrice;
	}

	protected override void onClicked()
	{
		sendMessageWithValue(m_shopItemId);
	}
}
