/// <summary>
/// One key's change; ToString formats it as "key: old -&gt; new".
/// </summary>
public class iCloudString
{
	public string key;
	public string oldValue;
	public string newValue;

	public override string ToString()
	{
		return key + ": " + oldValue + " -> " + newValue;
	}
}
