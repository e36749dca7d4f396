/*
 * Encrypt turns an object into JsonHelper JSON, then UTF-8 bytes, then AES-CBC ciphertext, then
 * base64 text. Decrypt runs the same steps backwards and fills an existing object rather than
 * creating one. Both use one fixed key and IV, each built by hashing a constant string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public interface IDataController
{
	string key { get; }

	void Save();

	bool Load();
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class NoSerializeAttribute : Attribute
{
}

/// <summary>
/// A data controller's saved form: its json (JsonHelper) encrypted with AES. Decrypt fills the given object again.
/// </summary>
public static class AesEncrypt
{
	/// <summary>
	/// SHA-256 yields 32 bytes, which is an AES-256 key; MD5 yields 16 bytes, the block size that
	/// CBC needs for its IV.
	/// </summary>
	private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("PlayerDataControllerBase"));
	private static readonly byte[] IV = MD5.HashData(Encoding.UTF8.GetBytes("AesEncrypt"));

	public static string Encrypt(object data)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			byte[] plain = Encoding.UTF8.GetBytes(data.ToJson());
			return Convert.ToBase64String(aes.EncryptCbc(plain, IV));
		}
	}

	public static void Decrypt(string data, object target)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			byte[] plain = aes.DecryptCbc(Convert.FromBase64String(data), IV);
			Encoding.UTF8.GetString(plain).FromJsonOverwrite(target);
		}
	}
}
