/// <summary>
/// Holds only an empty nested FontDict class.
/// </summary>
public class FontSettings
{
	public class FontDict
	{
	}
}
