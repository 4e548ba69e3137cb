/*
 * Sells a reward that the player earns by watching a video while a festival is active. The
 * Currency variant pays a one-off amount of the festival's currency, and the Tap variant adds time
 * to a saved tap effect. setup builds the save key for the next-available time and, for Tap, a
 * TimedEffect registered with TapManager, so it has to run before IsAvailable, get_bonus or
 * finalize_purchase reads those fields. A purchase checks price and availability, locks the
 * product until Main.Midnight, applies the variant's effect, then runs the base finalization.
 */
using UnityEngine;

public class ProductFestivalVideo : ProductStandard
{   public enum Variant
    {   Invalid = -1,
        /// <summary>
        /// Currency is 1 and Tap follows as 2; the default Invalid (-1) matches neither reward
        /// branch, so such a product pays nothing of its own on purchase.
        /// </summary>
        Currency = 1,
        Tap
    }

    public RewardPlayerResource Reward
    {   get;
        private set;
    }
    public static bool IsAnyAvailable
    {   get
        {   if (!ABVariables.FESTIVAL_VIDEO_PRODUCTS_AVAILABLE.Value)
            {   return false;
            }

            // The checks short-circuit in order: the AB flag, then the festival state, then each
            // product's own IsAvailable.
            if (FestivalManager.FeatureState != FeatureState.Active)
            {   return false;
            }

            ProductFestivalVideo[] ps = ProductManager.ProductsFestivalVideo;
            for (int i = 0; i < ps.Length; i++)
            {   if (ps[i].IsAvailable)
                {   return true;
                }
            }

            return false;
        }
    }

    [SerializeField] private Variant m_variant = Variant.Invalid;
    [SerializeField] private double m_value;
    [SerializeField] private double m_duration;

    /// <summary>
    /// All four must hold: the flag is on, no Tap effect time is left (always 0 for Currency, whose
    /// m_timed_effect stays null), the lockout time saved at purchase is already past, and a video
    /// can be shown.
    /// </summary>
    public override bool IsAvailable
    {   get
        {   return ABVariables.FESTIVAL_VIDEO_PRODUCTS_AVAILABLE.Value
                        && SecondsRemaining <= 0.0
                        && TimeAvailable < Main.CurrentTime
                        && IncentivizeManager.IsVideoAvailable;
        }
    }
    public double Duration
    {   get { return m_duration; }
    }

    public PlayerResourceDelta PlayerResourceDelta
    {   get
        {   if (m_variant != Variant.Currency)
            {   return null;
            }

            // Built once and cached; while no currency festival is active it stays null and is
            // retried on the next read, and once built it keeps the first festival type and
            // m_value.
            if (m_player_resource_delta == null
                    && FestivalManager.ActiveCurrencyFestival != PlayerResourceType.Invalid)
            {   m_player_resource_delta = new PlayerResourceDelta(FestivalManager.ActiveCurrencyFestival, m_value);
            }

            return m_player_resource_delta;
        }
    }
    public ProductFestivalVideo.Variant ProductVariant
    {   get { return m_variant; }
    }
    public double SecondsRemaining
    {   get { return m_timed_effect != null ? m_timed_effect.SecondsRemaining : 0.0; }
    }
    /// <summary>
    /// Saved under SaveKeyBase + "TimeAvailable" with default 0.0, so with no saved value the time
    /// check passes whenever Main.CurrentTime is positive.
    /// </summary>
    public double TimeAvailable
    {   get { return SaveSystem.get_double(m_save_key_time_available, 0.0); }
        private set { SaveSystem.set_double(m_save_key_time_available, value); }
    }

    private PlayerResourceDelta m_player_resource_delta;
    private TimedEffect m_timed_effect;
    private string m_save_key_time_available;

    public override void setup()
    {   base.setup();
        m_save_key_time_available = SaveKeyBase + "TimeAvailable";

        // Only Tap creates m_timed_effect, and get_bonus dereferences it, so get_bonus is only
        // meaningful on Tap products.
        if (m_variant == Variant.Tap)
        {   string save_key_timed_effect = SaveKeyBase + "TimedEffect";
            m_timed_effect = new TimedEffect(save_key_timed_effect, m_value);
            TapManager.add_timed_effect_coefficient(FestivalManager.ActiveCurrencyFestival, m_timed_effect);
        }
    }
    public double get_bonus(double value, double time)
    {   return m_timed_effect.get_bonus(value, time);
    }

    public override string get_variant()
    {   return EnumCache.PRODUCT_FESTIVAL_VIDEO_VARIANT[m_variant];
    }
    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {   if (!finalize_purchase_price(source, is_gift, is_video_purchase))
        {   return;
        }

        // Availability is checked again after the price step succeeds; if it fails, the method
        // returns before any lockout, reward or base call.
        if (!IsAvailable)
        {   return;
        }

        // For example, a purchase at any time today leaves IsAvailable false until
        // Main.CurrentTime passes the stored midnight value.
        TimeAvailable = Main.Midnight;
        if (m_variant == Variant.Currency)
        {   Reward = new RewardPlayerResource(PlayerResourceDelta, RewardSource.VideoFestival, TierType.Bronze, false);
            Reward.claim();
        }
        if (m_variant == Variant.Tap)
        {   m_timed_effect.add_time(m_duration);
            TapManager.add_timed_effect_coefficient(FestivalManager.ActiveCurrencyFestival, m_timed_effect);
        }
        // is_video_purchase is always passed on as false, whatever the caller gave.
        base.finalize_purchase(source, is_gift, false);
    }

    public override void localize_strings()
    {   base.localize_strings();
        // Currency names are built from the festival currency and amount, and Tap names from a
        // localized phrase with m_value shown to two decimals.
        switch (m_variant)
        {   case Variant.Currency:
                m_display_name_localized = StringDefinitions.build_string(FestivalManager.ActiveCurrencyFestival, m_value);
                break;
            case Variant.Tap:
                m_display_name_localized = Localization.Format("PHRASE_TAP_CHANCE", StringDefinitions.double_to_string(m_value, 2));
                break;
        }
    }
}
