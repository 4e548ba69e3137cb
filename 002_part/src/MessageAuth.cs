using System;
using System.IO;
using System.Security.Cryptography;

/*
 HMAC:
	Definition: hash-raw(concat(AC1, AC2))
	Deconstruction:
		AC1 = KEY XOR OPAD, OPAD = repeated 0x5C
		AC2 = hash-raw(concat(KEY XOR IPAD, INPUT))
		IPAD = repeated 0x36
	Key:
		with key larger than blocksize, we us the hash value of the key instead
 */
public class MessageAuth
{
	#region Static Members
	private const int BLOCK_SIZE = 64;
	private const int OUTPUT_SIZE = 32;

	/// <summary>
	/// Cached key padded to block size, with the IPAD byte value applied
	/// </summary>
	private static byte[] s_ipad = new byte[BLOCK_SIZE];

	/// <summary>
	/// Cached key padded to block size, with the OPAD byte value applied
	/// </summary>
	private static byte[] s_opad = new byte[BLOCK_SIZE];

	/// <summary>
	/// Cached temp buffer data used in the various transformation steps
	/// </summary>
	private static byte[] s_inner_hash = new byte[OUTPUT_SIZE];
	private static byte[] s_outer_concat = new byte[(BLOCK_SIZE + OUTPUT_SIZE)];
	#endregion

	#region Public methods
	public MessageAuth()
	{
	}

	public static byte[] sign(byte[] data, byte[] key, bool return_hash_only = false)
	{
		// If we only need the hash value there is no reason to concat it with the key too.
		if(return_hash_only)
		{
			return hmac_sha256(data, key);
		}
		
		byte[] hash_result = new byte[OUTPUT_SIZE + key.Length];

		byte[] hmac_result = hmac_sha256(data, key);
		hmac_result.CopyTo(hash_result, 0);
		key.CopyTo(hash_result, hmac_result.Length);

		return hash_result;
	}

	public static byte[] hmac_sha256(byte[] data, byte[] key)
	{
		if(data == null)
		{
			data = new byte[0];
		}

		if(key.Length > BLOCK_SIZE)
		{
			SHA256 hasher = SHA256.Create();
			key = hasher.ComputeHash(key);
			hasher.Clear();
		}

		// Instead of creating new arrays for each call, we simply clear out our cached ones.
		Array.Clear(s_ipad, 0, BLOCK_SIZE);
		Array.Clear(s_opad, 0, BLOCK_SIZE);

		// copy our key into the cache, the tail end will remain 0x00
		key.CopyTo(s_ipad, 0);
		key.CopyTo(s_opad, 0);

		// XOR the IPAD and OPAD respective bytes.
		for(int i = 0; i < BLOCK_SIZE; i++)
		{
			s_ipad[i] ^= 0x36;
			s_opad[i] ^= 0x5c;
		}

		SHA256 isha256 = SHA256.Create();

		// ipad_concat(INPUT)
		byte[] ipad_concat = new byte[s_ipad.Length + data.Length];
		s_ipad.CopyTo(ipad_concat, 0);
		data.CopyTo(ipad_concat, BLOCK_SIZE);

		// compute the inner hash
		s_inner_hash = isha256.ComputeHash(ipad_concat);

		SHA256 osha256 = SHA256.Create();

		// opad_concat(INPUT)
		s_opad.CopyTo(s_outer_concat, 0);
		s_inner_hash.CopyTo(s_outer_concat, BLOCK_SIZE);
		
		// compute the outer (final) hash
		byte[] outer_hash = osha256.ComputeHash(s_outer_concat);
		
		// clean up our crypto objects prior to being garbage collected.
		isha256.Clear();
		osha256.Clear();

		return outer_hash;
	}
	#endregion
}
