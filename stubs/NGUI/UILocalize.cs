// Stands in for NGUI's UILocalize (with the maker's cache): sets its label to the text of a key, filled with cached game words, again whenever the language or the cache changes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	// Live game words (currency names, lineage...) that localized texts take as their {0}, {1}... arguments.
	public static Dictionary<LocalizationCacheType, string> s_cache = new Dictionary<LocalizationCacheType, string>();

	public static event Action on_localization_cache_changed_event;

	public string key;
	public LocalizationCacheType[] cacheArguments = new LocalizationCacheType[0];

	public static void invoke_localization_cache_changed_event()
	{
		if (on_localization_cache_changed_event != null)
		{
			on_localization_cache_changed_event();
		}
	}

	void OnEnable()
	{
		on_localization_cache_changed_event += OnLocalize;
		OnLocalize();
	}

	void OnDisable()
	{
		on_localization_cache_changed_event -= OnLocalize;
	}

	void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null || string.IsNullOrEmpty(key))
		{
			return;
		}
		if (cacheArguments.Length == 0)
		{
			label.text = Localization.Get(key);
			return;
		}
		object[] args = new object[cacheArguments.Length];
		for (int i = 0; i < args.Length; ++i)
		{
			string word;
			args[i] = s_cache.TryGetValue(cacheArguments[i], out word) ? word : "";
		}
		label.text = Localization.Format(key, args);
	}
}
