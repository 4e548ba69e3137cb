// Stands in for NGUI's Localization: key lookups in the CSV table Resources/Localization (a header `KEY,<language>...`, then one key per row).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> s_dictionary;
	static string[] s_languages;
	static string s_language;
	static int s_language_index;

	public static string[] knownLanguages
	{
		get
		{
			load();
			return s_languages;
		}
	}

	// Choosing another known language tells every UI root "OnLocalize".
	public static string language
	{
		get
		{
			load();
			return s_language;
		}
		set
		{
			load();
			int index = Array.IndexOf(s_languages, value);
			if (index < 0 || value == s_language)
			{
				return;
			}
			s_language = value;
			s_language_index = index;
			UIRoot.Broadcast("OnLocalize");
		}
	}

	// The text of the key in the current language (the first language where it is empty), or the key itself when missing.
	public static string Get(string key)
	{
		load();
		string[] values;
		if (key == null || !s_dictionary.TryGetValue(key, out values) || values.Length == 0)
		{
			return key;
		}
		string s = (s_language_index < values.Length) ? values[s_language_index] : null;
		return string.IsNullOrEmpty(s) ? values[0] : s;
	}

	public static string Format(string key, params object[] parameters)
	{
		return string.Format(Get(key), parameters);
	}

	static void load()
	{
		if (s_dictionary != null)
		{
			return;
		}
		s_dictionary = new Dictionary<string, string[]>();
		s_languages = new string[0];
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		List<List<string>> rows = (asset != null) ? parse_csv(asset.text) : new List<List<string>>();
		if (rows.Count > 0)
		{
			s_languages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		}
		for (int i = 1; i < rows.Count; ++i)
		{
			List<string> row = rows[i];
			if (row.Count > 0 && row[0].Length > 0)
			{
				s_dictionary[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
			}
		}
		s_language = (s_languages.Length > 0) ? s_languages[0] : "English";
		s_language_index = 0;
	}

	// Rows of fields; a quoted field may hold commas, line breaks and doubled quotes.
	static List<List<string>> parse_csv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"')
				{
					field.Append(c);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					++i;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Clear();
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					++i;
				}
				row.Add(field.ToString());
				field.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else
			{
				field.Append(c);
			}
		}
		if (field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}
}
