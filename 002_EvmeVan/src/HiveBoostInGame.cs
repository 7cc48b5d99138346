/// <summary>
/// In-game values of one hive boost; PlayerInGameState adds m_intVar1 as starting score for two
/// boosts.
/// </summary>
public struct HiveBoostInGame
{
	public int m_intVar1;
	public int m_intVar2;
	public float m_floatVar1;
}
