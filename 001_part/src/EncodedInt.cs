/*
 * Holds an int that is never kept as a plain field. Its four bytes sit at a random offset inside
 * one of several random 32-byte buffers stored as Base64 strings, and m_lookup_key records which
 * buffer and offset. Buffers and slot counts live in static dictionaries keyed by the instance and
 * filled by load, so until load runs, Value reads 0 and ignores writes. Every read and write moves
 * the value to a freshly chosen slot and offset, and save and load persist the key, the slot count
 * and each buffer through SaveSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EncodedInt
{
    private const string SAVE_KEY_VALUE = "EncodedIntValue::";
    private const string SAVE_KEY_LOOKUP = "EncodedIntLookup::";
    private const string SAVE_KEY_SLOT_COUNT = "EncodedIntSlotCount::";
    private const int ENCODED_STRING_LENGTH = 32;
    private const int MIN_SLOTS = 8;
    private const int MAX_SLOTS = 16;
    /// <summary>
    /// Offsets run from 0 to 15, so the four value bytes end at byte 18 at most, inside the 32-byte
    /// buffer.
    /// </summary>
    private const int MAX_INDEX = 16;

    /// <summary>
    /// load adds entries per instance, and nothing in this class removes them.
    /// </summary>
    private static Dictionary<EncodedInt, int> s_slot_counts = new Dictionary<EncodedInt, int>();
    private static Dictionary<EncodedInt, string[]> s_encoded_values = new Dictionary<EncodedInt, string[]>();

    private string m_lookup_key = string.Empty;

    public int Value
    {
        get
        {
            if (string.IsNullOrEmpty(m_lookup_key))
            {
                return 0;
            }

            // The key decodes to five bytes: the slot as a four-byte int, then one byte for the
            // offset.
            byte[] lookup_bytes = Convert.FromBase64String(m_lookup_key);
            int slot = BitConverter.ToInt32(lookup_bytes, 0);
            int index = lookup_bytes[4];

            byte[] current_bytes = new byte[4];
            byte[] encoded_bytes = Convert.FromBase64String(s_encoded_values[this][slot]);
            Buffer.BlockCopy(encoded_bytes, index, current_bytes, 0, 4);
            int current_value = BitConverter.ToInt32(current_bytes, 0);

            // A read relocates the value: the old slot's buffer, with the four bytes copied to the
            // new offset, is stored into the newly chosen slot.
            generate_next_slot_and_index(out slot, out index);
            Buffer.BlockCopy(current_bytes, 0, encoded_bytes, index, 4);
            s_encoded_values[this][slot] = Convert.ToBase64String(encoded_bytes);

            return current_value;
        }
        set
        {
            if (string.IsNullOrEmpty(m_lookup_key))
            {
                return;
            }

            int slot;
            int index;
            generate_next_slot_and_index(out slot, out index);
            byte[] new_value_bytes = BitConverter.GetBytes(value);

            byte[] encoded_bytes = Convert.FromBase64String(s_encoded_values[this][slot]);
            Buffer.BlockCopy(new_value_bytes, 0, encoded_bytes, index, 4);
            s_encoded_values[this][slot] = Convert.ToBase64String(encoded_bytes);
        }
    }

    public virtual void load(string save_key_id, int default_value)
    {
        if (!SaveSystem.has_key(SAVE_KEY_LOOKUP + save_key_id, SaveKeyType.Other))
        {
            // Random.Range with ints excludes the upper bound, which gives 8 to 15 slots.
            s_slot_counts[this] = UnityEngine.Random.Range(MIN_SLOTS, MAX_SLOTS);
            s_encoded_values[this] = new string[s_slot_counts[this]];
            int slot;
            int index;
            // This runs before Value is assigned so that m_lookup_key is no longer empty;
            // otherwise the setter would return without storing default_value.
            generate_next_slot_and_index(out slot, out index);
            populate_encoding_table();
            Value = default_value;
        }
        else
        {
            m_lookup_key = SaveSystem.get_string(SAVE_KEY_LOOKUP + save_key_id, string.Empty);
            s_slot_counts[this] = SaveSystem.get_int(SAVE_KEY_SLOT_COUNT + save_key_id, 0);
            s_encoded_values[this] = new string[s_slot_counts[this]];
            for (int i = 0; i < s_slot_counts[this]; ++i)
            {
                // Each buffer has its own key; for example, id "gold" and slot 3 give
                // "EncodedIntValue::gold3".
                s_encoded_values[this][i] = SaveSystem.get_string(SAVE_KEY_VALUE + save_key_id + i, string.Empty);
            }
        }
    }

    public virtual void save(string save_key_id)
    {
        SaveSystem.set_string(SAVE_KEY_LOOKUP + save_key_id, m_lookup_key);
        SaveSystem.set_int(SAVE_KEY_SLOT_COUNT + save_key_id, s_slot_counts[this]);
        for (int i = 0; i < s_slot_counts[this]; ++i)
        {
            SaveSystem.set_string(SAVE_KEY_VALUE + save_key_id + i, s_encoded_values[this][i]);
        }
    }

    private void populate_encoding_table()
    {
        System.Random rnd = new System.Random();
        byte[] buffer = new byte[ENCODED_STRING_LENGTH];
        for (int i = 0; i < s_slot_counts[this]; ++i)
        {
            rnd.NextBytes(buffer);
            s_encoded_values[this][i] = Convert.ToBase64String(buffer);
        }
    }

    private void generate_next_slot_and_index(out int slot, out int index)
    {
        index = UnityEngine.Random.Range(0, MAX_INDEX);
        slot = UnityEngine.Random.Range(0, s_slot_counts[this]);
        var slot_bytes = new System.Collections.Generic.List<byte>();
        slot_bytes.AddRange(BitConverter.GetBytes(slot));
        slot_bytes.Add((byte)index);
        m_lookup_key = Convert.ToBase64String(slot_bytes.ToArray());
    }
}
