using System;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// Holds one static client key pair and one server public key, and packs payloads as an RSA-wrapped
/// AES key followed by the AES ciphertext.
/// </summary>
public class DataEncryptor
{
	/// <summary>
	/// A really low tech, initial attempt at obfuscation for our requests between client/server.  We are not trying to be fully
	/// secure at this point, this is just a basic sniff deterrent.
	/// http://en.wikipedia.org/wiki/Public-key_cryptography
	/// </summary>
	public const Int16 SYSTEM_VERSION = 1;

	public static RSACryptoServiceProvider ClientRSA { get; private set; } // the client-side rsa which is responsible for our private key
	public static RSACryptoServiceProvider ServerRSA { get; private set; } // the server's rsa that contains only the public key to encrypt with

	/// <summary>
	/// Generates a new set of keys on the client.
	/// If a non-empty string is passed, the parameters will be derived from that key instead of generating them locally.
	/// </summary>
	/// <param name="xml_key_data"></param>
	public static void generate_new_client_rsa_keys(string xml_key_data = "")
	{
		if(ClientRSA != null)
		{
			// The old provider is cleared before being replaced so its key material is released.
			ClientRSA.Clear();
		}

		// A 1024-bit pair is always generated first, and FromXmlString then overwrites it when key
		// XML is given.
		ClientRSA = CryptoUtilities.create_rsa_keypair(1024);

		if(!String.IsNullOrEmpty(xml_key_data))
		{
			ClientRSA.FromXmlString(xml_key_data);
		}
	}

	public static void set_server_public_key(string base64_modulus, string base64_exponent)
	{
		if(ServerRSA != null)
		{
			ServerRSA.Clear();
		}

		ServerRSA = CryptoUtilities.create_rsa_from_public_key(base64_modulus, base64_exponent);
	}

	public static bool set_server_public_key(string combined_base64_exponent_and_modulus)
	{
		if(String.IsNullOrEmpty(combined_base64_exponent_and_modulus))
		{
			return false;
		}

		// Base64 never contains ':', so only the separator splits. parts[0] is passed as the
		// modulus and parts[1] as the exponent, the same modulus:exponent order
		// get_client_public_key writes.
		string[] parts = combined_base64_exponent_and_modulus.Split(':');	// split the input string with the expectation of 2 parts, exponent : modulus

		if(parts.Length != 2)
		{
			return false;
		}

		set_server_public_key(parts[0], parts[1]);
		// Success is judged only by ServerRSA being non-null after the call.
		return ServerRSA != null;
	}

	public static string get_client_public_key()
	{
		RSAParameters? parameters = CryptoUtilities.export_rsa_key_to_parameters(ClientRSA, false);

		if(parameters == null)
		{
			return String.Empty;
		}

		// Format is base64(modulus) + ':' + base64(exponent).
		return Convert.ToBase64String(parameters.Value.Modulus) + ':' + Convert.ToBase64String(parameters.Value.Exponent);
	}

	public static void clear_client_keys()
	{
		if(ClientRSA != null)
		{
			ClientRSA.Clear();
		}
		// Set to null after Clear so later callers see no key rather than a cleared provider.
		ClientRSA = null;
	}

	public static void clear_server_keys()
	{
		if(ServerRSA != null)
		{
			ServerRSA.Clear();
		}
		ServerRSA = null;
	}

	/// <summary>
	/// I am planning on using a bit array structure as follows:
	/// 0                   1                   2                   3
	/// 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
	/// |VER|    ENCRYPTED SIZE     |    IV SIZE            |             
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+ . . .                 +-+-+-+-+-+-+-+-+
	/// |                      ENCRYPTED DATA                             |
	/// | where                       |    AES KEY         | IV          |
	/// +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+ . . .                 +-+-+-+-+-+-+-+-+
	/// </summary>
	public static byte[] encrypt_data_with_server_public_key(byte[] input_data)
	{
		// A null ServerRSA throws inside encrypt_data and comes back as null.
		return encrypt_data(ServerRSA, input_data);
	}

	public static byte[] decrypt_data_with_client_private_key(byte[] input_data)
	{
		return decrypt_data(ClientRSA, input_data);
	}

