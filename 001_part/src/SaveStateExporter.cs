/*
 * Packs four string-keyed dictionaries of ints, floats, doubles and strings into one binary save
 * file, and reads them back. Saving serializes each dictionary into its own block and joins the
 * blocks in that fixed order. The joined payload is optionally encrypted with EncryptionKey and
 * written after a 12-byte header of three uints: header size, format version and an encryption
 * flag. Loading reads that header into shared static state first and then the payload.
 * preprocess_data checks the cached flag to decide whether to decrypt before parse_data walks the
 * blocks back in the same order. A plain JSON text path sits alongside for debugging, and all file
 * paths come from get_save_file_path, which caches the last one it built.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public static class SaveStateExporter
{
	// File format version 1
	private const byte SAVE_FILE_VERSION = 1;
	/// <summary>
	/// The header is three uints of 4 bytes each, one per FileHeaderIndices slot before NumIndices,
	/// so 3 × 4 = 12. The payload starts at this byte offset.
	/// </summary>
	private const int FILE_HEADER_SIZE = 12;
	
	/// <summary>
	/// These are slot positions of the header's uints. Multiply by 4 for the byte offset, so the
	/// encryption flag occupies bytes 8 to 11.
	/// </summary>
	private enum FileHeaderIndices : byte
	{
		HeaderSizeIndex = 0,
		SaveFileVersion = 1,
		FileEncryptionIndex = 2,
		NumIndices
	}
	
	private static string s_encryption_key;
	/// <summary>
	/// Together with s_save_file_path this caches the last name get_save_file_path resolved and the
	/// full path it built for that name.
	/// </summary>
	private static string s_save_file_name;
	private static string s_save_file_path;
	private static bool s_is_encryption_enabled;
	/// <summary>
	/// Holds the header of the file most recently read by load_bytes_from_file_path, or null if
	/// that read failed. preprocess_data takes the encryption flag from it, so a load must pass
	/// through that method before preprocessing.
	/// </summary>
	private static uint[] s_file_header = null;
	
	public static bool CompressionEnabled { get; set; }

	public static string EncryptionKey
	{
		get
		{
			return s_encryption_key;
		}
		// The setter ignores null and empty values, so once a key is set it can be replaced but
		// never cleared.
		set
		{
			if( string.IsNullOrEmpty( value ) )
				return;
			
			s_encryption_key = value;
		}
	}
	
	public static bool EncryptionEnabled
	{
		get { return s_is_encryption_enabled; }
		// Turning encryption on is refused while no key is set, while turning it off always
		// succeeds. The value is read only by create_file_header to seed the header flag.
		set
		{
			if( value && string.IsNullOrEmpty( EncryptionKey ) )
				return;
			
			s_is_encryption_enabled = value;
		}
	}
	
	
#region Json Saving and Loading
	/// <summary>
	/// Builds the payload that follows the header by serializing each dictionary separately and
	/// copying the four blocks back to back as int, float, double, string, the order parse_data
	/// reads them in. A null dictionary becomes a 4-byte zero count. Returns null if allocation,
	/// copying or encryption throws.
	/// </summary>
	public static byte[] build_serialized_bytes( Dictionary<string, int> int_dictionary, 
		Dictionary<string, float> float_dictionary,
		Dictionary<string, double> double_dictionary,
		Dictionary<string, string> string_dictionary,
		bool encrypt_data )
	{
		byte[] raw_data_int = serialize_dictionary<int>( int_dictionary );
		byte[] raw_data_float = serialize_dictionary<float>( float_dictionary );
		byte[] raw_data_double = serialize_dictionary<double>( double_dictionary );
		byte[] raw_data_string = serialize_string_dictionary( string_dictionary );
		
		int num_bytes_needed = raw_data_int.Length + raw_data_float.Length + raw_data_double.Length + raw_data_string.Length;
		try
		{
			byte[] raw_data = new byte[ num_bytes_needed ];
			
			// Copy over all of the data into one continuous block
			uint offset = 0;
			concatenate_data( raw_data_int, raw_data, ref offset );
			concatenate_data( raw_data_float, raw_data, ref offset );
			concatenate_data( raw_data_double, raw_data, ref offset );
			concatenate_data( raw_data_string, raw_data, ref offset );
			
			// Encryption covers the whole joined payload, not each block. The array is returned as
			// the call leaves it, so decryption must likewise cover the full payload at once.
			if( encrypt_data )
				CryptoUtilities.gc_rc4_byte_encrypt( raw_data, EncryptionKey );
			
			return raw_data;
		}
		catch( System.Exception )
		{
		}
		
		return null;
	}

	/*
	Saves the contents of the dictionaries to a file named "save_file_name".sav, where "save_file_name" is
	the name of the file provided.
	Indexing information is stripped in an effort to increase compression ratio.
	The int_dictionary is saved first, followed by the float_dictionary, double_dictionary, and string_dictionary.
	*/
	public static byte[] save_game_state_to_file( string save_file_name,
		Dictionary<string, int> int_dictionary, 
		Dictionary<string, float> float_dictionary, 
		Dictionary<string, double> double_dictionary, 
		Dictionary<string, string> string_dictionary,
		bool encrypt_data )
	{
		// Returns null for an empty name, for a payload that failed to build or came out empty,
		// and when no stream was opened. Otherwise it returns the payload bytes without the
		// header.
		if( string.IsNullOrEmpty( save_file_name ) )
			return null;
			
		byte[] save_data = build_serialized_bytes( 
			int_dictionary, float_dictionary, double_dictionary, string_dictionary, encrypt_data );

		if( save_data.is_null_or_empty() )
			return null;
		
		FileStream fs = null;
		try
		{
			// create_file_header sets the encryption flag from EncryptionEnabled. The next line
			// overwrites it with encrypt_data, so the header records what was actually done to
			// this payload.
			byte[] header_data = create_file_header();
			Buffer.BlockCopy( BitConverter.GetBytes( (uint)( encrypt_data ? 1 : 0 ) ), 0, header_data, (int)FileHeaderIndices.FileEncryptionIndex * 4, 4 ); // 1 if file data is encrypted
			
			string save_file_path = get_save_file_path( save_file_name );
			create_data_directory_if_needed();
			// FileMode.Create replaces any existing file of this name, and the header is written
			// before the payload so the reader finds it at offset 0.
			fs = new FileStream( save_file_path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read );
			fs.Write( header_data, 0, header_data.Length );
			fs.Write( save_data, 0, save_data.Length );
			fs.Close();
			
			// Developer Android devices also get a second copy with the same header and payload on
			// external storage.
			if( DebugManager.IsDeveloperDevice && Application.platform == RuntimePlatform.Android )
			{
				string dev_path = String.Format( "/sdcard/{0}.sav", save_file_name );
				fs = new FileStream( dev_path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read );
				fs.Write( header_data, 0, header_data.Length );
				fs.Write ( save_data, 0, save_data.Length );
				fs.Close();
			}
		}
		catch( System.Exception )
		{
		}
		
		// Exceptions above are swallowed. fs is still null only if the failure came before the
		// first stream was opened, and only that case is reported to the caller as null.
		if( fs == null )
			return null;
		
		// The stream has normally been closed already, and any error from closing it again is
		// ignored.
		try
		{
			fs.Close();
		}
		catch( System.Exception )
		{
		}
			
		return save_data;
	}

	
	/*
	Saves the contents of the dictionaries to a file named "save_file_name"_int.txt,
	"save_file_name"_float.txt, "save_file_name"_double.txt and "save_file_name"_string.txt respectively, where "save_file_name" is
	the name of the file provided. Used for debugging. Encryption is not needed.
	*/
	public static void save_game_state_to_file_plain( string save_file_name, 
		Dictionary<string, int> int_dictionary, 
		Dictionary<string, float> float_dictionary, 
		Dictionary<string, double> double_dictionary, 
		Dictionary<string, string> string_dictionary)
	{
		if( string.IsNullOrEmpty( save_file_name ) )
			return;
		
		// Builds a merged view of all four dictionaries. A key found in more than one keeps its
		// first value in the order int, float, double, string, because later duplicates are
		// skipped.
		var full_dictionary = new Dictionary<string, object>();
		foreach( var kvp in int_dictionary )
		{
			if (!full_dictionary.ContainsKey(kvp.Key)) {
				
				full_dictionary.Add (kvp.Key, kvp.Value);
			}
		}
		
		foreach( var kvp in float_dictionary )
		{			
			if (!full_dictionary.ContainsKey(kvp.Key)) {
				
				full_dictionary.Add (kvp.Key, kvp.Value);			
			}
		}
		
		foreach( var kvp in double_dictionary )
		{
			if (!full_dictionary.ContainsKey(kvp.Key)) {
				
				full_dictionary.Add (kvp.Key, kvp.Value);			
			}
		}
		
		foreach( var kvp in string_dictionary )
		{
			if (!full_dictionary.ContainsKey(kvp.Key)) {
				
				full_dictionary.Add (kvp.Key, kvp.Value);
			}
		}
		
		
		// Five text files result: one per type with the suffixes _int, _float, _double and
		// _string, plus the merged file under the bare name. write_game_state_from_files_plain
		// reads back only the four per-type files.
		save_game_state_to_file_plain<int>( save_file_name + "_int", int_dictionary );
		save_game_state_to_file_plain<float>( save_file_name + "_float", float_dictionary );
		save_game_state_to_file_plain<double>( save_file_name + "_double", double_dictionary );
		save_game_state_to_file_plain<string>( save_file_name + "_string", string_dictionary );
		save_game_state_to_file_plain<object>( save_file_name, full_dictionary);
	}

	public static void save_game_state_to_file_plain<T>( string save_file_name, Dictionary<string, T> dictionary)
	{
		if (string.IsNullOrEmpty (save_file_name))
			return;

		// Writes the dictionary as JSON to a .txt file in the save directory, overwriting any
		// earlier file of that name.
		File.WriteAllText( get_save_file_path( save_file_name, "txt" ), dictionary.to_json() );
	}
	
	public static void write_game_state_from_files_plain( string source_file_name, string destination_file_name )
	{
		// These converters turn decoded JSON values back into each dictionary's value type. The
		// string converter yields null for any value that is not already a string.
		System.Func<object, int> convert_int = Convert.ToInt32;
		System.Func<object, float> convert_float = Convert.ToSingle;
		System.Func<object, double> convert_double = Convert.ToDouble;
		System.Func<object, string> convert_string = delegate(object x) { return x as string; };
		
		var int_dictionary = write_game_state_from_files_plain(source_file_name+"_int", convert_int);
		var float_dictionary = write_game_state_from_files_plain(source_file_name+"_float", convert_float);
		var double_dictionary = write_game_state_from_files_plain(source_file_name+"_double", convert_double);
		var string_dictionary = write_game_state_from_files_plain(source_file_name+"_string", convert_string);
		
		// The rebuilt dictionaries are always saved with encryption. Loading the result back
		// therefore needs EncryptionKey, because decrypt_data_in_place refuses an empty key.
		save_game_state_to_file( destination_file_name, int_dictionary, float_dictionary, double_dictionary, string_dictionary, true );
	}
	
	/// <summary>
	/// Reads save_file_name.txt from the save directory, decodes it as JSON into a dictionary and
	/// runs each value through convert, keeping the same keys. Returns null for an empty name.
	/// </summary>
	public static Dictionary<string, T> write_game_state_from_files_plain<T>( string save_file_name, System.Func<object, T> convert )
	{
		if( string.IsNullOrEmpty( save_file_name ) )
			return null;
		
		Dictionary<string, T> return_dictionary = new Dictionary<string, T>();
		string json_str = File.ReadAllText( get_save_file_path( save_file_name, "txt" ) );
		System.Collections.IDictionary dict = JSONUtility.decode_json( json_str, true ) as System.Collections.IDictionary;

		foreach (System.Collections.DictionaryEntry entry in dict )
		{
			return_dictionary[entry.Key as string] = convert(entry.Value);
		}
		
		return return_dictionary;
	}
	
	public static bool is_file_on_disk( string save_file_name )
	{
		// Only the .sav path is checked. An empty name maps to an empty path, for which
		// File.Exists returns false.
		var file_path = get_save_file_path(save_file_name);
		return File.Exists( file_path );
	}
	
	public static byte[] load_bytes_from_file( string save_file_name )
	{
		if( !is_file_on_disk( save_file_name ) )
			return null;
		
		var file_path = get_save_file_path( save_file_name );
		return load_bytes_from_file_path( file_path );
	}
	
	/// <summary>
	/// Reads the header into s_file_header first, then reopens the file and reads everything after
	/// the header. Example: a 40-byte file yields a 28-byte payload read from offset 12. A file no
	/// longer than the header, a short read or a swallowed exception gives null.
	/// </summary>
	public static byte[] load_bytes_from_file_path( string save_file_path )
	{
		s_file_header = read_file_header( save_file_path );
		if( s_file_header == null )
			return null;
		
		byte[] raw_save_data = null;
		FileStream fs = null;
		try
		{
			fs = new FileStream( save_file_path, FileMode.Open, FileAccess.Read, FileShare.Read );
			
			int file_length = (int)fs.Length;

			if( file_length > FILE_HEADER_SIZE )
			{
				fs.Seek( FILE_HEADER_SIZE, SeekOrigin.Begin );
				int bytes_to_read = (int)(file_length - FILE_HEADER_SIZE);
				
				raw_save_data = new byte[ bytes_to_read ];
				int bytes_read = fs.Read( raw_save_data, 0, bytes_to_read );
				// A single Read may return fewer bytes than requested. That is treated as a
				// failure rather than retried.
				if( bytes_read != bytes_to_read )
				{
					raw_save_data = null;
				}
			}
		}
		catch( System.Exception )
		{
		}
		
		if( fs == null )
			return null;
		
		try
		{
			fs.Close();
		}
		catch( System.Exception )
		{
		}
		
		return raw_save_data;
	}

	/*
	Fills in the contents of each dictionary to from the save file named "save_file_name".sav,
	where "save_file_name" is the name of the file provided.
	*/
	public static bool load_game_state_from_file(	string save_file_name, 
		ref Dictionary<string, int> int_dictionary, 
		ref Dictionary<string, float> float_dictionary, 
		ref Dictionary<string, double> double_dictionary, 
		ref Dictionary<string, string> string_dictionary )
	{
		// Reading the file sets s_file_header, which preprocess_data then uses for the encryption
		// flag, so these two calls must stay in this order.
		byte[] raw_save_data = load_bytes_from_file( save_file_name );
		if( raw_save_data == null )
			return false;
		
		return preprocess_data( raw_save_data, ref int_dictionary, ref float_dictionary, ref double_dictionary, ref string_dictionary );
	}
	
	public static bool load_game_state_from_file_path(	string save_file_path, 
		ref Dictionary<string, int> int_dictionary, 
		ref Dictionary<string, float> float_dictionary, 
		ref Dictionary<string, double> double_dictionary, 
		ref Dictionary<string, string> string_dictionary )
	{
		byte[] raw_save_data = load_bytes_from_file_path( save_file_path );
		if( raw_save_data == null )
			return false;
		
		return preprocess_data( raw_save_data, ref int_dictionary, ref float_dictionary, ref double_dictionary, ref string_dictionary );
	}
	
	/// <summary>
	/// Takes a bare payload with no header, such as the bytes save_game_state_to_file returns. It
	/// always decrypts before parsing, so it suits only payloads that were saved encrypted.
	/// </summary>
	public static bool load_game_state_from_data(	byte[] data,
		ref Dictionary<string, int> int_dictionary, 
		ref Dictionary<string, float> float_dictionary, 
		ref Dictionary<string, double> double_dictionary, 
		ref Dictionary<string, string> string_dictionary )
	{
		if( !decrypt_data_in_place( data ) )
			return false;
		
		return parse_data( data, ref int_dictionary, ref float_dictionary, ref double_dictionary, ref string_dictionary );
	}
	
	public static void delete_save_files( string save_file_name )
	{
		if( string.IsNullOrEmpty( save_file_name ) )
			return;
		
		// Only the .sav file is removed. Text files from the plain save path stay on disk.
		string save_file_path = get_save_file_path( save_file_name );
		if( File.Exists( save_file_path ) )
			File.Delete ( save_file_path );
	}
	
	public static string get_save_file_directory()
	{		
		// Prefers the device's internal storage path and falls back to Unity's persistentDataPath
		// when that path is null or empty.
		string path = DeviceUtilities.internal_storage_path;

		if( !string.IsNullOrEmpty( path ) )
		{
			return path;
		}
		else
		{
			return Application.persistentDataPath;
		}
	}
	
	public static string get_save_file_path( string save_file_name, string extension = "sav" )
	{
		if( string.IsNullOrEmpty( save_file_name ) )
		    return string.Empty;
		
		// The cached path is reused only when the name matches and the cached path ends in the
		// same extension. Example: after "slot1" resolves to dir/slot1.sav, a call with ("slot1",
		// "txt") misses and builds dir/slot1.txt, replacing the cache. On the first call the name
		// comparison fails, so the still-null cached path is never read.
		if ( save_file_name == s_save_file_name && s_save_file_path.EndsWith( "." + extension ) )
		    return s_save_file_path;
		
		string save_file_directory = get_save_file_directory();
		if( string.IsNullOrEmpty( save_file_directory ) )
			return string.Empty;
		
		s_save_file_name = save_file_name;
		s_save_file_path = string.Format( "{0}/{1}.{2}", save_file_directory, save_file_name, extension );
		return s_save_file_path;
	}
	
	private static bool decrypt_data_in_place( byte[] data )
	{
		// Decryption is refused without a key, so loading an encrypted payload fails until
		// EncryptionKey is set.
		if( string.IsNullOrEmpty( EncryptionKey ) )
			return false;
		
		bool decrypted = CryptoUtilities.gc_rc4_byte_decrypt( data, EncryptionKey );
		if( decrypted )
			return true;
		
		return false;
	}
	
	private static bool preprocess_data( byte[] data, ref Dictionary<string, int> int_dictionary, ref Dictionary<string, float> float_dictionary, ref Dictionary<string, double> double_dictionary, ref Dictionary<string, string> string_dictionary )
	{
		// Any nonzero flag counts as encrypted. s_file_header must come from the preceding
		// load_bytes_from_file_path call on the same file.
		bool is_data_encrypted = Convert.ToBoolean( s_file_header[(int)FileHeaderIndices.FileEncryptionIndex] );
		if( is_data_encrypted )
		{
			if( !decrypt_data_in_place( data ) )
				return false;
		}
		
		return parse_data( data, ref int_dictionary, ref float_dictionary, ref double_dictionary, ref string_dictionary );
	}
	
	/// <summary>
	/// Blocks are read in the order they were written. One running byte index is threaded through
	/// all four readers, so each reader starts where the previous one ended. An exception from a
	/// truncated or malformed payload, such as reading past the end, makes the parse report false.
	/// </summary>
	private static bool parse_data( byte[] data, ref Dictionary<string, int> int_dictionary, ref Dictionary<string, float> float_dictionary, ref Dictionary<string, double> double_dictionary, ref Dictionary<string, string> string_dictionary )
	{
		try
		{
			int save_data_byte_index = 0;
			populate_dictionary<int>( data, ref int_dictionary, ref save_data_byte_index );
			// A dictionary is still null here only if the caller passed null and the reader
			// rejected the entry count. In that case parsing stops with false.
			if( int_dictionary == null )
				return false;
			populate_dictionary<float>( data, ref float_dictionary, ref save_data_byte_index );
			if( float_dictionary == null )
				return false;
			populate_dictionary<double>( data, ref double_dictionary, ref save_data_byte_index );
			if( double_dictionary == null )
				return false;
			populate_string_dictionary( data, ref string_dictionary, ref save_data_byte_index );
			if( string_dictionary == null )
				return false;
		}
		catch( System.Exception )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Reads the first 12 bytes and reinterprets them as three uints in the platform's byte order.
	/// Returns null if the file can't be opened or is shorter than the header.
	/// </summary>
	private static uint[] read_file_header( string save_file_path )
	{
		FileStream fs = null;
		uint[] file_header = null;
		try
		{
			fs = new FileStream( save_file_path, FileMode.Open, FileAccess.Read, FileShare.Read );
			
			byte[] header_data = new byte[FILE_HEADER_SIZE];
			int bytes_read = fs.Read( header_data, 0, FILE_HEADER_SIZE );
			if( bytes_read == FILE_HEADER_SIZE )
			{
				file_header = new uint[(int)FileHeaderIndices.NumIndices];
				Buffer.BlockCopy( header_data, 0, file_header, 0, FILE_HEADER_SIZE );
			}
		}
		catch( System.Exception )
		{
		}
		
		if( fs == null )
			return null;
		
		try
		{
			fs.Close();
		}
		catch( System.Exception )
		{
		}
		
		return file_header;
	}
	
	private static byte[] create_file_header()
	{
		// Example: with encryption enabled on a little-endian device the 12 bytes are 12,0,0,0,
		// 1,0,0,0, 1,0,0,0.
		uint[] file_header = new uint[(int)FileHeaderIndices.NumIndices];
		
		// Magic values
		file_header[(int)FileHeaderIndices.HeaderSizeIndex] = FILE_HEADER_SIZE; // 12 bytes for the header
		file_header[(int)FileHeaderIndices.SaveFileVersion] = SAVE_FILE_VERSION; // Version of this file type
		
		// Contextual values
		file_header[(int)FileHeaderIndices.FileEncryptionIndex] = (uint)( EncryptionEnabled ? 1 : 0 ); // 1 if file data is encrypted
		
		byte[] file_header_data = new byte[FILE_HEADER_SIZE];
		Buffer.BlockCopy( file_header, 0, file_header_data, 0, (int)FILE_HEADER_SIZE );
		
		return file_header_data;
	}
	
	private static void create_data_directory_if_needed()
	{
		string save_file_directory = get_save_file_directory();
		if( !Directory.Exists( save_file_directory ) )
			Directory.CreateDirectory( save_file_directory );
	}

	/*
	Serializes the provided dictionary into raw data (i.e. a byte array).
	*/
	private static byte[] serialize_dictionary<T>( Dictionary<string, T> dictionary )
	{
		// A block is a 4-byte count, then every value at value_size bytes, then every key as a
		// 4-byte length followed by its ASCII bytes. Example: the int dictionary {"hp": 10} gives
		// 4 + 1 × 4 + (4 + 2) = 14 bytes. A null dictionary gives just the 4-byte zero count.
		if( dictionary == null )
			return BitConverter.GetBytes( 0 );

		byte[] raw_save_data = null;
		
		// Calculate how much space we will need
		int num_keys = dictionary.Count;
		List<string> key_data = new List<string>( num_keys );
		List<T> value_data = new List<T>( num_keys );
		// The size starts at 4 bytes per key for its length prefix, and the loop then adds each
		// key's character count.
		int sum_key_byte_size = num_keys * 4;
		foreach( var kvp in dictionary )
		{
			value_data.Add( kvp.Value );
			key_data.Add( kvp.Key );
			sum_key_byte_size += kvp.Key.Length;
		}
		
		// Only int, uint, float and double have a nonzero size. For any other T no value bytes
		// would be written.
		int value_size = get_size_of_type<T>(); // int and float are each 4 bytes.  Double is 8 bytes.
		// The first four bytes hold the number of values stored in this block.
		// The remainder of the buffer holds num_keys values in the value_size format, plus num_keys keys, which are Strings (8 bits each in ASCII).
		int num_bytes_needed = 4 + num_keys * value_size + sum_key_byte_size;
		raw_save_data = new byte[num_bytes_needed];
		
		// Store the number of items
		byte[] num_items = BitConverter.GetBytes(num_keys);
		Buffer.BlockCopy( num_items, 0, raw_save_data, 0, 4 );

		int save_data_byte_index = 4;
		
		// Copy over the value bytes
		for( int i = 0; i < value_data.Count; i++ )
		{
			// Buffer.BlockCopy works on arrays of primitive types, so each value is wrapped in a
			// one-element array to copy its raw bytes.
			T[] src = new T[] { value_data[i] };
			Buffer.BlockCopy( src, 0, raw_save_data, save_data_byte_index, value_size );
			save_data_byte_index += value_size;
		}
		
		// Then copy over the key bytes
		for( int i = 0; i < num_keys; i++ )
		{
			int num_key_bytes = key_data[i].Length;
			
			byte[] num_bytes_for_string = BitConverter.GetBytes( num_key_bytes );
			Buffer.BlockCopy( num_bytes_for_string, 0, raw_save_data, save_data_byte_index, 4 ); // An int is 4 bytes
			save_data_byte_index += 4;
			
			// ASCII encoding writes one byte per character, which keeps the byte count equal to
			// the key length used for sizing.
			byte[] ascii_data = System.Text.Encoding.ASCII.GetBytes( key_data[i] );
			Buffer.BlockCopy( ascii_data, 0, raw_save_data, save_data_byte_index, num_key_bytes );
			save_data_byte_index += ascii_data.Length;
		}
		
		return raw_save_data;
	}

	/*
	Creates a dictionary from serialized raw data provided. Populates the provided dictionary.
	*/
	private static void populate_dictionary<T>( byte[] raw_save_data, ref Dictionary<string, T> dictionary, ref int save_data_byte_index )
	{
		// First read in the number of entries
		int number_of_entries = BitConverter.ToInt32( raw_save_data, save_data_byte_index );

		// Reads one numeric block starting at save_data_byte_index and leaves the index just past
		// it. The count is limited to one entry per 12 bytes of payload, so a 14-byte payload
		// allows at most 1. An out-of-range count returns without moving the index or assigning
		// the dictionary.
		if( number_of_entries < 0 || number_of_entries > raw_save_data.Length/SaveStateExporter.FILE_HEADER_SIZE )
			return;
		
		save_data_byte_index += 4;
		
		// Read in the values
		T[] values = new T[number_of_entries];
		int num_value_bytes = number_of_entries * get_size_of_type<T>();
		// The values are stored contiguously ahead of the keys, so a single copy fills the whole
		// array. Keys and values are then paired by position.
		Buffer.BlockCopy( raw_save_data, save_data_byte_index, values, 0, num_value_bytes );
		save_data_byte_index += num_value_bytes;
		
		// Then the keys
		string[] keys = new string[number_of_entries];
		for( int i = 0; i < number_of_entries; i++ )
		{
			// Read in how many bytes are used to store the string
			int num_key_bytes = BitConverter.ToInt32( raw_save_data, save_data_byte_index );
			save_data_byte_index += 4;
			
			byte[] ascii_data = new byte[num_key_bytes];
			Buffer.BlockCopy( raw_save_data, save_data_byte_index, ascii_data, 0, num_key_bytes );
			save_data_byte_index += num_key_bytes;
			
			keys[i] = System.Text.Encoding.ASCII.GetString( ascii_data );
		}
		
		// A new dictionary replaces the caller's reference rather than adding to it. If a key
		// repeats, the later value wins.
		dictionary = new Dictionary<string, T>( number_of_entries );
		// Associate the values with their respective keys
		for( int i = 0; i < number_of_entries; i++ )
		{
			string key_i = keys[i];
			dictionary[key_i] = values[i];
		}
	}

	/*
	Serializes the provided dictionary into raw data (i.e. a byte array).
	*/
	private static byte[] serialize_string_dictionary( Dictionary<string, string> dictionary )
	{
		// Same shape as the numeric block, except each value is also length-prefixed: a count,
		// then each value as a 4-byte UTF-8 length and its bytes, then each key the same way.
		// Example: {"name": "Ann"} gives 4 + (4 + 4) + (4 + 3) = 19 bytes.
		if( dictionary == null )
			return BitConverter.GetBytes( 0 );

		byte[] raw_save_data = null;
		
		// Calculate how much space we will need
		int num_keys = dictionary.Count;
		List<string> key_data = new List<string>( num_keys );
		List<string> value_data = new List<string>( num_keys );
		uint sum_key_byte_size = (uint)(num_keys * 4);
		uint sum_value_byte_size = (uint)(num_keys * 4);
		foreach( var kvp in dictionary )
		{
			key_data.Add( kvp.Key );
			value_data.Add( kvp.Value );
			
			// Sizes are counted in UTF-8 bytes, not characters, so multi-byte characters still
			// size the buffer to exactly the bytes written below.
			sum_key_byte_size += (uint)System.Text.Encoding.UTF8.GetByteCount( kvp.Key );
			sum_value_byte_size += (uint)System.Text.Encoding.UTF8.GetByteCount( kvp.Value );
		}
		
		// The first four bytes hold the number of values stored in this block.
		// The remainder of the buffer holds num_keys length-prefixed values, plus num_keys keys, which are Strings in UTF-8 (the same bytes as ASCII for ASCII text).
		uint num_bytes_needed = (uint)( 4 + sum_key_byte_size + sum_value_byte_size );
		raw_save_data = new byte[num_bytes_needed];
		
		// Store the number of items
		byte[] num_items = BitConverter.GetBytes(num_keys);
		Buffer.BlockCopy( num_items, 0, raw_save_data, 0, 4 );

		int save_data_byte_index = 4;
		
		// Copy over the value bytes
		for( int i = 0; i < value_data.Count; i++ )
		{
			byte[] ascii_data = System.Text.Encoding.UTF8.GetBytes( value_data[i] );
			uint num_value_bytes = (uint)ascii_data.Length;
			byte[] num_bytes_for_string = BitConverter.GetBytes( num_value_bytes );
			Buffer.BlockCopy( num_bytes_for_string, 0, raw_save_data, save_data_byte_index, 4 ); // An int is 4 bytes
			save_data_byte_index += 4;

			Buffer.BlockCopy( ascii_data, 0, raw_save_data, save_data_byte_index, (int)num_value_bytes );
			save_data_byte_index += ascii_data.Length;
		}
		
		// Then copy over the key bytes
		for( int i = 0; i < num_keys; i++ )
		{
			byte[] ascii_data = System.Text.Encoding.UTF8.GetBytes( key_data[i] );
			int num_key_bytes = ascii_data.Length;
			
			byte[] num_bytes_for_string = BitConverter.GetBytes( num_key_bytes );
			Buffer.BlockCopy( num_bytes_for_string, 0, raw_save_data, save_data_byte_index, 4 ); // An int is 4 bytes
			save_data_byte_index += 4;
			
			Buffer.BlockCopy( ascii_data, 0, raw_save_data, save_data_byte_index, num_key_bytes );
			save_data_byte_index += ascii_data.Length;
		}
		
		return raw_save_data;
	}

	/*
	Creates a dictionary from serialized raw data provided. Populates the provided dictionary.
	*/
	private static void populate_string_dictionary( byte[] raw_save_data, ref Dictionary<string, string> dictionary, ref int save_data_byte_index )
	{
		// First read in the number of entries
		int number_of_values = BitConverter.ToInt32( raw_save_data, save_data_byte_index );
		// Mirrors serialize_string_dictionary by reading the count, that many length-prefixed
		// UTF-8 values, then as many keys, while advancing the shared index. It applies the same
		// count limit and the same early return as the numeric reader.
		if( number_of_values < 0 || number_of_values > raw_save_data.Length/SaveStateExporter.FILE_HEADER_SIZE )
			return;
		
		save_data_byte_index += 4;
		
		// Read in the values
		string[] values = new string[number_of_values];
		for( int i = 0; i < number_of_values; i++ )
		{
			// Read in how many bytes are used to store the string
			int num_value_bytes = BitConverter.ToInt32( raw_save_data, save_data_byte_index );
			save_data_byte_index += 4;
			
			byte[] ascii_data = new byte[num_value_bytes];
			Buffer.BlockCopy( raw_save_data, save_data_byte_index, ascii_data, 0, num_value_bytes );
			save_data_byte_index += num_value_bytes;
			
			string value_i = System.Text.Encoding.UTF8.GetString( ascii_data );
			values[i] = value_i;
		}
		
		// Then the keys
		string[] keys = new string[number_of_values];
		for( int i = 0; i < number_of_values; i++ )
		{
			// Read in how many bytes are used to store the string
			int num_key_bytes = BitConverter.ToInt32( raw_save_data, save_data_byte_index );
			save_data_byte_index += 4;
			
			byte[] ascii_data = new byte[num_key_bytes];
			Buffer.BlockCopy( raw_save_data, save_data_byte_index, ascii_data, 0, num_key_bytes );
			save_data_byte_index += num_key_bytes;
			
			keys[i] = System.Text.Encoding.UTF8.GetString( ascii_data );
		}
		
		// A new dictionary replaces the caller's reference, and values pair with keys by position.
		dictionary = new Dictionary<string, string>( number_of_values );
		// Associate the values with their respective keys
		for( int i = 0; i < number_of_values; i++ )
		{
			string key_i = keys[i];
			dictionary[key_i] = values[i];
		}
	}

	/*
	Returns the expected number of bytes for this type.
	*/
	private static int get_size_of_type<T>()
	{
		// The byte width each numeric type occupies in a block must match on write and read,
		// because the reader derives offsets from it rather than storing them.
		System.Type type = typeof( T );
		if( type == typeof( int ) )
			return 4;
		else if( type == typeof( uint ) )
			return 4;
		else if( type == typeof( float ) )
			return 4;
		else if( type == typeof( double ) )
			return 8;
		
		return 0;
	}

	/*
	Concatenates the provided source buffer with the target buffer beginning at the target_offset attempted index.
	Returns updated offset pointing just past the last combined element.
	*/
	private static void concatenate_data( byte[] source_buffer, byte[] target_buffer, ref uint target_offset )
	{
		// Copies the whole source into the target at the offset and moves the offset past it.
		// build_serialized_bytes sizes the target to the sum of all blocks, so the four copies
		// exactly fill it.
		Buffer.BlockCopy( source_buffer, 0, target_buffer, (int)target_offset, source_buffer.Length );
		target_offset += (uint)source_buffer.Length;
	}
#endregion
}
