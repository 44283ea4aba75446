using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Password based encryption of small text files. The text is sealed with AES-GCM under a key
/// derived from the password and a random salt (PBKDF2); the result is base64 of
/// salt(16) + nonce(12) + tag(16) + cipher text.
/// </summary>
public static class IcCryptoUtils
{
	private const int KeyIterations = 10000;

	public static string EncryptString(string pPlainText, string pPassword)
	{
		byte[] lSalt = RandomNumberGenerator.GetBytes(16);
		byte[] lNonce = RandomNumberGenerator.GetBytes(12);
		byte[] lPlain = Encoding.UTF8.GetBytes(pPlainText);
		byte[] lCipher = new byte[lPlain.Length];
		byte[] lTag = new byte[16];
		using (AesGcm lAes = new AesGcm(DeriveKey(pPassword, lSalt), 16))
		{
			lAes.Encrypt(lNonce, lPlain, lCipher, lTag);
		}
		return Convert.ToBase64String(lSalt.Concat(lNonce).Concat(lTag).Concat(lCipher).ToArray());
	}

	/// <summary>
	/// Null when the text is not ours or the password is wrong.
	/// </summary>
	public static string DecryptString(string pCipherText, string pPassword)
	{
		try
		{
			byte[] lData = Convert.FromBase64String(pCipherText);
			byte[] lPlain = new byte[lData.Length - 44];
			using (AesGcm lAes = new AesGcm(DeriveKey(pPassword, lData[..16]), 16))
			{
				lAes.Decrypt(lData[16..28], lData[44..], lData[28..44], lPlain);
			}
			return Encoding.UTF8.GetString(lPlain);
		}
		catch (Exception)
		{
			return null;
		}
	}

	private static byte[] DeriveKey(string pPassword, byte[] pSalt)
	{
		return Rfc2898DeriveBytes.Pbkdf2(pPassword, pSalt, KeyIterations, HashAlgorithmName.SHA256, 32);
	}
}
