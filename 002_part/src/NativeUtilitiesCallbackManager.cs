using System;
using CoreTech.NativeUtilities;

/// <summary>
/// Hands the device's answers to native requests on to the game's listeners.
/// </summary>
public static class NativeUtilitiesCallbackManager
{
	public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultGranted;
	public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultDenied;

	public static void on_request_permissions_result(AndroidDangerousPermissions permission, bool is_granted)
	{
		Action<AndroidDangerousPermissions> handler = is_granted ? OnRequestPermissionsResultGranted : OnRequestPermissionsResultDenied;

		if (handler != null)
		{
			handler(permission);
		}
	}
}
