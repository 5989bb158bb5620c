using System.IO;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

// Cipher of the saved contents files: AES (CBC, PKCS7) keyed by this device; a random IV leads each file.
public static class EncryptionHelper
{
	private static byte[] Key
	{
		get { return SHA256.HashData(Encoding.UTF8.GetBytes("Contents|" + SystemInfo.deviceUniqueIdentifier)); }
	}

	public static byte[] Encrypt(byte[] data)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			aes.GenerateIV();
			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(aes.IV, 0, aes.IV.Length);
				byte[] cipher = aes.EncryptCbc(data, aes.IV);
				ms.Write(cipher, 0, cipher.Length);
				return ms.ToArray();
			}
		}
	}

	// Throws CryptographicException when the data is no file encrypted on this device.
	public static byte[] Decrypt(byte[] data)
	{
		if (data.Length < 32)
		{
			throw new CryptographicException("Contents file too short");
		}
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			return aes.DecryptCbc(new System.ReadOnlySpan<byte>(data, 16, data.Length - 16), new System.ReadOnlySpan<byte>(data, 0, 16));
		}
	}
}
