/*
 * Encrypts strings with 128-bit AES in CBC mode under a key derived from the password, and
 * decrypts them back. Encrypt returns a fresh 16-byte IV followed by the ciphertext; TryDecrypt
 * reads that IV back to rebuild the same key. EncryptS and TryDecryptS carry the same bytes as
 * Base64 text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class ISec : IAS
{
	private const int Iterations = 1000;
	private readonly string salt = "00000000-0000-0000-0000-000000000000";
	private AesManaged mAes;
	private string mPassword;
	
	/// <summary>
	/// The password needs at least ten characters, or the Substring calls throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public ISec(string password)
	{
		mAes = new AesManaged();
		mAes.BlockSize = 128;
		mAes.KeySize = 128;
		mAes.Mode = CipherMode.CBC;
		
		StringBuilder sb = new StringBuilder();
		sb.Append(password.Substring(0, 3));
		sb.Append(salt.Substring(2, 2));
		sb.Append(password.Substring(4, 6));
		sb.Append(salt.Substring(8, 3));
		
		mPassword = password;
	}
	
	public byte[] Encrypt(string data)
	{
		if (data == null)
			throw new ArgumentNullException("data");
		
		mAes.GenerateIV();
		// PBKDF2 over the password with the new IV as salt (1000 rounds, 16 bytes) gives each
		// message its own key, which decryption can rebuild from the stored IV.
		Rfc2898DeriveBytes pwDeri = new Rfc2898DeriveBytes(mPassword, mAes.IV, Iterations);
		byte[] key = pwDeri.GetBytes(16);

		using (MemoryStream msOutput = new MemoryStream())
		{
			using (CryptoStream cs = new CryptoStream(msOutput, mAes.CreateEncryptor(key, mAes.IV), CryptoStreamMode.Write))
			{
				// The IV is written straight to the output, not through the cipher, so it stays
				// readable as the first 16 bytes.
				msOutput.Write(mAes.IV, 0, mAes.IV.Length);
				
				byte[] rawText = Encoding.UTF8.GetBytes(data);
				cs.Write(rawText, 0, rawText.Length);
				// FlushFinalBlock writes the padded last block, which ToArray must include.
				cs.FlushFinalBlock();
				
				return msOutput.ToArray();
			}
		}
	}

	/// <summary>
	/// decrypt
	/// </summary>
	/// <returns><c>true</c>, if decrypt was successful, <c>false</c> otherwise.</returns>
	/// <param name="cipherBytes">Cipherbytes.</param>
	/// <param name="outputText">Outputdetxt.</param>
	public bool TryDecrypt(byte[] cipherBytes, out string outputText)
	{
		if (cipherBytes == null)
		{
			outputText = string.Empty;
			return false;
		}

		try
		{
			using (MemoryStream msInput = new MemoryStream(cipherBytes))
			{
				// The first 16 bytes are the IV written by Encrypt; the rest is ciphertext.
				byte[] iv = new byte[16];
				msInput.Read(iv, 0, iv.Length);
				
				Rfc2898DeriveBytes pwDeri = new Rfc2898DeriveBytes(mPassword, iv, Iterations);
				byte[] key = pwDeri.GetBytes(16);
				
				using (CryptoStream cs = new CryptoStream(msInput, mAes.CreateDecryptor(key, iv), CryptoStreamMode.Read))
				{
					using (StreamReader sw = new StreamReader(cs))
					{
						outputText = sw.ReadToEnd();
						return true;
					}
				}
			}
		}
		catch (Exception e)
		{
			// A wrong password or damaged data usually ends here as a padding or format error,
			// which is reported as false with empty text.
			Console.WriteLine("TryDecrypt Fail: " + e.Message);
			
			outputText = string.Empty;
			return false;
		}
	}
	
	public string EncryptS(string data)
	{
		if (data == null)
			throw new ArgumentNullException("data");
		
		return Convert.ToBase64String(Encrypt(data));
	}

	/// <summary>
	/// decrypt2s the specified cipherText and outputText.
	/// </summary>
	/// <param name="cipherText">Cipher text.</param>
	/// <param name="outputText">Output text.</param>
	public bool TryDecryptS(string cipherText, out string outputText)
	{
		if (string.IsNullOrEmpty(cipherText))
		{
			outputText = string.Empty;
			return false;
		}
		
		try
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			return TryDecrypt(cipherBytes, out outputText);
		}
		catch (Exception e)
		{
			Console.WriteLine("TryDecryptS Fail: " + e.Message);
			
			outputText = string.Empty;
			return false;
		}
	}
}
