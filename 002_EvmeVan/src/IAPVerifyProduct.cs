/*
 * Builds a verify result from a parsed JSON dictionary, taking only "transactionId". A missing or
 * non-string value leaves transactionId null.
 */
using System.Collections.Generic;

public class IAPVerifyProduct
{
	public string transactionId;

	public static IAPVerifyProduct productFromJsonObject(Dictionary<string, object> _json)
	{
		IAPVerifyProduct product = new IAPVerifyProduct();
		object id;
		if (_json.TryGetValue("transactionId", out id))
		{
			product.transactionId = id as string;
		}
		return product;
	}
}
