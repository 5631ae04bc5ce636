using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zallelia.Mynos.Util
{
	/// <summary>
	/// The format of the game's .myn files: the UTF-8 text of the same file, AES-encrypted with the engine's key.
	/// </summary>
	public static class Encryption
	{
		private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Zallelia.Mynos"));
		private static readonly byte[] IV = MD5.HashData(Encoding.UTF8.GetBytes("Zallelia.Mynos"));

		public static byte[] Encrypt(string text)
		{
			// Runs AES in CBC mode with the default PKCS7 padding and one fixed IV, so data is
			// read back only with this same key and IV.
			using (Aes aes = Create())
			{
				return aes.EncryptCbc(Encoding.UTF8.GetBytes(text), IV);
			}
		}

		public static string Decrypt(byte[] data)
		{
			using (Aes aes = Create())
			{
				return Encoding.UTF8.GetString(aes.DecryptCbc(data, IV));
			}
		}

		/// <summary>
		/// Disposes the caller's stream. The result is a new stream at position 0 that holds the
		/// decrypted text as UTF-8 bytes.
		/// </summary>
		public static Stream Decrypt(Stream stream)
		{
			using (var buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				stream.Dispose();
				return new MemoryStream(Encoding.UTF8.GetBytes(Decrypt(buffer.ToArray())));
			}
		}

		private static Aes Create()
		{
			Aes aes = Aes.Create();
			aes.Key = Key;
			return aes;
		}
	}
}
