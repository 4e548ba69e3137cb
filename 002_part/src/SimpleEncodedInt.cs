using System.Collections.Generic;
using System;
using UnityEngine;


//designed to be effectively encrypted in memory and saved data, could crack the memory quickly, but couldn't decode the final save file without the code base
//designed to frustrate someone cracking the memory instead of the save state as effectively as possible while keeping as small of an implementation profile as possible
public class SimpleEncodedInt
{
    private const string VALUE_SAVE_KEY = "EncodedIntValue::";

    /// <summary>
    /// Keyed by instance, so each object owns one encoded string. Value must not be read before
    /// load or a set, or the lookup throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<SimpleEncodedInt, string> s_encoded_values = new Dictionary<SimpleEncodedInt, string>();

    private static System.Random s_random_generator = new System.Random();

    private const byte SYSTEM_VERSION = 1;

    /// <summary>
    /// Layout of the 64-byte buffer: byte 0 holds the version and byte 1 the offset. Four value
    /// bytes sit at that offset and the rest is random. Base64 of 64 bytes is 88 characters.
    /// </summary>
    private const int ENCODED_STRING_BYTES = 64;

    private const int INDEX_TO_SYSTEM_VERSION = 0;

    private const int INDEX_TO_VALUE_INDEX = 1;

    private const int MIN_VALUE_INDEX = 8;	//beginning of random data

    /// <summary>
    /// The offset is drawn from 8 to 60 inclusive. At 60 the value fills bytes 60 to 63, the last
    /// four.
    /// </summary>
    private const int MAX_VALUE_INDEX = 60;//end of random data

    /// <summary>
    /// Every read moves the value to a new random offset, so the encoded string changes though the
    /// number does not. Callers that persist it must save after reading.
    /// </summary>
    public int Value {
        get {
            byte[] raw_bytes = System.Convert.FromBase64String(s_encoded_values[this]);
            byte index_to_value = raw_bytes[INDEX_TO_VALUE_INDEX];
            byte[] value_bytes = new byte[4];
            Buffer.BlockCopy(raw_bytes, index_to_value, value_bytes, 0, 4);
            int value = BitConverter.ToInt32(value_bytes, 0);
            randomize_value_location(value_bytes);	//now that we have the value unencoded in memory, randomize the value's location in hopes to defend against memory hacks that modify the value as its being looked for - WE STRONGLY SUGGEST YOU USE THIS OBJECT WHERE THE VALUE ISN'T IN THE majority OF YOUR UPDATE CODE - CONVERTING TO ENCODED IS EXPENSIVE AND YOU ARE LIKELY USE TO DOING THIS - IE ARRAY INDEXING
            return value;
        }
        set {
            byte[] value_bytes = BitConverter.GetBytes(value);
            randomize_value_location(value_bytes);
        }
    }


    private void randomize_value_location(byte[] value_bytes)
    {
        byte[] encoded_bytes = get_random_byte_buffer();
        byte[] version_byte = new byte[] { SYSTEM_VERSION };
        byte index = (byte)s_random_generator.Next(MIN_VALUE_INDEX, MAX_VALUE_INDEX + 1);
        byte[] index_byte = new byte[] { index };
        Buffer.BlockCopy(version_byte, 0, encoded_bytes, 0, 1);
        Buffer.BlockCopy(index_byte, 0, encoded_bytes, 1, 1);
        Buffer.BlockCopy(value_bytes, 0, encoded_bytes, index, 4);
        string encoded_string = Convert.ToBase64String(encoded_bytes);
        s_encoded_values[this] = encoded_string; //release the last string - the GC will abandon that object for a string of the same length - a good implementation of a memory manager in unity could also mitigate any impacts of having the GC reclaim say a 64 byte string repeatedly
    }

    /// <summary>
    /// The entry is stored under "EncodedIntValue::" plus save_key_id. With no saved entry,
    /// default_value is encoded; otherwise the stored string is used as is, unchecked.
    /// </summary>
    public virtual void load(string save_key_id, int default_value)
    {
        if (!PlayerPrefs.HasKey(SimpleEncodedInt.VALUE_SAVE_KEY + save_key_id)) {
            //random each time - random string also doesn't seem to be too hard to distinguish from a Base64
            byte[] encoded_bytes = get_random_byte_buffer();
            string encoded_string = Convert.ToBase64String(encoded_bytes);
            s_encoded_values[this] = encoded_string;
            Value = default_value;
        } else
            s_encoded_values[this] = PlayerPrefs.GetString(SimpleEncodedInt.VALUE_SAVE_KEY + save_key_id);
    }

    /// <summary>
    /// Requires an earlier load or Value set, or the lookup throws.
    /// </summary>
    public virtual void save(string save_key_id)
    {
        PlayerPrefs.SetString(SimpleEncodedInt.VALUE_SAVE_KEY + save_key_id, s_encoded_values[this]);
    }

    private byte[] get_random_byte_buffer()
    {
        byte[] byte_buffer = new byte[SimpleEncodedInt.ENCODED_STRING_BYTES];
        s_random_generator.NextBytes(byte_buffer);
        return byte_buffer;
    }
}
