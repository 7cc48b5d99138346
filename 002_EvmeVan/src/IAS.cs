/// <summary>
/// Encryption contract, in byte and string forms; the Try methods return success and give the text
/// out.
/// </summary>
public interface IAS
{
	byte[] Encrypt(string data);
	bool TryDecrypt(byte[] cipherBytes, out string outputText);
	string EncryptS(string data);
	bool TryDecryptS(string cipherText, out string outputText);
}
