// Stand-in for JCloud (jemast's iCloud plug-in): why a cloud key-value change was reported.
public enum JCloudDataChangeReason
{
	JCloudDataServerChange,
	JCloudDataInitialSyncChange,
	JCloudDataQuotaViolationChange,
	JCloudDataAccountChange
}
