namespace CoreTech.NativeUtilities
{
	/// <summary>
	/// The Android permissions that must be asked of the player at run time.
	/// </summary>
	public enum AndroidDangerousPermissions
	{
		AccessCoarseLocation,
		AccessBackgroundLocation,
		READ_EXTERNAL_STORAGE,
	}
}
