/*
 * Holds the constants behind FestivalManager: the enum boundary between seasonal and kingdom
 * festivals, the SaveSystem key names, and two tables from festival type to asset bundle and to
 * festival currency.
 */
using System.Collections.Generic;

public partial class FestivalManager
{
    public static FestivalType DEFAULT_FESTIVAL_TYPE = FestivalType.Easter;
    /// <summary>
    /// is_kingdom_festival and is_seasonal_festival split FestivalType at this value by enum order,
    /// so changing it or reordering the enum changes which festivals are kingdom festivals.
    /// </summary>
    public static FestivalType DEFAULT_FESTIVAL_TYPE_KINGDOM = FestivalType.MotoCity;

    /// <summary>
    /// Keys containing {0} get the festival name from EnumCache, giving one cached date and one
    /// completion flag per festival type.
    /// </summary>
    private const string SAVE_KEY_DATE_CACHED = "FestivalManager::DateCached{0}";
    private const string SAVE_KEY_KINGDOM_COMPLETE = "FestivalManager::KingdomComplete{0}";
    private const string SAVE_KEY_KINGDOM_DATE_AVAILABLE = "FestivalManager::KingdomDateAvailable";
    private const string SAVE_KEY_NUM_OBJECTIVES_COMPLETE = "FestivalManager::NumObjectivesComplete";
    private const string SAVE_KEY_NUM_VIDEOS = "FestivalManager::NumVideos";
    /// <summary>
    /// Backs IsSeasonalFestivalAvailable.
    /// </summary>
    private const string SAVE_KEY_SEASONAL_AVAILABLE = "FestivalManager::SeasonalViewed";
    private const string SAVE_KEY_TIME_VIDEO_RESET = "FestivalManager::TimeVideoReset";

    /// <summary>
    /// Has an Invalid row because check_asset_bundle and debug_delete_asset_bundle look up
    /// ActiveFestival while it can be Invalid. A FestivalType missing here makes the Dictionary
    /// indexer throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<FestivalType, AssetBundleType> ASSET_BUNDLE_TYPE =
        new Dictionary<FestivalType, AssetBundleType>()
        {
            { FestivalType.Invalid, AssetBundleType.Invalid },
            { FestivalType.CapitalistHill, AssetBundleType.FestivalCapitalistHill },
            { FestivalType.Christmas, AssetBundleType.FestivalChristmas },
            { FestivalType.Easter, AssetBundleType.FestivalEaster },
            { FestivalType.FathersDay, AssetBundleType.FestivalFathersDay },
            { FestivalType.Halloween, AssetBundleType.FestivalHalloween },
            { FestivalType.IndependenceDay, AssetBundleType.FestivalIndependenceDay },
            { FestivalType.LaborDay, AssetBundleType.FestivalLaborDay },
            { FestivalType.MotoCity, AssetBundleType.FestivalMotoCity },
            { FestivalType.Spring, AssetBundleType.FestivalSpring },
            { FestivalType.StPatricks, AssetBundleType.FestivalStPatricks },
            { FestivalType.Summer, AssetBundleType.FestivalSummer },
            { FestivalType.SuperBowl, AssetBundleType.FestivalSuperBowl },
            { FestivalType.Thanksgiving, AssetBundleType.FestivalThanksgiving },
            { FestivalType.Valentines, AssetBundleType.FestivalValentines },
        };

    /// <summary>
    /// Keyed on Invalid too, because ActiveCurrencyFestival reads it with no festival.
    /// get_kingdom_definition walks every row, so a seasonal type counts toward switching seasonal
    /// festivals on only if it is listed here.
    /// </summary>
    public static readonly Dictionary<FestivalType, PlayerResourceType> CURRENCY_FESTIVAL =
        new Dictionary<FestivalType, PlayerResourceType>()
        {
            { FestivalType.Invalid, PlayerResourceType.Invalid },
            { FestivalType.CapitalistHill, PlayerResourceType.CurrencyFestivalCapitalistHill },
            { FestivalType.Christmas, PlayerResourceType.CurrencyFestivalChristmas },
            { FestivalType.Easter, PlayerResourceType.CurrencyFestivalEaster },
            { FestivalType.FathersDay, PlayerResourceType.CurrencyFestivalFathersDay },
            { FestivalType.Halloween, PlayerResourceType.CurrencyFestivalHalloween },
            { FestivalType.IndependenceDay, PlayerResourceType.CurrencyFestivalIndependenceDay },
            { FestivalType.LaborDay, PlayerResourceType.CurrencyFestivalLaborDay },
            { FestivalType.MotoCity, PlayerResourceType.CurrencyFestivalMotoCity },
            { FestivalType.Spring, PlayerResourceType.CurrencyFestivalSpring },
            { FestivalType.StPatricks, PlayerResourceType.CurrencyFestivalStPatricks },
            { FestivalType.Summer, PlayerResourceType.CurrencyFestivalSummer },
            { FestivalType.SuperBowl, PlayerResourceType.CurrencyFestivalSuperBowl },
            { FestivalType.Thanksgiving, PlayerResourceType.CurrencyFestivalThanksgiving },
            { FestivalType.Valentines, PlayerResourceType.CurrencyFestivalValentines },
        };
}
