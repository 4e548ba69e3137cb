/*
 * Shows a reward crate whose top and bottom sprites depend on a tier, and plays idle and open
 * clips, using the gold clips for the Gold tier. populate must run first, because both animation
 * methods read the stored tier.
 */
using UnityEngine;

public class WidgetRewardCrate : ResourceBase
{
    [SerializeField]
    private Animation           m_animation;

    [SerializeField]
    private AnimationClip       m_anim_clip_idle;

    [SerializeField]
    private AnimationClip       m_anim_clip_open;

    [SerializeField]
    private AnimationClip       m_anim_clip_gold_idle;

    [SerializeField]
    private AnimationClip       m_anim_clip_gold_open;

    [SerializeField]
    private WidgetIcon2D        m_sprite_bottom;

    [SerializeField]
    private WidgetIcon2D        m_sprite_top;

    [SerializeField]
    private string[]            m_sprite_names_bottom;

    [SerializeField]
    private string[]            m_sprite_names_top;

    private TierType            m_tier_type;

    public void populate(TierType tier_type)
    {
        NGUITools.SetActive(gameObject, true);

        m_tier_type = tier_type;

        var index = 0;

        // Index into both sprite-name arrays, from Bronze 0 through Global 5; any other tier keeps
        // 0. The arrays are read with value_or_default in this index order.
        switch (m_tier_type)
        {
            case TierType.Bronze:
                index = 0;
                break;
            case TierType.Silver:
                index = 1;
                break;
            case TierType.Gold:
                index = 2;
                break;
            case TierType.Platinum:
                index = 3;
                break;
            case TierType.None:
                index = 4;
                break;
            case TierType.Global:
                index = 5;
                break;
        }

        m_sprite_top.change_sprite(m_sprite_names_top.value_or_default(index));
        m_sprite_bottom.change_sprite(m_sprite_names_bottom.value_or_default(index));

        // Animation is reset after the object is activated and the sprites are set.
        UIHelper.reset(m_animation);
    }

    public void play_idle_animation()
    {
        var clip = (m_tier_type == TierType.Gold ? m_anim_clip_gold_idle : m_anim_clip_idle);

        if (clip == null)
            return;

        m_animation.CrossFade(clip.name);
    }

    /// <summary>
    /// Returns the open clip's length in seconds so callers can wait for it, or 0 when no clip is
    /// set. The state is fetched before the cross-fade starts.
    /// </summary>
    public float play_open_animation()
    {
        var clip = (m_tier_type == TierType.Gold ? m_anim_clip_gold_open : m_anim_clip_open);

        if (clip == null)
            return 0.0f;

        var clip_state = m_animation[clip.name];
        m_animation.CrossFade(clip.name);

        SoundManager.play_sound(SoundType.UIRewardCrateOpen, 0.0f);

        return clip_state.length;
    }
}
