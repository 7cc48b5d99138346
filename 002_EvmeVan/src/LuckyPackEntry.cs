/// <summary>
/// One lucky-pack prize: an item id and how many.
/// </summary>
public struct LuckyPackEntry
{
	public ItemID m_itemId;
	public int m_itemAmount;
}
