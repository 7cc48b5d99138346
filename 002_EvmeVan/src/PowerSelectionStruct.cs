/// <summary>
/// One power-up's display text, icon, price and kind, keyed by m_id.
/// </summary>
public struct PowerSelectionStruct
{
	public PowerSelection m_id;
	public string m_powerName;
	public string m_powerTexStr;
	public string m_powerDesc;
	public int m_priceAmount;
	public bool m_isActivePower;
}
