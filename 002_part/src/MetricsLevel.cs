using System;

/// <summary>
/// Where a metric event goes; the flags combine. Vital events go everywhere and are never turned
/// off remotely.
/// </summary>
[Flags]
public enum MetricsLevel
{
	LOCAL = 1,
	FLURRY = 2,
	FIREBASE = 4,
	APPSFLYER = 8,
	Vital = 16,
}
