/// <summary>
/// Bundles an item's id, amount, limit, use cost, name, texture and cell type.
/// </summary>
public struct ItemStruct
{
	public ItemID m_itemId;
	public int m_itemAmount;
	public int m_itemLimit;
	public int m_useCost;
	public string m_itemName;
	public int m_itemNameId;
	public string m_itemTex;
	public TileScript.CELL_TYPE m_itemType;
}
