/// <summary>
/// Carries one change reason together with the array of changed key values.
/// </summary>
public class iCloudDataChanged
{
	public JCloudDataChangeReason Reason;
	public iCloudString[] ChangedValues;
}
