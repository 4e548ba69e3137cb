/*
 * Keeps fixed tables that map each AssetBundleType to a DownloadManager bundle id, a source path
 * prefix, a player level requirement and, for festivals, an ABVariableString, and drives
 * DownloadManager from those tables. setup subscribes to DownloadManager events and then
 * initializes it. When the system reports ready, every bundle in the manifest that the player
 * qualifies for is downloaded, and downloaded bundles with a new version are replaced.
 * get_asset_bundle either returns a bundle or starts a forced download. A forced download either
 * downloads at once or records a single pending type and refetches the server manifest. The
 * manifest listener then retries that type, and the result listeners clear it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


public static class AssetBundleManager
{
	/// <summary>
	/// Passed as the last argument of every download_bundle call in this class.
	/// </summary>
	private static         int          RETRY_COUNT = 3;
    public static event Action          on_can_use_mobile_data_changed;
    public static bool                  CanUseMobileData
    {
        get{ return s_can_use_mobile_data; }
        // The event fires on every assignment, even when the value does not change; the null check
        // keeps an assignment with no subscribers from throwing.
        set
        {
            s_can_use_mobile_data = value;
            if( on_can_use_mobile_data_changed != null )
            {
                on_can_use_mobile_data_changed();
            }
        }
    }

    /// <summary>
    /// Only festival types have entries. Most share FESTIVAL_TYPE, and the two kingdom festivals
    /// use entries of FESTIVAL_KINGDOM_PARAMS. is_ready_for_download refuses a festival whose
    /// string here is empty, and otherwise reads the festival type from it.
    /// </summary>
    private readonly static Dictionary<AssetBundleType, ABVariableString>   ASSET_BUNDLE_ABV = new Dictionary<AssetBundleType, ABVariableString>()
    {
        { AssetBundleType.FestivalCapitalistHill,   ABVariables.FESTIVAL_KINGDOM_PARAMS[1] },
        { AssetBundleType.FestivalChristmas,        ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalEaster,           ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalFathersDay,       ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalHalloween,        ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalIndependenceDay,  ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalLaborDay,         ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalMotoCity,         ABVariables.FESTIVAL_KINGDOM_PARAMS[0]  },
        { AssetBundleType.FestivalSpring,           ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalStPatricks,       ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalSummer,           ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalSuperBowl,        ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalThanksgiving,     ABVariables.FESTIVAL_TYPE               },
        { AssetBundleType.FestivalValentines,       ABVariables.FESTIVAL_TYPE               },
    };
    /// <summary>
    /// This is the only table with an Invalid entry. The result listeners index it with
    /// s_pending_asset_bundle_type, which is Invalid when nothing is pending, so that entry keeps
    /// the lookup from throwing. auto_download_asset_bundles walks this table, so a type missing
    /// here is never downloaded automatically.
    /// </summary>
    private readonly static Dictionary<AssetBundleType, string>    ASSET_BUNDLE_ID = new Dictionary<AssetBundleType, string>()
    {
        { AssetBundleType.Invalid,                  "invalid"                     },
        { AssetBundleType.FestivalCapitalistHill,   "festival_capitalist_hill"    },
        { AssetBundleType.FestivalChristmas,        "festival_christmas"          },
        { AssetBundleType.FestivalEaster,           "festival_easter"             },
        { AssetBundleType.FestivalFathersDay,       "festival_fathers_day"        },
        { AssetBundleType.FestivalHalloween,        "festival_halloween"          },
        { AssetBundleType.FestivalIndependenceDay,  "festival_independence_day"   },
        { AssetBundleType.FestivalLaborDay,         "festival_labor_day"          },
        { AssetBundleType.FestivalMotoCity,         "festival_moto_city"          },
        { AssetBundleType.FestivalSpring,           "festival_spring"             },
        { AssetBundleType.FestivalStPatricks,       "festival_st_patricks"        },
        { AssetBundleType.FestivalSummer,           "festival_summer"             },
        { AssetBundleType.FestivalSuperBowl,        "festival_super_bowl"         },
        { AssetBundleType.FestivalThanksgiving,     "festival_thanksgiving"       },
        { AssetBundleType.FestivalValentines,       "festival_valentines"         },
        { AssetBundleType.Tournaments,              "tournaments"                 }
    };
	/// <summary>
	/// Path prefixes for get_asset_bundle_type. The first prefix that matches wins, for example
	/// "Assets/DLC/Festivals/Easter/x.prefab" gives FestivalEaster.
	/// </summary>
	private readonly static Dictionary<AssetBundleType, string> ASSET_BUNDLE_PATH = new Dictionary<AssetBundleType, string>()
	{
		{ AssetBundleType.FestivalCapitalistHill,	"Assets/DLC/Festivals/CapitalistHill"	},
		{ AssetBundleType.FestivalChristmas,		"Assets/DLC/Festivals/Christmas"		},
		{ AssetBundleType.FestivalEaster,			"Assets/DLC/Festivals/Easter"			},
		{ AssetBundleType.FestivalFathersDay,		"Assets/DLC/Festivals/FathersDay"		},
		{ AssetBundleType.FestivalHalloween,		"Assets/DLC/Festivals/Halloween"		},
		{ AssetBundleType.FestivalIndependenceDay,	"Assets/DLC/Festivals/IndependenceDay"	},
		{ AssetBundleType.FestivalLaborDay,			"Assets/DLC/Festivals/LaborDay"			},
		{ AssetBundleType.FestivalMotoCity,			"Assets/DLC/Festivals/MotoCity"			},
		{ AssetBundleType.FestivalSpring,			"Assets/DLC/Festivals/Spring"			},
		{ AssetBundleType.FestivalStPatricks,		"Assets/DLC/Festivals/StPatricks"		},
		{ AssetBundleType.FestivalSummer,			"Assets/DLC/Festivals/Summer"			},
		{ AssetBundleType.FestivalSuperBowl,		"Assets/DLC/Festivals/SuperBowl"		},
		{ AssetBundleType.FestivalThanksgiving,		"Assets/DLC/Festivals/Thanksgiving"		},
		{ AssetBundleType.FestivalValentines,		"Assets/DLC/Festivals/Valentines"		},
		{ AssetBundleType.Tournaments,				"Assets/DLC/Tournaments"				}
	};
    /// <summary>
    /// Covers every non-Invalid type in ASSET_BUNDLE_ID, so the lookup in is_ready_for_download
    /// cannot miss during auto download. Each .Value is read once, when the class is first
    /// initialized, so later changes to that variable are not seen here.
    /// </summary>
    private readonly static Dictionary<AssetBundleType, int>       ASSET_BUNDLE_PLAYER_LEVEL = new Dictionary<AssetBundleType, int>()
    {
        { AssetBundleType.FestivalCapitalistHill,   9                                                   },
        { AssetBundleType.FestivalChristmas,        ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalEaster,           ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalFathersDay,       ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalHalloween,        ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalIndependenceDay,  ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalLaborDay,         ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalMotoCity,         5                                                   },
        { AssetBundleType.FestivalSpring,           ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalStPatricks,       ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalSummer,           ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalSuperBowl,        ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalThanksgiving,     ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.FestivalValentines,       ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value },
        { AssetBundleType.Tournaments,              16                                                  }
    };

    /// <summary>
    /// The one forced download waiting for a fresh manifest, or Invalid when there is none. While
    /// it is set, force_download_asset_bundle ignores every new request.
    /// </summary>
    private        static  AssetBundleType s_pending_asset_bundle_type = AssetBundleType.Invalid;
    private        static  bool            s_can_use_mobile_data       = true;
    /// <summary>
    /// Makes load_cached_bundles run its loop only once.
    /// </summary>
    private        static  bool            s_is_cache_loaded           = false;

    public static void setup()
    {
        // Listeners go on before initialize, so any ready or init-failed event that initialize
        // raises is caught.
        AssetBundleManager.add_listeners();
        DownloadManager.Instance.initialize();
    }

    public static void delete_asset_bundle( AssetBundleType asset_bundle_type )
    {
        if( asset_bundle_type == AssetBundleType.Invalid )
        {
            return;
        }
        string bundle_name = ASSET_BUNDLE_ID[asset_bundle_type];
        if( DownloadManager.Instance.is_bundle_loaded( bundle_name ) )
        {
            // A loaded bundle is unloaded, with true as the flag, before its files are deleted.
            DownloadManager.Instance.unload_bundle( bundle_name, true );
        }
        DownloadManager.Instance.delete_bundle( bundle_name );
    }

    public static void force_download_asset_bundle( AssetBundleType asset_bundle_type )
    {
        // A request that comes while another one is pending, or before the system is ready, is
        // dropped, not queued.
        if( s_pending_asset_bundle_type != AssetBundleType.Invalid ||
            !DownloadManager.Instance.IsSystemReady )
        {
            return;
        }
        string bundle_name = ASSET_BUNDLE_ID[asset_bundle_type];
        List<string> available_bundle_ids = DownloadManager.Instance.available_bundle_ids;
        // A bundle that is absent from the manifest, or any bundle while a forced manifest is
        // flagged, has to wait for a fresh manifest. on_new_manifest_downloaded_listner picks up
        // the pending type.
        if( DownloadManager.Instance.IsForceManifest ||
            !available_bundle_ids.Contains( bundle_name ) )
        {
            s_pending_asset_bundle_type = asset_bundle_type;
            DownloadManager.Instance.force_download_server_manifest();
        }
        else
        {
            delete_asset_bundle( asset_bundle_type );
            // The local copy is removed first so the download starts from nothing. The only
            // difference from the auto-download call is true as the fourth argument.
            DownloadManager.Instance.download_bundle( bundle_name, false, true, true, RETRY_COUNT );
        }
    }

    public static AssetBundleType get_asset_bundle_type( string path )
    {
        if( string.IsNullOrEmpty( path ) )
        {
            return AssetBundleType.Invalid;
        }
        // Scans the prefixes in enumeration order. A null, empty or unmatched path gives Invalid.
        foreach( var pair in ASSET_BUNDLE_PATH )
        {
            if( path.StartsWith( pair.Value ) )
            {
                return pair.Key;
            }
        }
        return AssetBundleType.Invalid;
    }

    /// <summary>
    /// There are three outcomes. It returns null for Invalid or for a bundle that is not on disk,
    /// and in the second case it starts a forced download. It loads a downloaded bundle that is not
    /// yet loaded, or returns the bundle that is already loaded.
    /// </summary>
    public static AssetBundle get_asset_bundle( AssetBundleType asset_bundle_type )
    {
        if( asset_bundle_type == AssetBundleType.Invalid )
        {
            return null;
        }
        string bundle_name = ASSET_BUNDLE_ID[asset_bundle_type];
        if( !DownloadManager.Instance.is_bundle_downloaded( bundle_name ) )
        {
            force_download_asset_bundle( asset_bundle_type );
            return null;
        }
        if( !DownloadManager.Instance.is_bundle_loaded( bundle_name ) )
        {
            return DownloadManager.Instance.load_bundle( bundle_name );
        }

        AssetBundle asset_bundle = DownloadManager.Instance.get_loaded_bundle( bundle_name );
        return asset_bundle;
    }

    /// <summary>
    /// Only checks for a real bundle type and a non-empty path; it does not check that the path
    /// belongs to that bundle.
    /// </summary>
    public static bool is_valid( AssetBundleType asset_bundle_type, string asset_path )
    {
        return asset_bundle_type != AssetBundleType.Invalid &&
               !string.IsNullOrEmpty( asset_path );
    }

    /// <summary>
    /// asset_path only feeds is_valid; the disk check is made for the whole bundle, not for the
    /// asset.
    /// </summary>
    public static bool is_available_on_disk( AssetBundleType asset_bundle_type, string asset_path )
    {
        if( !is_valid( asset_bundle_type, asset_path ) )
        {
            return false;
        }
        return DownloadManager.Instance.is_bundle_downloaded( ASSET_BUNDLE_ID[asset_bundle_type] );
    }

    public static bool is_available_on_disk( AssetBundleType asset_bundle_type )
    {
        if( asset_bundle_type == AssetBundleType.Invalid )
        {
            return false;
        }
        return DownloadManager.Instance.is_bundle_downloaded( ASSET_BUNDLE_ID[asset_bundle_type] );
    }

    /// <summary>
    /// True for exactly the fourteen Festival types; Tournaments and Invalid give false.
    /// </summary>
    public static bool is_festival( AssetBundleType asset_bundle_type )
    {
        switch( asset_bundle_type )
        {
        case AssetBundleType.FestivalEaster:
        case AssetBundleType.FestivalSummer:
        case AssetBundleType.FestivalHalloween:
        case AssetBundleType.FestivalThanksgiving:
        case AssetBundleType.FestivalChristmas:
        case AssetBundleType.FestivalSuperBowl:
        case AssetBundleType.FestivalValentines:
        case AssetBundleType.FestivalStPatricks:
        case AssetBundleType.FestivalSpring:
        case AssetBundleType.FestivalFathersDay:
        case AssetBundleType.FestivalIndependenceDay:
        case AssetBundleType.FestivalLaborDay:
        case AssetBundleType.FestivalMotoCity:
        case AssetBundleType.FestivalCapitalistHill:
            return true;
        default:
            return false;
        }
    }

    /// <summary>
    /// A bundle is skipped when it is Invalid, has an empty id or is missing from the manifest. A
    /// bundle not yet on disk is downloaded only if is_ready_for_download agrees. A bundle already
    /// on disk is deleted and fetched again when it has a new version, without the readiness check.
    /// </summary>
    private static void auto_download_asset_bundles()
    {
        if( ABVariables.DEBUG_SKIP_ASSET_BUNDLES.Value )
        {
            return;
        }
        List<string> available_bundle_ids = DownloadManager.Instance.available_bundle_ids;
        foreach( var pair in ASSET_BUNDLE_ID )
        {
            AssetBundleType asset_bundle_type = pair.Key;
            string          bundle_name       = pair.Value;
            if( string.IsNullOrEmpty( bundle_name ) ||
                pair.Key == AssetBundleType.Invalid ||
                !available_bundle_ids.Contains( bundle_name ) )
            {
                continue;
            }
            if( !DownloadManager.Instance.is_bundle_downloaded( bundle_name ) )
            {
                if( is_ready_for_download( asset_bundle_type ) )
                {
                    DownloadManager.Instance.download_bundle( bundle_name,
                                                              false,
                                                              true,
                                                              false,
                                                              RETRY_COUNT );
                }
            }
            else
            {
                if( DownloadManager.Instance.has_new_version( bundle_name ) )
                {
                    delete_asset_bundle( pair.Key );
                    DownloadManager.Instance.download_bundle( bundle_name,
                                                              false,
                                                              true,
                                                              false,
                                                              RETRY_COUNT );
                }
            }
        }
    }

    /// <summary>
    /// The checks run in order: the level requirement, then the tournament flag, then the
    /// non-festival pass. For festivals they continue with a non-empty ABVariableString, the
    /// kingdom branch, the festival type match and the date window.
    /// </summary>
    private static bool is_ready_for_download( AssetBundleType asset_bundle_type )
    {
        if( asset_bundle_type == AssetBundleType.Invalid )
        {
            return false;
        }
        if( PlayerManager.Level < ASSET_BUNDLE_PLAYER_LEVEL[asset_bundle_type] )
        {
            return false;
        }
        if( asset_bundle_type == AssetBundleType.Tournaments )
        {
            return TournamentManager.IsWaitingForAssetBundle;
        }
        if( !is_festival( asset_bundle_type ) )
        {
            return true;
        }
        ABVariableString variable = null;
        if( ASSET_BUNDLE_ABV.TryGetValue( asset_bundle_type, out variable ) &&
            variable != null &&
            string.IsNullOrEmpty( variable.Value ) )
        {
            return false;
        }
        // This compares the enum's numeric values. Every type declared at or after
        // FestivalMotoCity takes the kingdom branch, so reordering AssetBundleType changes which
        // festivals end up here.
        if( asset_bundle_type >= AssetBundleType.FestivalMotoCity )
        {
            return FestivalManager.IsKingdomFestivalAvailable;
        }
        // Only the text before the first "|" names the festival type, for example "A|B" gives "A";
        // with no "|" the whole value is used.
        int   festival_type_length = variable.Value.IndexOf( "|" );
        string type                = festival_type_length != -1 ? variable.Value.Substring( 0, festival_type_length ) : variable.Value;
        FestivalType festival_type = FestivalManager.get_festival_type( type );
        // Many festivals share FESTIVAL_TYPE, so only the bundle that FestivalManager maps to the
        // configured type passes.
        if( asset_bundle_type != FestivalManager.ASSET_BUNDLE_TYPE[festival_type] )
        {
            return false;
        }
        var date_end = GameHelperTycoon.get_date( ABVariables.FESTIVAL_DATE_END );
        if( Main.Date > date_end )
        {
            return false;
        }
        var date_preview = GameHelperTycoon.get_date( ABVariables.FESTIVAL_DATE_PREVIEW );
        // Past the end date gives false, and past the preview date gives true.
        if( Main.Date > date_preview )
        {
            return true;
        }
        // Before the preview date, the result is true only within 12 hours, which is 43200
        // seconds. A preview 5 h away is 18000 s, which is below 43200, so it gives true; a
        // preview 20 h away is 72000 s, which gives false.
        return (date_preview - Main.Date).TotalSeconds < 12f * 3600f;
    }

    private static void load_cached_bundles()
    {
        if( s_is_cache_loaded )
        {
            return;
        }
        List<string> cached_bundle_ids = DownloadManager.Instance.cached_bundle_ids;
        for(int i = 0; i < cached_bundle_ids.Count; ++i )
        {
            // Starts an asynchronous load for every cached bundle id; nothing here waits for the
            // loads to finish.
            DownloadManager.Instance.load_bundle_async( cached_bundle_ids[i] );
        }
        s_is_cache_loaded = true;
    }

    private static void add_listeners()
    {
        DownloadManager.on_bundle_download_failed_event       += on_bundle_download_failed_listener;
        DownloadManager.on_bundle_load_failed_event           += on_bundle_load_failed_listener;
        DownloadManager.on_bundle_download_succeeded_event    += on_bundle_download_succeeded_listener;
        DownloadManager.on_new_manifest_downloaded_event      += on_new_manifest_downloaded_listner;
        DownloadManager.on_system_ready_event                 += on_system_ready_listener;
        DownloadManager.on_system_init_failed_event           += on_system_init_failed_listener;
    }

    private static void on_bundle_load_failed_listener( string bundle_id )
    {
        // Flags a forced manifest, so the next force_download_asset_bundle refreshes the manifest
        // before it downloads again.
        DownloadManager.Instance.IsForceManifest = true;
        if( ASSET_BUNDLE_ID[s_pending_asset_bundle_type] == bundle_id )
        {
            s_pending_asset_bundle_type = AssetBundleType.Invalid;
        }
    }

    private static void on_bundle_download_failed_listener( string bundle_id, DownloadManager.ErrorStatus error_status )
    {
        DownloadManager.Instance.IsForceManifest = true;
        if( ASSET_BUNDLE_ID[s_pending_asset_bundle_type] == bundle_id )
        {
            s_pending_asset_bundle_type = AssetBundleType.Invalid;
        }
    }

    private static void on_bundle_download_succeeded_listener( string bundle_id )
    {
        // When nothing is pending, the id is compared against "invalid", so a real bundle id
        // leaves the state as it is.
        if( ASSET_BUNDLE_ID[s_pending_asset_bundle_type] == bundle_id )
        {
            s_pending_asset_bundle_type = AssetBundleType.Invalid;
        }
    }

    private static void on_new_manifest_downloaded_listner()
    {
        if( s_pending_asset_bundle_type != AssetBundleType.Invalid )
        {
            // Pending is copied and cleared before the retry, because force_download_asset_bundle
            // returns at once while a type is pending.
            AssetBundleType pending_asset_bundle_type = s_pending_asset_bundle_type;
            s_pending_asset_bundle_type = AssetBundleType.Invalid;
            // A bundle that the fresh manifest still lacks is not asked for again, which would
            // fetch the manifest every frame.
            if( DownloadManager.Instance.available_bundle_ids.Contains( ASSET_BUNDLE_ID[pending_asset_bundle_type] ) )
            {
                force_download_asset_bundle( pending_asset_bundle_type );
            }
        }
    }

    private static void on_system_ready_listener()
    {
        // Both handlers unsubscribe, so only the first of ready or init-failed acts, and it acts
        // once.
        DownloadManager.on_system_ready_event       -= on_system_ready_listener;
        DownloadManager.on_system_init_failed_event -= on_system_init_failed_listener;
        auto_download_asset_bundles();
    }

    private static void on_system_init_failed_listener()
    {
        DownloadManager.on_system_ready_event       -= on_system_ready_listener;
        DownloadManager.on_system_init_failed_event -= on_system_init_failed_listener;
        // After a failed init, the first forced download refetches the manifest before it tries to
        // download.
        DownloadManager.Instance.IsForceManifest = true;
    }
}
