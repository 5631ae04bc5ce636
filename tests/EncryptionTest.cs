/*
 * Round-trips a fixed string through Encryption.Encrypt and Decrypt and expects the original text
 * back unchanged.
 */
using SharpUnit;

using Zallelia.Mynos.Util;

namespace Zallelia.Mynos.Tests
{
	public class EncryptionTest : TestCase
	{
		public EncryptionTest()
		{
		}

		[UnitTest]
		public void TestEncryption()
		{	
			var text = "This is a test message.";
			
			var encrypted = Encryption.Encrypt(text);
			var decrypted = Encryption.Decrypt(encrypted);
			
			Assert.Equal(text, decrypted);
		}

	}
}
