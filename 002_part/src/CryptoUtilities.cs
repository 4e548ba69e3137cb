using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hashing, hex text, the RC4 stream cipher and RSA key helpers.
/// </summary>
public static class CryptoUtilities
{
	private const string HEX_UPPER = "0123456789ABCDEF";
	private const string HEX_LOWER = "0123456789abcdef";
	private const int HASH_CRYPT_SALT_LENGTH = 2;
	private const int HASH_CRYPT_HASH_LENGTH = 11;

	/// <summary>
	/// Lowercase hex MD5 of the bytes, or null for null.
	/// </summary>
	public static string md5_hash(byte[] data)
	{
		if(data == null)
		{
			return null;
		}

		using(MD5 md5 = MD5.Create())
		{
			return hexify_bytes(md5.ComputeHash(data), false);
		}
	}

	/// <summary>
	/// Lowercase hex MD5 of the UTF-8 text, or null for null.
	/// </summary>
	public static string gc_md5(string text)
	{
		return (text == null) ? null : md5_hash(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>
	/// Salted one-way hash in the manner of crypt(): the first two characters of the input are
	/// the salt and the result is the salt followed by 11 hex digits hashed from salt and keys.
	/// Passing a result back in gives the same result, so a stored value can be checked by
	/// hashing it again.
	/// </summary>
	public static string gc_hash_crypt(string input, string[] keys)
	{
		if(string.IsNullOrEmpty(input) || input.Length < HASH_CRYPT_SALT_LENGTH || keys == null)
		{
			return null;
		}

		string salt = input.Substring(0, HASH_CRYPT_SALT_LENGTH);
		string hash = gc_md5(salt + string.Join(string.Empty, keys));
		return salt + hash.Substring(0, HASH_CRYPT_HASH_LENGTH).ToUpperInvariant();
	}

	public static string hexify_bytes(byte[] bytes, bool uppercase_6AF)
	{
		if(bytes == null)
		{
			return null;
		}

		string digits = uppercase_6AF ? HEX_UPPER : HEX_LOWER;
		StringBuilder builder = new StringBuilder(bytes.Length * 2);

		foreach(byte b in bytes)
		{
			builder.Append(digits[b >> 4]);
			builder.Append(digits[b & 0x0F]);
		}

		return builder.ToString();
	}

	/// <summary>
	/// Bytes of a hex string in either case; null when it is empty, of odd length or not hex.
	/// </summary>
	public static byte[] dehexify_string(string hex)
	{
		if(string.IsNullOrEmpty(hex) || hex.Length % 2 != 0)
		{
			return null;
		}

		byte[] bytes = new byte[hex.Length / 2];

		for(int i = 0; i < bytes.Length; i++)
		{
			int high = hex_digit_value(hex[i * 2]);
			int low = hex_digit_value(hex[i * 2 + 1]);

			if(high < 0 || low < 0)
			{
				return null;
			}

			bytes[i] = (byte)((high << 4) | low);
		}

		return bytes;
	}

	/// <summary>
	/// Encrypts the bytes in place with RC4 under the UTF-8 key; false when there is nothing to do.
	/// </summary>
	public static bool gc_rc4_byte_encrypt(byte[] data, string key)
	{
		if(data == null || data.Length == 0 || string.IsNullOrEmpty(key))
		{
			return false;
		}

		rc4(data, Encoding.UTF8.GetBytes(key));
		return true;
	}

	/// <summary>
	/// RC4 is symmetric: decrypting runs the same key stream over the bytes again.
	/// </summary>
	public static bool gc_rc4_byte_decrypt(byte[] data, string key)
	{
		return gc_rc4_byte_encrypt(data, key);
	}

	/// <summary>
	/// The UTF-8 text encrypted with RC4, as lowercase hex; null when it cannot be encrypted.
	/// </summary>
	public static string gc_rc4_encrypt(string key, string text)
	{
		if(text == null)
		{
			return null;
		}

		byte[] data = Encoding.UTF8.GetBytes(text);
		return gc_rc4_byte_encrypt(data, key) ? hexify_bytes(data, false) : null;
	}

	/// <summary>
	/// The text back from gc_rc4_encrypt's hex; null when it is not such text.
	/// </summary>
	public static string gc_rc4_decrypt(string key, string encrypted_hex)
	{
		byte[] data = dehexify_string(encrypted_hex);

		if(data == null || !gc_rc4_byte_decrypt(data, key))
		{
			return null;
		}

		return Encoding.UTF8.GetString(data);
	}

	public static RSACryptoServiceProvider create_rsa_keypair(int key_size)
	{
		return new RSACryptoServiceProvider(key_size);
	}

	/// <summary>
	/// An RSA holding only the public key given as base 64 modulus and exponent; null when they
	/// cannot be read.
	/// </summary>
	public static RSACryptoServiceProvider create_rsa_from_public_key(string base64_modulus, string base64_exponent)
	{
		try
		{
			RSAParameters parameters = new RSAParameters();
			parameters.Modulus = Convert.FromBase64String(base64_modulus);
			parameters.Exponent = Convert.FromBase64String(base64_exponent);

			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
			rsa.ImportParameters(parameters);
			return rsa;
		}
		catch(Exception)
		{
			return null;
		}
	}

	public static RSAParameters? export_rsa_key_to_parameters(RSACryptoServiceProvider rsa, bool include_private_parameters)
	{
		if(rsa == null)
		{
			return null;
		}

		try
		{
			return rsa.ExportParameters(include_private_parameters);
		}
		catch(CryptographicException)
		{
			return null;
		}
	}

	private static void rc4(byte[] data, byte[] key)
	{
		byte[] s = new byte[256];

		for(int i = 0; i < 256; i++)
		{
			s[i] = (byte)i;
		}

		for(int i = 0, j = 0; i < 256; i++)
		{
			j = (j + s[i] + key[i % key.Length]) & 0xFF;
			swap(s, i, j);
		}

		for(int n = 0, i = 0, j = 0; n < data.Length; n++)
		{
			i = (i + 1) & 0xFF;
			j = (j + s[i]) & 0xFF;
			swap(s, i, j);
			data[n] ^= s[(s[i] + s[j]) & 0xFF];
		}
	}

	private static void swap(byte[] s, int i, int j)
	{
		byte temp = s[i];
		s[i] = s[j];
		s[j] = temp;
	}

	private static int hex_digit_value(char c)
	{
		if(c >= '0' && c <= '9') return c - '0';
		if(c >= 'a' && c <= 'f') return c - 'a' + 10;
		if(c >= 'A' && c <= 'F') return c - 'A' + 10;
		return -1;
	}
}
