using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// The saved game: keyed ints, floats, doubles and strings held in memory, written to and read from
/// an encrypted file through SaveStateExporter. Bools and enums are kept as ints, dates as strings.
/// The game's save file is read the first time the save system is used.
/// </summary>
public static class SaveSystem
{
	private const string SAVE_FILE_NAME = "TycoonSave";

	// The maker's key is not in the code; any fixed key keeps local and cloud copies readable.
	private const string ENCRYPTION_KEY = "placeholder-save-key";

	public static event Action on_load_game_state_started_event;
	public static event Action on_load_game_state_finished_event;

	/// <summary>
	/// True after a change that the save file does not hold yet.
	/// </summary>
	public static bool IsDataModified { get; private set; }

	private static Dictionary<string, int> s_ints = new Dictionary<string, int>();
	private static Dictionary<string, float> s_floats = new Dictionary<string, float>();
	private static Dictionary<string, double> s_doubles = new Dictionary<string, double>();
	private static Dictionary<string, string> s_strings = new Dictionary<string, string>();

	static SaveSystem()
	{
		SaveStateExporter.EncryptionKey = ENCRYPTION_KEY;
		SaveStateExporter.EncryptionEnabled = true;
		load_game_state(SAVE_FILE_NAME, null);
		IsDataModified = false;
	}

	public static bool has_key(string key, SaveKeyType save_key_type = SaveKeyType.Other)
	{
		return s_ints.ContainsKey(key) || s_floats.ContainsKey(key) || s_doubles.ContainsKey(key) || s_strings.ContainsKey(key);
	}

	public static int get_int(string key, int default_value = 0)
	{
		return get(s_ints, key, default_value);
	}

	public static void set_int(string key, int value)
	{
		set(s_ints, key, value);
	}

	public static void increment_int(string key)
	{
		set_int(key, get_int(key) + 1);
	}

	public static float get_float(string key, float default_value = 0f)
	{
		return get(s_floats, key, default_value);
	}

	public static void set_float(string key, float value)
	{
		set(s_floats, key, value);
	}

	public static double get_double(string key, double default_value = 0d)
	{
		return get(s_doubles, key, default_value);
	}

	public static void set_double(string key, double value)
	{
		set(s_doubles, key, value);
	}

	public static string get_string(string key, string default_value = null)
	{
		return get(s_strings, key, default_value);
	}

	public static void set_string(string key, string value)
	{
		// The save file cannot hold a null string.
		set(s_strings, key, value ?? string.Empty);
	}

	public static bool get_bool(string key, bool default_value = false)
	{
		return get(s_ints, key, default_value ? 1 : 0) != 0;
	}

	public static void set_bool(string key, bool value)
	{
		set(s_ints, key, value ? 1 : 0);
	}

	public static T get_enum<T>(string key, T default_value = default(T)) where T : struct, Enum
	{
		int value;
		return s_ints.TryGetValue(key, out value) ? (T)Enum.ToObject(typeof(T), value) : default_value;
	}

	public static void set_enum<T>(string key, T value) where T : struct, Enum
	{
		set(s_ints, key, Convert.ToInt32(value));
	}

	public static DateTime get_date(string key, DateTime default_value = default(DateTime))
	{
		string value;
		long binary;
		if (s_strings.TryGetValue(key, out value) && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out binary))
		{
			return DateTime.FromBinary(binary);
		}
		return default_value;
	}

	public static void set_date(string key, DateTime value)
	{
		set(s_strings, key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Moves a flag from a retired key to its new key, combined with the new key's value as the
	/// patch type says, and drops the retired key.
	/// </summary>
	public static void patch_bool(string old_key, string new_key, SavePatchType patch_type)
	{
		if (!s_ints.ContainsKey(old_key))
		{
			return;
		}

		bool old_value = get_bool(old_key);
		bool new_value = get_bool(new_key);

		switch (patch_type)
		{
			case SavePatchType.CopyOld:
				new_value = old_value;
				break;
			case SavePatchType.Min:
			case SavePatchType.And:
				new_value = old_value && new_value;
				break;
			default:
				new_value = old_value || new_value;
				break;
		}

		set_bool(new_key, new_value);
		delete_key(old_key);
	}

	public static void delete_key(string key, SaveKeyType save_key_type = SaveKeyType.Other)
	{
		bool removed = s_ints.Remove(key);
		removed |= s_floats.Remove(key);
		removed |= s_doubles.Remove(key);
		removed |= s_strings.Remove(key);
		IsDataModified |= removed;
	}

	/// <summary>
	/// Deletes every key in which the pattern (a regular expression) is found.
	/// </summary>
	public static void delete_matching_keys(string pattern)
	{
		var regex = new Regex(pattern);
		var keys = new List<string>();
		keys.AddRange(s_ints.Keys);
		keys.AddRange(s_floats.Keys);
		keys.AddRange(s_doubles.Keys);
		keys.AddRange(s_strings.Keys);

		foreach (var key in keys)
		{
			if (regex.IsMatch(key))
			{
				delete_key(key);
			}
		}
	}

	/// <summary>
	/// Empties the data held in memory; the save file stays until the next save.
	/// </summary>
	public static void clear_all()
	{
		s_ints.Clear();
		s_floats.Clear();
		s_doubles.Clear();
		s_strings.Clear();
		IsDataModified = true;
	}

	/// <summary>
	/// Empties the data held in memory and deletes the save file.
	/// </summary>
	public static void delete_all(string file_name)
	{
		clear_all();
		SaveStateExporter.delete_save_files(file_name);
		IsDataModified = false;
	}

	/// <summary>
	/// Writes the data to the named save file and returns the encrypted bytes written, or null.
	/// </summary>
	public static byte[] save_game_state(string file_name)
	{
		byte[] data = SaveStateExporter.save_game_state_to_file(file_name, s_ints, s_floats, s_doubles, s_strings, true);

		if (data != null && file_name == SAVE_FILE_NAME)
		{
			IsDataModified = false;
		}

		return data;
	}

	/// <summary>
	/// Replaces the data with a saved state: the given encrypted bytes, or the named file when
	/// there are none. The data is left as it was when the state cannot be read.
	/// </summary>
	public static bool load_game_state(string file_name, byte[] data)
	{
		if (on_load_game_state_started_event != null)
		{
			on_load_game_state_started_event();
		}

		Dictionary<string, int> ints = null;
		Dictionary<string, float> floats = null;
		Dictionary<string, double> doubles = null;
		Dictionary<string, string> strings = null;

		bool is_loaded = (data != null)
			? SaveStateExporter.load_game_state_from_data(data, ref ints, ref floats, ref doubles, ref strings)
			: SaveStateExporter.load_game_state_from_file(file_name, ref ints, ref floats, ref doubles, ref strings);

		is_loaded = is_loaded && ints != null && floats != null && doubles != null && strings != null;

		if (is_loaded)
		{
			s_ints = ints;
			s_floats = floats;
			s_doubles = doubles;
			s_strings = strings;
			IsDataModified = true;
		}

		if (on_load_game_state_finished_event != null)
		{
			on_load_game_state_finished_event();
		}

		return is_loaded;
	}

	private static T get<T>(Dictionary<string, T> dictionary, string key, T default_value)
	{
		T value;
		return dictionary.TryGetValue(key, out value) ? value : default_value;
	}

	private static void set<T>(Dictionary<string, T> dictionary, string key, T value)
	{
		T old_value;
		if (dictionary.TryGetValue(key, out old_value) && EqualityComparer<T>.Default.Equals(old_value, value))
		{
			return;
		}

		dictionary[key] = value;
		IsDataModified = true;
	}
}
