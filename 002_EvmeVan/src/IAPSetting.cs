public static class IAPSetting
{
	public const bool isLogging = false;
	public const bool isUseVerification = true;
	// base64 of the ISec password shared with the verify server; GPublicKey is its EncryptS of the Google Play key
	public const string RKey = "RXZtZVZhbklBUFZlcmlmeSMyMDE0";
	public const string GPublicKey = "zl67VAPazViyxHM2W7e2iQUGCvD7ZM/vKuX+oI4MlDi//kfAFxZptxh9yEttIZX7v77i/pzpTB8B+ruG4y+oCONI3cTfWauuLUPEH1jXazgnDebNjpMguTnHvRRjpqf+";
	// no verify server runs here: purchases take the server-down path
	public const string verifyURL = "http://127.0.0.1:8787/verify";
}
