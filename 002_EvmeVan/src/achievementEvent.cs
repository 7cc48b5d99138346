/// <summary>
/// Plain value holder: an event id string, an integer total and a reported flag.
/// </summary>
public struct achievementEvent
{
	public string m_achievementEventId;
	public int m_achvTotal;
	public bool m_isReported;
}
