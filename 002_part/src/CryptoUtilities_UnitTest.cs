/*
 * Checks the CryptoUtilities helpers against fixed expected results: the keyed gc_hash_crypt
 * transform, hex conversion both ways, RC4 over byte arrays and strings, and MD5 digests. Each
 * UnitTestMethod runs on its own and shares no state. The RC4 input comes from a seeded generator,
 * so every run sees the same bytes.
 */
using UnitTest;
using UnityEngine;
using System.Linq;

public class CryptoUtilities_UnitTest : TestCase
{
	#region UnitTest Methods

	[UnitTestMethod]
	public void test_gc_hash_crypt()
	{
		string[] gc_raw_keys = {"a b c d", "1234567", "!@#$%^&"};
		string encrypted = CryptoUtilities.gc_hash_crypt("2B", gc_raw_keys);
		Assert.isEqual("2B70CAAB95DD0", encrypted);

		string decrypted = CryptoUtilities.gc_hash_crypt(encrypted, gc_raw_keys);
		// Feeding the output back in must return that same output unchanged; the test does not
		// expect it to turn back into "2B".
		Assert.isEqual(encrypted, decrypted);
	}

	[UnitTestMethod]
	public void test_hexify()
	{
		string input = "162d774385c9f2133fd41d099355abdd1a6d0eb9d9a9ba69a32237857d9fb6f3";
		byte[] expected = new byte[] { 0x16, 0x2d, 0x77, 0x43, 0x85, 0xc9, 0xf2, 0x13, 0x3f, 0xd4, 0x1d, 0x09, 0x93, 0x55, 0xab, 0xdd, 0x1a, 0x6d, 0x0e, 0xb9, 0xd9, 0xa9, 0xba, 0x69, 0xa3, 0x22, 0x37, 0x85, 0x7d, 0x9f, 0xb6, 0xf3 };

		string hexified = CryptoUtilities.hexify_bytes(expected, true);
		// The comparison ignores case, so it passes whichever letter case hexify_bytes emits.
		Assert.isTrue(string.Equals(input, hexified, System.StringComparison.OrdinalIgnoreCase));

		byte[] dehexified = CryptoUtilities.dehexify_string(input);	// from lowercase hex
		Assert.isTrue(Enumerable.SequenceEqual(expected, dehexified));

		// empty string
		input = string.Empty;
		dehexified = CryptoUtilities.dehexify_string(input);
		// dehexify_string signals bad input by returning null rather than throwing; the same holds
		// for the non-hex and odd-length cases below.
		Assert.isNull(dehexified);

		// non-hex
		input = "gg";
		dehexified = CryptoUtilities.dehexify_string(input);
		Assert.isNull(dehexified);

		// odd numbered chars
		input = "123";
		dehexified = CryptoUtilities.dehexify_string(input);
		Assert.isNull(dehexified);
	}

	[UnitTestMethod]
	public void test_rc4()
	{
		byte[] data = generate_random_test_data(2048);
		byte[] data_2 = new byte[data.Length];
		// The untouched copy is kept so the decrypt call can be run on the same plaintext that was
		// just encrypted.
		System.Array.Copy(data, data_2, data.Length);

		bool encrypt_result = CryptoUtilities.gc_rc4_byte_encrypt(data, "this is a test key");
		Assert.isTrue(encrypt_result);
		Assert.isFalse(Enumerable.SequenceEqual(data, data_2));

		// Decrypting the original plaintext must produce the same bytes that encryption did, so
		// both calls must apply the same in-place keyed transform.
		bool decrypt_result = CryptoUtilities.gc_rc4_byte_decrypt(data_2, "this is a test key");
		Assert.isTrue(decrypt_result);
		Assert.isTrue(Enumerable.SequenceEqual(data, data_2));

		// string example
		string encrypted = CryptoUtilities.gc_rc4_encrypt("this is a test key", "The quick brown fox jumps over the lazy dog.");
		Assert.isFalse(string.IsNullOrEmpty(encrypted));
		Assert.isTrue(encrypted != "The quick brown fox jumps over the lazy dog.");

		string decrypted = CryptoUtilities.gc_rc4_decrypt("this is a test key", encrypted);
		Assert.isFalse(string.IsNullOrEmpty(decrypted));
		Assert.isEqual(decrypted, "The quick brown fox jumps over the lazy dog.");
	}

	[UnitTestMethod]
	public void test_md5()
	{
		// Both MD5 helpers must return null for null input instead of throwing.
		string result = CryptoUtilities.md5_hash(null);
		Assert.isNull(result);
		result = CryptoUtilities.gc_md5(null);
		Assert.isNull(result);

		result = CryptoUtilities.gc_md5(string.Empty);
		// Expected digests are lowercase hex strings 32 characters long.
		Assert.isEqual("d41d8cd98f00b204e9800998ecf8427e", result);

		/* Known cases */
		result = CryptoUtilities.gc_md5("a");
		Assert.isEqual("0cc175b9c0f1b6a831c399e269772661", result);
		
		result = CryptoUtilities.gc_md5("abc");
		Assert.isEqual("900150983cd24fb0d6963f7d28e17f72", result);

		result = CryptoUtilities.gc_md5("message digest");
		Assert.isEqual("f96b697d7cb7938d525a2f31aaf161d0", result);

		result = CryptoUtilities.gc_md5("abcdefghijklmnopqrstuvwxyz");
		Assert.isEqual("c3fcd3d76192e4007dfb496cca67e13b", result);

		result = CryptoUtilities.gc_md5("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789");
		Assert.isEqual("d174ab98d277d9f5a5611c2c9f419d9f", result);

		result = CryptoUtilities.gc_md5("12345678901234567890123456789012345678901234567890123456789012345678901234567890");
		Assert.isEqual("57edf4a22be3c955ac49da2e2107b67a", result);
	}
	#endregion // UnitTest Methods

	#region Utility methods
	private static byte[] generate_random_test_data(int data_length = 2048)
	{
		// The fixed seed of 0 makes the data the same on every run, so a failure can be
		// reproduced.
		System.Random rnd = new System.Random(0);
		byte[] data = new byte[data_length];
		rnd.NextBytes(data);

		return data;
	}
	#endregion // Utility Methods
}
