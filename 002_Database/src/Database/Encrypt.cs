/*
 * Encrypts and decrypts strings with AES. The key and the IV are both derived by PBKDF2
 * (Rfc2898DeriveBytes, 1000 iterations) from a fixed pass phrase and salt. Every call therefore
 * uses the same key and IV, and equal texts give equal Base64 ciphertext.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

// Symmetric cipher for the values kept in hd_valid (f2 expiry date, f3 status); DecryptString reverses EncryptString.
public static class Encrypt
{
	private static readonly byte[] salt = Encoding.ASCII.GetBytes("Brinovel.hd_valid");
	private const string pass_phrase = "mohaseb-hd-valid";

	private static SymmetricAlgorithm create()
	{
		Aes aes = Aes.Create();
		// The first 32 derived bytes become the key and the next 16 the IV; swapping the two calls
		// would change both values and make older ciphertext unreadable.
		Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(pass_phrase, salt, 1000);
		aes.Key = key.GetBytes(32);
		aes.IV = key.GetBytes(16);
		return aes;
	}

	public static string EncryptString(string text)
	{
		using (SymmetricAlgorithm aes = create())
		{
			// A null text is encrypted as an empty one.
			byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
			byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			return Convert.ToBase64String(cipher);
		}
	}

	/// <summary>
	/// Any failure, such as bad Base64 or a wrong padding block, returns ""; so do null and empty
	/// input.
	/// </summary>
	public static string DecryptString(string text)
	{
		try
		{
			using (SymmetricAlgorithm aes = create())
			{
				byte[] cipher = Convert.FromBase64String(text ?? "");
				return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}
		catch (Exception)
		{
			return "";
		}
	}
}
