/*
 * Shows a building as one of several tier objects and animates moves between tiers. set_visual
 * clamps the requested tier and applies the palette material and idle tweens. It then either swaps
 * tiers instantly or starts an upgrade or downgrade coroutine, which steps one tier at a time and
 * plays each tier's upgrade clip forward or in reverse. Only one direction runs at a time:
 * starting one stops the other, and taps are ignored while either runs. The Animation property
 * returns the current tier's animation, so the component being driven changes as m_tier_current
 * moves.
 */
using System.Collections;
using UnityEngine;



public class WorldObjectBuilding : WorldObjectBase
{
    [SerializeField]private GameObject[] m_tiers;
    [SerializeField]private AnimationClip m_animation_idle;
    [SerializeField]private AnimationClip m_animation_lineage_transition;
    [SerializeField]private SoundType m_sound_lineage_transition = SoundType.Invalid;
    [SerializeField]private AnimationClip[] m_animations_upgrade;
    [SerializeField]private UITweener[] m_tweens_idle;
    [SerializeField]private Material[] m_materials_palette;
    [SerializeField]private GameObject m_display_palette_effect;
    /// <summary>
    /// Built lazily from each tier's MeshAnimated; the entry stays null for a tier without one.
    /// </summary>
    private Animation[] m_animations;
    private PaletteType m_palette_current;
    /// <summary>
    /// Each coroutine clears its own handle when it finishes, so a non-null handle means that
    /// direction is still running.
    /// </summary>
    private Coroutine m_upgrade_coroutine;
    private Coroutine m_downgrade_coroutine;
    private int m_tier_target;
    private int m_tier_current;


    public override Animation Animation
    {
        get
        {
            if (m_animations == null)
            {
                m_animations = new Animation[m_tiers.Length];
                for (int i = 0; i < m_animations.Length; i++)
                {
                    var component = m_tiers[i].GetComponent<MeshAnimated>();
                    if (component != null) m_animations[i] = component.Animation;
                }
            }
            return m_animations[m_tier_current];
        }
    }


    public override void on_tap()
    {
        if (m_upgrade_coroutine != null || m_downgrade_coroutine != null) return;
        base.on_tap();
    }


    public float play_lineage_transition_animation()
    {
        if (m_animation_lineage_transition == null || Animation == null) return 0f;
        var state = Animation[m_animation_lineage_transition.name];
        state.normalizedTime = 0f;
        state.speed = 1f;
        Animation.CrossFade(m_animation_lineage_transition.name);
        if (m_sound_lineage_transition != SoundType.Invalid) SoundManager.play_sound(m_sound_lineage_transition, 0f);
        // Returns the clip length so callers can wait for it, or 0 when nothing can play.
        return state.length;
    }


    public void set_visual(int tier, PaletteType palette_type, bool is_purchased, bool instant)
    {
        // Example: with three tiers, a tier of 5 becomes 2 and a tier of -1 becomes 0.
        m_tier_target = Mathf.Clamp(tier, 0, m_tiers.Length - 1);
        set_palette(is_purchased? palette_type : PaletteType.Default);
        // Brightness is adjusted only while the default palette is shown.
        if (m_palette_current == PaletteType.Default) set_brightness(is_purchased, instant);
        if (is_purchased)
        {
            UIHelper.play(m_tweens_idle, true, false);
        }
        else
        {
            UIHelper.reset(m_tweens_idle);
        }
        // Falls back to an instant swap when there is no animation, no upgrade clip exists for the
        // target tier, or the tier objects fail the is_any_active check.
        if (Animation == null || !m_animations_upgrade.is_index_valid(m_tier_target) || !m_tiers.is_any_active(false)) instant = true;
        // An unchanged tier needs work only when an instant refresh is forced.
        if (m_tier_target == m_tier_current && !instant) return;
        if (instant)
        {
            m_tier_current = m_tier_target;
            stop_all();
            set_visual();
            play_idle_animation();
        }
        else if (m_tier_current < m_tier_target && m_upgrade_coroutine == null)
        {
            // The pending downgrade is cancelled so the upgrade continues from whatever tier it
            // reached. An upgrade that is already running is left alone, because its loop rereads
            // m_tier_target on each step.
            if (m_downgrade_coroutine != null)
            {
                StopCoroutine(m_downgrade_coroutine);
                m_downgrade_coroutine = null;
            }
            m_upgrade_coroutine = StartCoroutine(play_upgrade_animation_coroutine());
        }
        else if (m_tier_current > m_tier_target && m_downgrade_coroutine == null)
        {
            if (m_upgrade_coroutine != null)
            {
                StopCoroutine(m_upgrade_coroutine);
                m_upgrade_coroutine = null;
            }
            m_downgrade_coroutine = StartCoroutine(play_downgrade_animation_coroutine());
        }
    }


