/// <summary>
/// Names the app store, Apple at 0 or Google Play at 1, with Invalid as -1.
/// </summary>
public enum StoreType
{
	Invalid						= -1,
	AppleAppStore				= 0,
	GoogleGooglePlay			= 1,
}
