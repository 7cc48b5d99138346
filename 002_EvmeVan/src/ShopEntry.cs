/*
 * Holds one shop item's data and a static list of every identifier passed to setIdentifier.
 * setIdentifier stores an MD5 hash of selected fields, and verifyIdentifier later recomputes the
 * input string and checks it against that code, so those fields must be set before the identifier.
 */
using System.Collections.Generic;

public class ShopEntry
{
	public string m_itemName;
	public int m_itemNameId;
	public ShopId m_shopId;
	public string m_itemTexStr;
	public string m_itemTexGBoostStr;
	public string m_itemDisplayPrice;
	public ShopPriceType m_itemPriceType;
	public ShopItemType m_itemType;
	public int m_itemPriceAmount;
	public ItemID m_itemId;
	public int m_itemAmount;
	public int m_itemBuyLimit;
	protected string m_identifier;
	protected string m_securityCode;

	public string m_currencyCode;
	public double m_currencyAmount;

	public ShopEntry()
	{
		m_itemTexGBoostStr = string.Empty;
		m_itemDisplayPrice = "...";
		m_itemBuyLimit = -1;
		m_currencyCode = "USD";
		m_currencyAmount = 0;
	}

	public void setIdentifier(string _bundleInd)
	{		
		m_identifier = _bundleInd;
		// The static list is shared by all entries and is not deduplicated here, so assigning the
		// same identifier twice adds it twice.
		m_shopIdentifiers.Add(_bundleInd);
		m_securityCode = Util.getMd5Hash(getInputHashStr());
	}

	public void setCurrencyInfo(string _code, double _amount)
	{
		m_currencyCode = _code;
		m_currencyAmount = _amount;
	}


	public bool verifyIdentifier()
	{
		return Util.verifyMd5Hash(getInputHashStr(), m_securityCode);
	}

	#region property
	public string Indentifier {get{return m_identifier;}}
	
	// Static
	public static List<string> ShopIdentifierList
	{
		get{return m_shopIdentifiers;}
	}
	#endregion

	protected string getInputHashStr ()
	{
		// Integer division truncates, so amounts 4 and 5 both add "2" to the hashed string.
		return m_shopId.ToString() + "|" + m_itemName + "," + m_identifier + ":" + m_itemId.ToString() + "*" + (m_itemAmount / 2).ToString();
	}

	protected static List<string> m_shopIdentifiers = new List<string>();
}
