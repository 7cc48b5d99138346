/// <summary>
/// A plain record of one hive boost: id, supreme type, texts, calculation numbers and level.
/// </summary>
public struct HiveBoostStruct
{
	public HiveBoostId m_id;
	public bool m_isBoostBelongSupreme;
	public int m_total;
	public SupremeScript.SUPREME_TYPE m_sType;
	public string m_name;
	public string m_description;
	public string m_descVar;
	public int m_baseCalc;
	public int m_calcMul;
	public int m_level;
}