	/// <summary>
	/// http://stackoverflow.com/questions/408735/encrypting-a-large-file-with-the-rsacryptoserviceprovider
	/// Using the AES algorithm allows us to encrypt and decrypt messages of any size, while the RSA algorithm
	/// can only be effectively used with smaller size messages that fall within the bounds of specific key sizes.
	/// Therefore we uses algorithms takes advantage of the strengths of both algorithms.
	/// </summary>
	public static byte[] encrypt_data(RSACryptoServiceProvider rsa, byte[] input_data)
	{
		byte[] encrypted_data = null;
		try
		{
			using (AesManaged aes = new AesManaged())
			{
				// Key and IV are read only after this, so they belong to a 256-bit (32-byte) key.
				aes.KeySize = 256;

				// create the encryptor that uses the AES key and IV
				ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

				// encrypt the AES key using our public RSA key
				byte[] rsa_encrypted_key = rsa.Encrypt(aes.Key, false);

				// get the lengths of each of the pieces
				int keyLength = rsa_encrypted_key.Length;
				int ivLength = aes.IV.Length;

				// Header is 2-byte version, 4-byte key length and 4-byte IV length, all
				// big-endian. With a 1024-bit key: header 0..9, wrapped key 10..137, 16-byte IV
				// 138..153, ciphertext from 154.
				byte[] version = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)SYSTEM_VERSION));
				byte[] encrypted_key_size = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(keyLength));
				byte[] iv_size = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(ivLength));

				using (MemoryStream memoryStream = new MemoryStream())
				{
					// These byte counts (2, 4, 4) must match the buffer sizes decrypt_data reads.
					memoryStream.Write(version, 0, 2);
					memoryStream.Write(encrypted_key_size, 0, 4);
					memoryStream.Write(iv_size, 0, 4);

					// write the bytes out to the stream
					memoryStream.Write(rsa_encrypted_key, 0, keyLength);
					memoryStream.Write(aes.IV, 0, ivLength);

					//http://msdn.microsoft.com/en-us/library/system.security.cryptography.cryptostream.aspx
					//We need to use the CipherStream
					using (CryptoStream cipherStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
					{
						// One AES block, 16 bytes, per read. The last pass reads 0 bytes and
						// writes nothing.
						int buffer_size = aes.BlockSize / 8;
						int read = 0;
						byte[] temp_buffer = new byte[buffer_size];

						using (MemoryStream input_stream = new MemoryStream(input_data, false))
						{
							do
							{
								read = input_stream.Read(temp_buffer, 0, buffer_size);
								cipherStream.Write(temp_buffer, 0, read);
							} while (read > 0);
						}

						//NOTE: Flushing the MemoryStream does NOT encrypt!!! 
						//so always close or flush final block on output crypto stream
						cipherStream.FlushFinalBlock();
					} // cipher stream
					// ToArray still works after the CryptoStream has closed memoryStream.
					encrypted_data = memoryStream.ToArray();
				} // memory stream
			} // aes
		}
		catch (Exception)
		{
			// Any failure, including a null rsa or null input, yields null rather than an
			// exception.
			return null;
		}
		return encrypted_data;
	}

	public static byte[] decrypt_data(RSACryptoServiceProvider rsa, byte[] input_data)
	{
		byte[] decrypted_data = null;
		try
		{
			using (AesManaged aes = new AesManaged())
			{
				using (MemoryStream encrypted_stream = new MemoryStream(input_data, false))
				{
					// A quick caveat here about the byte reading and using the MemoryStream position.  Setting the
					// Position value seems to cause issues when I set it to another value and then back to 0 so we're
					// going to use the Seek functionality instead.
					// These are the three sizes that we need to break out of the encrypted data
					byte[] version_buffer = new byte[2];
					byte[] encrypted_key_buffer = new byte[4]; //Int32
					byte[] initialization_buffer = new byte[4]; //Int32

					// Since everything is sent as network bits, we need to grab it before we are able to do anything with it
					int encryped_key_offset = version_buffer.Length + encrypted_key_buffer.Length + initialization_buffer.Length;
					encrypted_stream.Read(version_buffer, 0, version_buffer.Length);
					encrypted_stream.Seek(version_buffer.Length, SeekOrigin.Begin);
					encrypted_stream.Read(encrypted_key_buffer, 0, encrypted_key_buffer.Length);
					encrypted_stream.Seek(version_buffer.Length + encrypted_key_buffer.Length, SeekOrigin.Begin);
					encrypted_stream.Read(initialization_buffer, 0, initialization_buffer.Length);

					// convert from network to host bits
					int encryped_key_size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(encrypted_key_buffer, 0));
					// Both sizes are stored big-endian, so they are converted before use.
					int iv_size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(initialization_buffer, 0));

					// the key and iv must both fit within the data that follows the header
					if(encryped_key_size < 0 || iv_size < 0 ||
						encryped_key_size > input_data.Length - encryped_key_offset ||
						iv_size > input_data.Length - encryped_key_offset - encryped_key_size)
					{
						return null;
					}

					// Keep track of our offset the MemoryStream so we'll be able to wind forward later.
					int rest_of_content_offset = encryped_key_offset + encryped_key_size + iv_size;
					byte[] encrypted_key = new byte[encryped_key_size];
					byte[] initialization_vector = new byte[iv_size];

					encrypted_stream.Seek(encryped_key_offset, SeekOrigin.Begin);
					encrypted_stream.Read(encrypted_key, 0, encryped_key_size);
					encrypted_stream.Seek(encryped_key_offset + encryped_key_size, SeekOrigin.Begin);
					encrypted_stream.Read(initialization_vector, 0, iv_size);

					// Needs the private half of rsa. A wrong key throws, and the catch returns
					// null.
					byte[] decrypted_key = rsa.Decrypt(encrypted_key, false);
					ICryptoTransform decryptor = aes.CreateDecryptor(decrypted_key, initialization_vector);

					using (MemoryStream decrypted_stream = new MemoryStream())
					{
						int read = 0;
						int buffer_size = aes.BlockSize / 8;
						byte[] temp_buffer = new byte[buffer_size];

						encrypted_stream.Seek(rest_of_content_offset, SeekOrigin.Begin);

						using (CryptoStream decryptStream = new CryptoStream(decrypted_stream, decryptor, CryptoStreamMode.Write))
						{
							do
							{
								read = encrypted_stream.Read(temp_buffer, 0, buffer_size);
								decryptStream.Write(temp_buffer, 0, read);
							} while (read > 0);

							//NOTE: Flushing the MemoryStream does NOT decrypt!!! 
							//so always close or flush final block on output crypto stream
							decryptStream.FlushFinalBlock();
						} // decrypt stream
						decrypted_data = decrypted_stream.ToArray();
					} // decrypted stream
				} // encrypted stream
			} // aes
		}
		catch (Exception)
		{
			// A wrong key, bad padding or truncated input all end here as null.
			return null;
		}
		return decrypted_data;
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private static void debug_log_error(string msg)
	{
	}
}
