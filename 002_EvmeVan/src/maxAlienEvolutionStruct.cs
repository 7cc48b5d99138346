/// <summary>
/// Holds a supreme type with its name, description text and an integer counter.
/// </summary>
public struct maxAlienEvolutionStruct
{
	public SupremeScript.SUPREME_TYPE m_alienType;
	public string m_name;
	public string m_description;
	public int m_counter;
}