    private void set_visual()
    {
        for (int i = 0; i < m_tiers.Length; i++) m_tiers[i].SetActive(i == m_tier_current);
        m_tiers[m_tier_current].transform.localScale = Vector3.one;
    }


    private void stop_all()
    {
        if (m_upgrade_coroutine != null)
        {
            StopCoroutine(m_upgrade_coroutine);
            m_upgrade_coroutine = null;
        }
        if (m_downgrade_coroutine != null)
        {
            StopCoroutine(m_downgrade_coroutine);
            m_downgrade_coroutine = null;
        }
        if (Animation == null) return;
        Animation.Stop();
    }


    private void play_idle_animation()
    {
        if (m_animation_idle == null || Animation == null) return;
        var animation_state = Animation[m_animation_idle.name];
        animation_state.normalizedTime = 0f;
        animation_state.speed = 1f;
        Animation.CrossFade(m_animation_idle.name);
    }


    private void set_palette(PaletteType palette_type)
    {
        // Palette values beyond the material array are ignored, as is a repeat of the current
        // palette.
        if (!m_materials_palette.is_index_valid((int)palette_type)) return;
        if (palette_type == m_palette_current) return;
        m_palette_current = palette_type;
        NGUITools.SetActive(m_display_palette_effect, palette_type > PaletteType.Default);
        for (int i = 0; i < m_meshes.Length; i++)
        {
            m_meshes[i].material = m_materials_palette[(int)palette_type];
        }
    }


    private IEnumerator play_upgrade_animation_coroutine()
    {
        while (m_tier_current < m_tier_target)
        {
            // The next tier is shown alongside the old one while its clip plays; the old tier is
            // hidden only after the wait.
            ++m_tier_current;
            m_tiers[m_tier_current].SetActive(true);
            // Without an animation, the loop advances through the tiers with no wait.
            if (Animation == null) continue;
            var clip = m_animations_upgrade[m_tier_current];
            var animation_state = Animation[clip.name];
            animation_state.normalizedTime = 0f;
            animation_state.speed = 1f;
            Animation.CrossFade(clip.name);
            SoundManager.play_sound(SoundType.UIBuildMilestone, 0f);
            yield return new WaitForSeconds(animation_state.length);
            if (m_tiers.is_index_valid(m_tier_current - 1)) m_tiers[m_tier_current - 1].SetActive(false);
        }
        set_visual();
        play_idle_animation();
        m_upgrade_coroutine = null;
    }


    private IEnumerator play_downgrade_animation_coroutine()
    {
        while (m_tier_current > m_tier_target)
        {
            if (Animation == null) { --m_tier_current; continue; }
            var clip = m_animations_upgrade[m_tier_current];
            var animation_state = Animation[clip.name];
            // A downgrade plays the current tier's upgrade clip backward from its end, then hides
            // that tier and steps down.
            animation_state.normalizedTime = 1f;
            animation_state.speed = -1f;
            Animation.CrossFade(clip.name);
            yield return new WaitForSeconds(animation_state.length);
            if (m_tiers.is_index_valid(m_tier_current)) m_tiers[m_tier_current].SetActive(false);
            --m_tier_current;
        }
        set_visual();
        play_idle_animation();
        m_downgrade_coroutine = null;
    }
}
