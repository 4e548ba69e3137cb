/*
 * Checks MessageAuth.hmac_sha256 against fixed hex digests. One test runs a set of UTF-8 strings
 * under one key, and the other runs HMAC-SHA-256 vectors given as hex bytes. Each case computes a
 * MAC, renders it with CryptoUtilities.hexify_bytes in lowercase and compares it as a string with
 * the expected digest. A change in either helper's output format therefore fails every case.
 */
using UnityEngine;
using UnitTest;
using System.Linq;

public class MessageAuth_UnitTest : TestCase {

	public MessageAuth_UnitTest() : base() {
	}


	[UnitTestMethod]
	public void test_hmac() {
		// Inputs range from null and empty up to a JSON text with quotes, spaces and punctuation,
		// so encoding and length handling are both exercised.
		string[] msgs = {
			null,
			"", "a", "Hi",
			"Hello There!",
			"Peter Piper picked a peck of pickled peppers",
			"756014",
			@"{""images"" : [    {      ""filename"" : ""Icon.png"",      ""idiom"" : ""iphone"",      ""scale"" : ""1x"",      ""size"" : ""57x57""    },    {      ""filename"" : ""Icon@2x.png"",      ""idiom"" : ""iphone"",      ""scale"" : ""2x"",      ""size"" : ""57x57""    }  ],  ""info"" : {    ""author"" : ""xcode"",    ""version"" : 1  },  ""properties"" : {    ""pre-rendered"" : false  }}", // a small json object
		};
		// Paired by index with msgs, so both arrays must keep the same order and length; if this
		// array were shorter, the loop would throw instead of failing an assertion. The first two
		// digests are identical, which pins that a null message must give the same MAC as an empty
		// one.
		string[] goldens = {
			"a9ed99094af3fa177a8234fc7657e5a74e19ef6794f84efa05e3a18addb90088",
			"a9ed99094af3fa177a8234fc7657e5a74e19ef6794f84efa05e3a18addb90088",
			"54f816deabdb586f7925a714bf978324c23e717779b2871daec8e693098a37c0",
			"3e0d36566a46bcef55b896d2ff59f0b819c34f131ee3e54629a5134508600dc7",
			"1b7ea56d415393df143321023be94770905c36f113a5a990b92d389bd28b126f",
			"75c8092457e2d3fcc7be4a78cff4f488f241ed32a1288a01fed2c021984e4a2c",
			"5cbf9b258d89f76af43a1f7b1ef86cbce31e065624a9c0332ee28cb2ab1ab7ec",
			"ae532014d16b59730e184bf869d088bd04758a97e817a3272eb8ffd559e3f9d9",
			};

		// Every digest above depends on these exact key bytes, so changing this text means
		// recomputing all eight goldens.
		byte[] key = System.Text.UTF8Encoding.UTF8.GetBytes("YOUR_HMAC_KEY");
		for (int q = 0; (q < msgs.Length); q++) {
			// Null stays null rather than becoming an empty array, so the null case tests how
			// hmac_sha256 itself handles a missing message.
			byte[] msg = ((msgs[q] == null) ? null : System.Text.UTF8Encoding.UTF8.GetBytes(msgs[q]));
			// The message comes first and the key second; swapping them would produce different
			// digests.
			byte[] mac = MessageAuth.hmac_sha256(msg, key);
			// Lowercase is required because the goldens are stored in lowercase and compared as
			// plain strings.
			string smac = CryptoUtilities.hexify_bytes(mac, uppercase_6AF: false);
			Assert.isEqual(goldens[q], smac);
		}
	}

