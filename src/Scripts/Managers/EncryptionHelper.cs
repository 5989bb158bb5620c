// Cipher of the saved contents files. Members only: no cipher yet, the bytes are kept as they are.
public static class EncryptionHelper
{
	public static byte[] Encrypt(byte[] data)
	{
		return data;
	}

	public static byte[] Decrypt(byte[] data)
	{
		return data;
	}
}
