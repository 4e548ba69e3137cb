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
	#endregion

	#region Public methods
	public MessageAuth()
	{
	}

	/// <summary>
	/// Unless return_hash_only is set, returns the 32-byte HMAC followed by the raw key, so the
	/// length is 32 + key.Length. A null key throws.
	/// </summary>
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
			// Null data is signed as empty input.
			data = new byte[0];
		}

		// Keys over 64 bytes are replaced by their 32-byte SHA-256. Shorter keys are zero-padded
		// to 64 in the pads.
		if(key.Length > BLOCK_SIZE)
		{
			SHA256 hasher = SHA256.Create();
			key = hasher.ComputeHash(key);
			hasher.Clear();
		}

		// Each call uses its own buffers so concurrent calls do not overwrite each other.
		byte[] ipad = new byte[BLOCK_SIZE];
		byte[] opad = new byte[BLOCK_SIZE];
		byte[] inner_hash;
		// 96 bytes: the 64-byte opad followed by the 32-byte inner hash.
		byte[] outer_concat = new byte[(BLOCK_SIZE + OUTPUT_SIZE)];

		// copy our key into the pads, the tail end will remain 0x00
		key.CopyTo(ipad, 0);
		key.CopyTo(opad, 0);

		// XOR the IPAD and OPAD respective bytes.
		for(int i = 0; i < BLOCK_SIZE; i++)
		{
			ipad[i] ^= 0x36;
			opad[i] ^= 0x5c;
		}

		SHA256 isha256 = SHA256.Create();

		// ipad_concat(INPUT)
		byte[] ipad_concat = new byte[ipad.Length + data.Length];
		ipad.CopyTo(ipad_concat, 0);
		// Data starts right after the 64-byte ipad.
		data.CopyTo(ipad_concat, BLOCK_SIZE);

		// compute the inner hash
		inner_hash = isha256.ComputeHash(ipad_concat);

		SHA256 osha256 = SHA256.Create();

		// opad_concat(INPUT)
		opad.CopyTo(outer_concat, 0);
		inner_hash.CopyTo(outer_concat, BLOCK_SIZE);
		
		// compute the outer (final) hash
		byte[] outer_hash = osha256.ComputeHash(outer_concat);
		
		// clean up our crypto objects prior to being garbage collected.
		isha256.Clear();
		osha256.Clear();

		return outer_hash;
	}
	#endregion
}