	// http://tools.ietf.org/html/rfc4231
	[UnitTestMethod]
	public void test_hmac_rfc_4231() {
		// Declared once and reassigned by each vector block below, so a new block must set key,
		// msg, mac and golden itself or it will reuse the previous block's values.
		byte[] key;
		byte[] msg;
		byte[] mac;
		string smac;
		string golden;


		// Inputs are decoded from hex so arbitrary bytes can be used; this 20-byte key is shorter
		// than the 64-byte SHA-256 block, so HMAC zero-pads it.
		key = CryptoUtilities.dehexify_string("0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b");
		msg = CryptoUtilities.dehexify_string("4869205468657265");
		mac = MessageAuth.hmac_sha256(msg, key);
		smac = CryptoUtilities.hexify_bytes(mac, uppercase_6AF: false);
		golden = "b0344c61d8db38535ca8afceaf0bf12b881dc200c9833da726e9376c2e32cff7";
		Assert.isEqual(golden, smac);

		// A 4-byte key, checking that a key much shorter than the 32-byte digest is still
		// accepted.
		key = CryptoUtilities.dehexify_string("4a656665");
		msg = CryptoUtilities.dehexify_string("7768617420646f2079612077616e7420666f72206e6f7468696e673f");
		mac = MessageAuth.hmac_sha256(msg, key);
		smac = CryptoUtilities.hexify_bytes(mac, uppercase_6AF: false);
		golden = "5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843";
		Assert.isEqual(golden, smac);

		// A 20-byte key with a 50-byte message of one repeated byte, so the message is longer than
		// the key.
		key = CryptoUtilities.dehexify_string("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
		msg = CryptoUtilities.dehexify_string("dddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddd");
		mac = MessageAuth.hmac_sha256(msg, key);
		smac = CryptoUtilities.hexify_bytes(mac, uppercase_6AF: false);
		golden = "773ea91e36800e46854db8ebd09181a72959098b3ef8c122d9635514ced565fe";
		Assert.isEqual(golden, smac);

		// A 25-byte key of ascending values from 0x01 to 0x19, paired with a 50-byte repeated
		// message.
		key = CryptoUtilities.dehexify_string("0102030405060708090a0b0c0d0e0f10111213141516171819");
		msg = CryptoUtilities.dehexify_string("cdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcd");
		mac = MessageAuth.hmac_sha256(msg, key);
		smac = CryptoUtilities.hexify_bytes(mac, uppercase_6AF: false);
		golden = "82558a389a443c0ea4cc819899f2083a85f0faa3e578f8077a2e3ff46729665b";
		Assert.isEqual(golden, smac);

		// Truncation case: the full MAC is computed, and only a prefix of it is compared.
		key = CryptoUtilities.dehexify_string("0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c");
		msg = CryptoUtilities.dehexify_string("546573742057697468205472756e636174696f6e");
		mac = MessageAuth.hmac_sha256(msg, key);
		// Keeps the first 16 bytes, so the expected string is 32 hex characters; Take comes from
		// System.Linq.
		mac = mac.Take(16).ToArray();
		smac = CryptoUtilities.hexify_bytes(mac, uppercase_6AF: false);
		golden = "a3b6167473100ee06e0c796c2955552b";
		Assert.isEqual(golden, smac);

		// This key is longer than the 64-byte SHA-256 block, so HMAC must hash it down to 32 bytes
		// before use. An implementation that only padded or cut keys would fail this case.
		key = CryptoUtilities.dehexify_string("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
		msg = CryptoUtilities.dehexify_string("54657374205573696e67204c6172676572205468616e20426c6f636b2d53697a65204b6579202d2048617368204b6579204669727374");
		mac = MessageAuth.hmac_sha256(msg, key);
		smac = CryptoUtilities.hexify_bytes(mac, uppercase_6AF: false);
		golden = "60e431591ee0b67f0d8a26aacbf5b77f8e0bc6213728c5140546040f0ee37f54";
		Assert.isEqual(golden, smac);
	}

}

/*
RFC 4231 Identifiers for HMAC-SHA-256, HMAC-SHA-384, and HMAC-SHA-512

4.4.  Test Vector #1

   Name:       HmacSha256(key, data)
   key         = 0x0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b
   data        = 0x4869205468657265
   MAC_256(key, data) =
                 b0344c61d8db38535ca8afceaf0bf12b
                 881dc200c9833da726e9376c2e32cff7
   MAC_384(key, data) =
                 afd03944d84895626b0825f4ab46907f
                 15f9dadbe4101ec682aa034c7cebc59c
                 faea9ea9076ede7f4af152e8b2fa9cb6
   MAC_512(key, data) =
                 87aa7cdea5ef619d4ff0b4241a1d6cb0
                 2379f4e2ce4ec2787ad0b30545e17cde
                 daa833b7d6b8a702038b274eaea3f4e4
                 be9d914eeb61f1702e696c203a126854

4.5.  Test Vector #2

      Name:       HmacSha256(key, data)
      key         = 0x4a656665 ("Jefe")
      data        = 0x7768617420646f2079612077616e74
                   20666f72206e6f7468696e673f
                  ("what do ya want for nothing?")
      MAC_256(key, data) =
                 5bdcc146bf60754e6a042426089575c7
                 5a003f089d2739839dec58b964ec3843
      MAC_384(key, data) =
                 af45d2e376484031617f78d2b58a6b1b
                 9c7ef464f5a01b47e42ec3736322445e
                 8e2240ca5e69e2c78b3239ecfab21649
      MAC_512(key, data) =
                 164b7a7bfcf819e2e395fbe73b56e0a3
                 87bd64222e831fd610270cd7ea250554
                 9758bf75c05a994a6d034f65f8f0e6fd
                 caeab1a34d4a6b4b636e070a38bce737

4.6.  Test Vector #3

   Name:       HmacSha256(key, data)
   key         = 0xaaaa...aa (0xaa repeated 20 times)
   data        = 0xdddd...dd (0xdd repeated 50 times)
   MAC_256(key, data) =
                 773ea91e36800e46854db8ebd09181a7
                 2959098b3ef8c122d9635514ced565fe
   MAC_384(key, data) =
                 88062608d3e6ad8a0aa2ace014c8a86f
                 0aa635d947ac9febe83ef4e55966144b
                 2a5ab39dc13814b94e3ab6e101a34f27
   MAC_512(key, data) =
                 fa73b0089d56a284efb0f0756c890be9
                 b1b5dbdd8ee81a3655f83e33b2279d39
                 bf3e848279a722c806b485a47e67c807
                 b946a337bee8942674278859e13292fb

4.7.  Test Vector #4

      Name:       HmacSha256(key, data)
      key         = 0x0102...19 (byte sequence nnnnnnnn..01, n bytes)
      data        = 0xcdcd...cd (0xcd repeated 50 times)
      MAC_256(key, data) =
                    82558a389a443c0ea4cc819899f2083a
                    85f0faa3e578f8077a2e3ff46729665b
      MAC_384(key, data) =
                    3e8a69b7783c25851933ab6290af6ca7
                    7a9981480850009cc5577c6e1f573b4e
                    6801dd23c4a7d679ccf8a386c674cffb
      MAC_512(key, data) =
                    b0ba465637458c6990e5a8c5f61d4af7
                    e576d97ff94b872de76f8050361ee3db
                    a91ca5c11aa25eb4d679275cc5788063
                    a5f19741120c4f2de2adebeb10a298dd
*/
