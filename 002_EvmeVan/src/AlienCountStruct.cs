/// <summary>
/// Holds an amount (m_Amount) for one tile type (m_alienType).
/// </summary>
public struct AlienCountStruct
{
	public TileScript.CELL_TYPE m_alienType;
	public int m_Amount;
}
