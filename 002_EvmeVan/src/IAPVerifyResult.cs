// one entry of the verify server's JSON answer: field names are its keys
public class IAPVerifyResult
{
	/// <summary>
	/// The server's result must fit an IAPCode value to be read.
	/// </summary>
	public IAPCode result;
	public string productId;
	public object product;
}
