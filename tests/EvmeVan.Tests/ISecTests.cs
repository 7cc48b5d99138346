/*
 * Checks that ISec encryption changes the text, decrypts back only with the same password, and
 * refuses an empty cipher.
 */
using Xunit;

public class ISecTests
{
	[Fact]
	public void encryptedTextDecryptsBackOnlyWithTheSamePassword()
	{
		IAS sec = new ISec("evmevan-secret-key");
		string cipher = sec.EncryptS("GOLD:1200,FRUIT:3");

		Assert.NotEqual("GOLD:1200,FRUIT:3", cipher);
		Assert.True(sec.TryDecryptS(cipher, out string plain));
		Assert.Equal("GOLD:1200,FRUIT:3", plain);

		IAS other = new ISec("another-password-0");
		Assert.False(other.TryDecryptS(cipher, out string wrong) && wrong == "GOLD:1200,FRUIT:3");
		Assert.False(sec.TryDecryptS(string.Empty, out _));
	}
}
