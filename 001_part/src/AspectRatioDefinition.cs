/*
 * Holds layout data for one aspect ratio and exposes it read-only: a banner position, a banner
 * background sprite, a set of anchors and two anchor offset arrays, one default and one for
 * banners.
 */
using UnityEngine;

[System.Serializable]
public class AspectRatioDefinition : DefinitionBase
{
	[SerializeField] private AdSystemBannerPosition m_banner_position;
	[SerializeField] private UISprite m_banner_background;
	[SerializeField] private AspectRatio m_aspect_ratio = AspectRatio.Ratio_9_16;
	[SerializeField] private UIAnchor[] m_anchors;
	[SerializeField] private float[] m_anchor_offsets_default;
	[SerializeField] private float[] m_anchor_offsets_banners;
	
	//property
	public UIAnchor[] Anchors					{ get { return m_anchors;					} }
	public float[] AnchorOffsetsBanners			{ get { return m_anchor_offsets_banners;	} }
	public float[] AnchorOffsetsDefault			{ get { return m_anchor_offsets_default;	} }
	public AspectRatio AspectRatio				{ get { return m_aspect_ratio;				} }
	public UISprite BannerBackground			{ get { return m_banner_background;			} }
	public AdSystemBannerPosition BannerPosition{ get { return m_banner_position;			} }

	/// <summary>
	/// The display name and the unique ID come from the same EnumCache lookup, so two definitions
	/// with the same aspect ratio get the same ID.
	/// </summary>
	public override string DisplayName	{ get { return EnumCache.ASPECT_RATIO[m_aspect_ratio]; }}
	/// <summary>
	/// Sorting follows the enum's numeric value, and the setter throws away any value assigned to
	/// it.
	/// </summary>
	public override int SortWeight		{ get{return (int)m_aspect_ratio; }  set{} }
	public override string UniqueID		{ get { return EnumCache.ASPECT_RATIO[m_aspect_ratio]; }}
}
