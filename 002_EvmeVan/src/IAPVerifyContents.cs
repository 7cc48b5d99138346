using System;

// the body posted to the verify server: field names are its keys
[Serializable]
public class IAPVerifyContents
{
	public string userid;
	public string os;
	public bool restore;
	public string[] contents;
}
