/*
 * Describes a video-reward product: a serialized resource amount and reward source that Reward
 * turns into a RewardPlayerResource, plus a Variant that EnumCache maps to a name.
 */
using UnityEngine;


public class ProductVideo :
  ProductBase {
  [SerializeField] private PlayerResourceDelta m_player_resource_delta;
  [SerializeField] private RewardSource m_reward_source = RewardSource.Invalid;
  [SerializeField] private ProductVideo.Variant m_variant = ProductVideo.Variant.Invalid;

  public ProductVideo.Variant ProductVariant {
    get { return m_variant; }
    }

  public RewardPlayerResource Reward {
    // A new reward with no tier is built on every read.
    get { return new RewardPlayerResource(m_player_resource_delta, m_reward_source, TierType.None); }
    }

  public override string get_variant() {
    return EnumCache.PRODUCT_VIDEO_VARIANT[ProductVariant];
    }

  /// <summary>
  /// The members are spaced a thousand apart rather than numbered one after another; Invalid is -1.
  /// </summary>
  public enum Variant {
    Invalid = -1,
    InternalInterstitialGachaOne = 1000,
    InternalInterstitialGachaTwo = 2000,
    InternalInterstitialTokenGachaGold = 3000,
    InternalInterstitialVideo = 4000
    }
  }
