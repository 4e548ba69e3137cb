using System;
using System.IO;
using CoreTech.NativeUtilities;
using UnityEngine;

/// <summary>
/// Facts about the device the game runs on, answered by this machine: its ids, storage, the
/// advertiser id and runtime permissions.
/// </summary>
public static class DeviceUtilities
{
	/// <summary>
	/// The id a device reports when the player has limited ad tracking.
	/// </summary>
	public const string NO_ADVERTISER_ID = "00000000-0000-0000-0000-000000000000";

	private const string SAVE_KEY_VENDOR_ID = "DeviceUtilities::VendorID";

	private static Action<string> s_on_advertiser_id_obtained;

	/// <summary>
	/// A listener added after the id is known is called at once; the first listener makes the
	/// request.
	/// </summary>
	public static event Action<string> OnAdvertiserIDObtained
	{
		add
		{
			s_on_advertiser_id_obtained += value;

			if (IsAdvertiserIDObtained)
			{
				value(AdvertiserID);
			}
			else
			{
				request_advertiser_id();
			}
		}
		remove { s_on_advertiser_id_obtained -= value; }
	}

	public static string AdvertiserID { get; private set; } = string.Empty;

	public static bool IsAdvertiserIDObtained { get; private set; }

	/// <summary>
	/// This machine has no advertising id service, so it reports as a device with ad tracking
	/// limited.
	/// </summary>
	public static bool IsAdTrackingEnabled
	{
		get { return false; }
	}

	public static readonly string vendor_id = get_vendor_id();

	public static readonly string system_info_device_unique_identifier = get_system_info_device_unique_identifier();

	/// <summary>
	/// The app's private storage, which here is the engine's data folder.
	/// </summary>
	public static readonly string internal_storage_path = get_internal_storage_path();

	/// <summary>
	/// An id kept for this app on this device: made once and kept in the player prefs.
	/// </summary>
	public static string get_vendor_id()
	{
		if (!PlayerPrefs.HasKey(SAVE_KEY_VENDOR_ID))
		{
			PlayerPrefs.SetString(SAVE_KEY_VENDOR_ID, Guid.NewGuid().ToString());
			PlayerPrefs.Save();
		}

		return PlayerPrefs.GetString(SAVE_KEY_VENDOR_ID);
	}

	public static string get_system_info_device_unique_identifier()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string get_internal_storage_path()
	{
		return Application.persistentDataPath;
	}

	public static string get_external_storage_path()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// Free bytes on the storage holding the path; 0 when the path cannot be read.
	/// </summary>
	public static long get_available_space(string path)
	{
		try
		{
			return new DriveInfo(path).AvailableFreeSpace;
		}
		catch (Exception)
		{
			return 0;
		}
	}

	public static long get_total_space(string path)
	{
		try
		{
			return new DriveInfo(path).TotalSize;
		}
		catch (Exception)
		{
			return 0;
		}
	}

	public static bool is_enough_space_available(string path, long bytes_required)
	{
		return get_available_space(path) >= bytes_required;
	}

	/// <summary>
	/// A desktop grants the game every permission a phone would ask the player for.
	/// </summary>
	public static bool is_permission_granted(AndroidDangerousPermissions permission)
	{
		return true;
	}

	/// <summary>
	/// The answer comes back through NativeUtilitiesCallbackManager, as the device's would.
	/// </summary>
	public static void check_and_request_permission(AndroidDangerousPermissions permission)
	{
		NativeUtilitiesCallbackManager.on_request_permissions_result(permission, is_permission_granted(permission));
	}

	/// <summary>
	/// Engine screen points start at the bottom left; the device's start at the top left.
	/// </summary>
	public static Vector2 transform_unity_to_device_coordinates(Vector2 screen_position)
	{
		return new Vector2(screen_position.x, Screen.height - screen_position.y);
	}

	private static void request_advertiser_id()
	{
		AdvertiserID = NO_ADVERTISER_ID;
		IsAdvertiserIDObtained = true;

		if (s_on_advertiser_id_obtained != null)
		{
			s_on_advertiser_id_obtained(AdvertiserID);
		}
	}
}
