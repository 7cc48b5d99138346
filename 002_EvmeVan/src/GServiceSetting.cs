public static class GServiceSetting
{
	public const bool isCloudSave = true;
	public const bool isLogging = false;
	public const bool isAutoLogin = true;
	public const bool isCloudSaveEncrypted = true;
	public const bool isAutoRetrieveAchievement = true;
	public const int loginAttempt = 3;
	// base64 of the ISec password (10 chars or more)
	public const string RKey = "RXZtZVZhbkdTZXJ2aWNlIzIwMTQ=";
}
