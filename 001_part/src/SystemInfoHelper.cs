/*
 * Pulls the OS version number from SystemInfo.operatingSystem and compares it with a dotted
 * version string, component by component. On Android it strips the "Android OS " prefix and cuts
 * at the first remaining space. On any platform the version is the trailing run of non-space
 * characters.
 */
using UnityEngine;

using System;

public static class SystemInfoHelper
{
	public static string get_os_version_number()
	{
		string os_info = SystemInfo.operatingSystem;

		if (Platforms.platform == Platform.ANDROID)
		{
			os_info = os_info.Replace("Android OS ", string.Empty);
			os_info = os_info.Substring(0, os_info.IndexOf(' '));
		}

		string os_version_number_backwards = string.Empty;
		char[] os_version_number_backwards_array = new char[os_info.Length];

		// Collects characters backwards up to the last space, then reverses them: "Mac OS X
		// 10.15.7" gives "10.15.7".
		for (int char_iter = os_info.Length - 1; char_iter >= 0; char_iter--)
		{
			if (os_info[char_iter] == ' ')
				break;
			os_version_number_backwards += os_info[char_iter].ToString();
		}

		os_version_number_backwards_array = os_version_number_backwards.ToCharArray();
		Array.Reverse(os_version_number_backwards_array);

		return new string(os_version_number_backwards_array);
	}

	public static int get_os_version_subset(int set)
	{
		string os_version_number = get_os_version_number();

		string[] version_subsets = os_version_number.Split('.');

		// An out-of-range index returns -1, while a component that is not numeric parses to 0.
		if (set >= version_subsets.Length || set < 0)
			return -1;

		int subset = 0;

		int.TryParse(version_subsets[set], out subset);

		return subset;
	}

	public static int get_number_of_os_version_sets()
	{
		string os_version_number = get_os_version_number();

		string[] version_subsets = os_version_number.Split('.');

		return version_subsets.Length;
	}

	/// <summary>
	/// The first differing component decides the result, and equal components give true. A missing
	/// OS component reads as -1, so OS "12" against "12.1" compares 12 = 12, then -1 &lt; 1, and
	/// returns false.
	/// </summary>
	public static bool is_os_version_greater_or_equal_to_this_version(string ver)
	{
		if (string.IsNullOrEmpty(ver))
		{
			return false;
		}

		string[] ver_subsets = ver.Split('.');

		int[] os_version_subsets = new int[ver_subsets.Length];

		for (int subset_iter = 0; subset_iter < ver_subsets.Length; subset_iter++)
		{
			os_version_subsets[subset_iter] = get_os_version_subset(subset_iter);
		}

		for (int subset_iter = 0; subset_iter < ver_subsets.Length; subset_iter++)
		{
			int valid_ver_subset = 0;

			int.TryParse(ver_subsets[subset_iter], out valid_ver_subset);

			if (os_version_subsets[subset_iter] < valid_ver_subset)
			{
				return false;
			}
			else if (os_version_subsets[subset_iter] > valid_ver_subset)
			{
				return true;
			}
		}

		return true;
	}
}
