// Stands in for the engine's API: PlayerPrefs, kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_values;

		static string file_path => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static Dictionary<string, JsonElement> values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(file_path)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file_path))
						: new Dictionary<string, JsonElement>();
				}
				return s_values;
			}
		}

		// Ints and floats are told apart by kind: {"i": n} or {"f": n}; strings are plain.
		static void set(string key, object value)
		{
			values[key] = JsonSerializer.SerializeToElement(value);
		}

		public static void SetInt(string key, int value)
		{
			set(key, new Dictionary<string, int> { { "i", value } });
		}

		public static void SetFloat(string key, float value)
		{
			set(key, new Dictionary<string, float> { { "f", value } });
		}

		public static void SetString(string key, string value)
		{
			set(key, value ?? "");
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Object && e.TryGetProperty("i", out JsonElement v) ? v.GetInt32() : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Object && e.TryGetProperty("f", out JsonElement v) ? v.GetSingle() : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
		}

		public static void DeleteAll()
		{
			values.Clear();
		}

		/// <summary>
		/// Unity also writes preferences to disk on application quit; in this stub the file is
		/// written only when Save is called, and the whole store is rewritten each time.
		/// </summary>
		public static void Save()
		{
			File.WriteAllText(file_path, JsonSerializer.Serialize(values));
		}
	}
}
