using System;
using UnityEngine;

/// <summary>
/// The player's ids, kept in the player prefs. The GUID is made on first use; no server hands
/// out a GCID here, so that one is empty.
/// </summary>
public static class UserIDs
{
    private const string SAVE_KEY_PREFIX = "UserIDs::";

    public static string get_user_id(UserIDType type)
    {
        string key = SAVE_KEY_PREFIX + type;

        if (type == UserIDType.UserGUID && !PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetString(key, Guid.NewGuid().ToString());
            PlayerPrefs.Save();
        }

        return PlayerPrefs.GetString(key, string.Empty);
    }
}
