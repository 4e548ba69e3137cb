/*
 * Maps each ValidAppIDs member's name to its id string in one table, which the static constructor
 * fills before first use. The named properties and the enum overloads all turn the enum into its
 * name with ToString and end in get_string_id(string), so every lookup goes through the same table
 * and the same missing-name rule.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The app's ids for outside services, looked up by name; a placement may have its own id under
/// "name_placement". The real ids are not in the code, so each is a placeholder naming itself.
/// </summary>
public static class AppIDs
{
    /// <summary>
    /// Keyed by the enum member's name; nothing outside the static constructor adds keys.
    /// </summary>
    private static Dictionary<string, string> s_string_ids = new Dictionary<string, string>();

    static AppIDs()
    {
        // Each ValidAppIDs value gets an entry, so every enum lookup finds a value.
        foreach (ValidAppIDs id in Enum.GetValues(typeof(ValidAppIDs)))
        {
            s_string_ids[id.ToString()] = "placeholder-" + id;
        }
    }

    public static string AdMobBannerID { get { return get_string_id(ValidAppIDs.AdMobBannerID); } }
    public static string AdMobInterstitialId { get { return get_string_id(ValidAppIDs.AdMobInterstitialId); } }
    public static string ChartboostID { get { return get_string_id(ValidAppIDs.ChartboostID); } }
    public static string ChartboostSignature { get { return get_string_id(ValidAppIDs.ChartboostSignature); } }
    public static string GCMSenderID { get { return get_string_id(ValidAppIDs.GCMSenderID); } }
    public static string LeanPlumDevelopmentKey { get { return get_string_id(ValidAppIDs.LeanPlumDevelopmentKey); } }
    public static string LeanPlumID { get { return get_string_id(ValidAppIDs.LeanPlumID); } }
    public static string LeanPlumProductionKey { get { return get_string_id(ValidAppIDs.LeanPlumProductionKey); } }
    public static string MoPubBannerID { get { return get_string_id(ValidAppIDs.MoPubBannerID); } }

    public static string get_app_id_name_by_enum(ValidAppIDs id)
    {
        return id.ToString();
    }

    public static bool has_string_id(ValidAppIDs id)
    {
        return has_string_id(get_app_id_name_by_enum(id));
    }

    public static bool has_string_id(string name)
    {
        return !string.IsNullOrEmpty(get_string_id(name));
    }

    public static string get_string_id(ValidAppIDs id)
    {
        return get_string_id(get_app_id_name_by_enum(id));
    }

    public static string get_string_id(string name)
    {
        // A null name, or any name that is not an enum member's name, returns string.Empty instead
        // of throwing, and has_string_id reads that as absent.
        string id;
        return (name != null && s_string_ids.TryGetValue(name, out id)) ? id : string.Empty;
    }
}
