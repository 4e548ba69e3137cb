/*
 * Extension and static helpers for NGUI widgets, tweens, Unity animations and particle systems,
 * plus label-formatting shortcuts. Array overloads mostly skip null entries, and nearly every
 * method returns early or returns a neutral value when its input is null or empty. Several array
 * methods return the longest duration so a caller can wait for a group of effects to finish. Label
 * text is built by StringDefinitions or Localization and always passes through the set_value
 * overloads, which turn a null string into an empty one. Coordinate helpers pick the UI camera or
 * Main.Camera depending on whether the object is on LayerDefinitions.UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UIHelper
{
    /// <summary>
    /// Reports whether the button already calls a method with the same name as the action. Only the
    /// method name is compared, so two delegates on different targets with the same method name
    /// both count as a match.
    /// </summary>
    public static bool has_action(this UIButton button, Action action)
    {
        if (button == null || action == null)
        {
            return false;
        }
        string method_name = action.Method.Name;
        EventDelegate found = button.onClick.Find((EventDelegate x) => { return x.methodName == method_name; });
        // If no click handler matches, a UIButtonHold button is also searched through its press
        // events.
        if (null == found)
        {
            UIButtonHold hold_comp = button as UIButtonHold;
            if (hold_comp != null)
            {
                found = hold_comp.OnPressEvents.Find((EventDelegate x) => { return x.methodName == method_name; });
            }
        }
        return found != null;
    }

    public static float get_duration(this UITweener tween, bool include_delay = true)
    {
        if (tween == null)
        {
            return 0.0f;
        }

        return tween.duration + (include_delay ? tween.delay : 0.0f);
    }

    /// <summary>
    /// Returns the largest delay plus duration among the tweens. For example, with (duration 0.5,
    /// delay 0.2) and (duration 0.6, delay 0), 0.7 beats 0.6 and 0.7 is returned.
    /// </summary>
    public static float get_duration(this UITweener[] tweens)
    {
        if (GameHelperTycoon.is_null_empty(tweens))
        {
            return 0.0f;
        }
        // tweens[0] may be null; the null-safe get_duration then gives 0, so any non-null tween
        // with a positive total replaces it.
        UITweener longest_tween = tweens[0];
        for (int i = 0, imax = tweens.Length; i < imax; ++i)
        {
            UITweener t = tweens[i];
            if (t == null)
            {
                continue;
            }
            if (t.delay + t.duration > longest_tween.get_duration())
            {
                longest_tween = t;
            }
        }

        return longest_tween.get_duration();
    }

    /// <summary>
    /// Returns the tween's duration including delay, so the caller knows how long the playback will
    /// last.
    /// </summary>
    public static float play(this UITweener tween, bool forward = true, bool reset = true)
    {
        if (tween == null)
        {
            return 0.0f;
        }
        // Rewinding happens only for forward playback; reverse playback continues from the tween's
        // current position.
        if (reset && forward)
        {
            tween.ResetToBeginning();
        }
        if (forward)
        {
            tween.PlayForward();
        }
        else
        {
            tween.PlayReverse();
        }
        return tween.get_duration();
    }

    /// <summary>
    /// Plays every tween and returns the one with the longest total time, or null for a null or
    /// empty array.
    /// </summary>
    public static UITweener play(this UITweener[] tweens, bool forward = true, bool reset = true)
    {
        if (GameHelperTycoon.is_null_empty(tweens))
        {
            return null;
        }

        UITweener longest_tween = tweens[0];
        for (int i = 0, imax = tweens.Length; i < imax; ++i)
        {
            // A null entry plays nothing and returns 0, so it never replaces the current longest
            // tween.
            float duration = tweens[i].play(forward, reset);
            if (longest_tween == null || duration > longest_tween.get_duration())
            {
                longest_tween = tweens[i];
            }
        }

        return longest_tween;
    }

    /// <summary>
    /// Rewinds the tween and disables it, so it stops updating and sits at its starting value.
    /// </summary>
    public static void reset(this UITweener tween)
    {
        if (tween == null)
        {
            return;
        }

        tween.ResetToBeginning();
        tween.enabled = false;
    }

    public static void reset(this UITweener[] tweens)
    {
        if (tweens == null)
        {
            return;
        }
        int i_max = tweens.Length;

        // Walks back to front; each entry goes through the null-safe single reset, so null entries
        // are harmless.
        for (int i = i_max - 1; i >= 0; --i)
        {
            tweens[i].reset();
        }
    }

    public static bool is_any_playing(this UITweener[] tweens)
    {
        if (tweens == null)
        {
            return false;
        }
        for (int i = 0, imax = tweens.Length; i < imax; ++i)
        {
            UITweener t = tweens[i];
            if (t == null)
            {
                continue;
            }
            // A tween counts as playing while it is enabled on an active object, because NGUI
            // tweens advance only while the component is enabled.
            if (t.enabled && t.gameObject.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Activates and starts each animation's default clip and returns the longest clip length in
    /// seconds. Returns 0 when every entry is null.
    /// </summary>
    public static float play(this Animation[] animations)
    {
        if (animations == null || animations.Length == 0)
        {
            return 0.0f;
        }

        float max_duration = 0.0f;
        for (int i = 0, imax = animations.Length; i < imax; ++i)
        {
            Animation anim = animations[i];
            if (anim == null)
            {
                continue;
            }
            NGUITools.SetActive(anim, true);
            anim.enabled = true;
            anim.Play();
            max_duration = Mathf.Max(max_duration, anim.clip.length);
        }
        return max_duration;
    }

    /// <summary>
    /// Rewind, Play, Sample and Stop apply the first frame immediately and then halt, leaving the
    /// object posed at the start of its default clip.
    /// </summary>
    public static void reset(this Animation animation)
    {
        if (animation == null)
        {
            return;
        }

        animation.Rewind();
        animation.Play();
        animation.Sample();
        animation.Stop();
    }

    /// <summary>
    /// Same reset as above, but limited to the named clip.
    /// </summary>
    public static void reset(this Animation animation, string clip_name)
    {
        if (animation == null)
        {
            return;
        }

        animation.Rewind(clip_name);
        animation.Play(clip_name);
        animation.Sample();
        animation.Stop();
    }

    public static bool is_any_playing(this ParticleSystem[] particle_systems)
    {
        if (GameHelperTycoon.is_null_empty(particle_systems))
        {
            return false;
        }
        for (int i = 0, imax = particle_systems.Length; i < imax; ++i)
        {
            ParticleSystem s = particle_systems[i];
            if (s == null)
            {
                continue;
            }
            // A system on an inactive object does not count, even if isPlaying is true.
            if (s.isPlaying && s.gameObject.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Restarts each active particle system from time 0 and returns the longest constant start
    /// lifetime plus start delay. For example, lifetime 2 and delay 0.5 give 2.5.
    /// </summary>
    public static float play(this ParticleSystem[] particle_systems)
    {
        if (GameHelperTycoon.is_null_empty(particle_systems))
        {
            return 0.0f;
        }

        float longest_lifetime = 0.0f;
        for (int i = 0, imax = particle_systems.Length; i < imax; ++i)
        {
            ParticleSystem particle_system = particle_systems[i];
            // Systems on inactive objects are skipped and add nothing to the returned time.
            if (null == particle_system || particle_system.gameObject.activeInHierarchy == false)
            {
                continue;
            }
            particle_system.time = 0;
            particle_system.Play();

            longest_lifetime = Mathf.Max(longest_lifetime, particle_system.main.startLifetime.constant + particle_system.main.startDelay.constant);
        }

        return longest_lifetime;
    }

    public static void stop(this ParticleSystem[] particle_systems, bool clear)
    {
        if (GameHelperTycoon.is_null_empty(particle_systems))
        {
            return;
        }
        for (int i = 0, imax = particle_systems.Length; i < imax; ++i)
        {
            ParticleSystem particle_system = particle_systems[i];
            if (particle_system == null)
            {
                continue;
            }
            // Stop halts emission; Clear additionally removes particles that are already alive.
            particle_system.Stop();
            if (clear)
            {
                particle_system.Clear();
            }
        }
    }

    /// <summary>
    /// Measures the bounds' on-screen extent and converts it to UI units. The UI camera is used for
    /// UI-layer objects and Main.Camera for everything else.
    /// </summary>
    public static Vector2 ui_size(this Bounds bounds, int layer)
    {
        Camera cam = layer == LayerDefinitions.UI ? UICamera.mainCamera : Main.Camera;
        // projecting bounds to screen
        Vector3 min = cam.WorldToScreenPoint(bounds.min);
        Vector3 max = cam.WorldToScreenPoint(bounds.max);
        Vector2 result = (Vector2)(max - min);
        // applying scale
        result *= UIRoot.list[0].manualHeight / (float)Screen.height;
        return result;
    }

    /// <summary>
    /// Returns the sprite's centre relative to its pivot in local units. With pivotOffset (0, 1),
    /// width 100 and height 50, the result is (50, -25).
    /// </summary>
    public static Vector2 local_center(this UISprite sprite)
    {
        if (sprite == null)
        {
            return Vector2.zero;
        }
        Vector2 pivot = sprite.pivotOffset;
        return new Vector2(
            (0.5f - pivot.x) * sprite.width,
            (0.5f - pivot.y) * sprite.height
        );
    }

    /// <summary>
    /// Returns a position in Main.Camera's world space, so UI objects and scene objects can be
    /// compared or linked.
    /// </summary>
    public static Vector3 world_position(this Transform transform)
    {
        if (null == transform)
        {
            // Vector2.zero converts implicitly to a zero Vector3.
            return Vector2.zero;
        }
        // Not UI so just return the position.
        if (transform.gameObject.layer != LayerDefinitions.UI)
        {
            return transform.position;
        }

        // Convert our world position to the ui camera's.
        Vector3 screen_position = UICamera.mainCamera.WorldToScreenPoint(transform.position);

        // Convert it to our default camera.
        return Main.Camera.ScreenToWorldPoint(screen_position);
    }

    /// <summary>
    /// Starts a rotation tween on obj from from to to. A non-positive duration jumps straight to
    /// the end rotation and disables the tween, so the result is applied at once.
    /// </summary>
    public static TweenRotation begin_rotation(GameObject obj, float duration, Vector3 from, Vector3 to)
    {
        if (obj == null)
        {
            return null;
        }
        TweenRotation tween_rotation = UITweener.Begin<TweenRotation>(obj, duration);
        tween_rotation.from = from;
        tween_rotation.to = to;
        tween_rotation.ResetToBeginning();

        if (duration <= 0)
        {
            tween_rotation.Sample(1f, true);
            tween_rotation.enabled = false;
        }
        return tween_rotation;
    }

    /// <summary>
    /// Overload for components; comp must not be null because its gameObject is read before any
    /// check.
    /// </summary>
    public static TweenRotation begin_rotation(Component comp, float duration, Vector3 from, Vector3 to)
    {
        return begin_rotation(comp.gameObject, duration, from, to);
    }

    /// <summary>
    /// Replaces everything under parent with a single new instance of the resource. Returns null
    /// without touching parent if the id is invalid or parent is null.
    /// </summary>
    public static GameObject attach_widget(ResourceID resource_id, Transform parent)
    {
        if (resource_id == null || !resource_id.IsValid || parent == null)
        {
            return null;
        }
        // destroy old content
        GameHelper.destroy_children(parent);

        // create new content
        GameObject result = ResourceManager.create(resource_id, parent, true);
        // The new object takes the parent's layer, so the same camera as its parent renders it.
        if (result != null)
        {
            // synchronize layer
            NGUITools.SetLayer(result, parent.gameObject.layer);
        }

        return result;
    }

    /// <summary>
    /// Makes sure parent shows the portrait for this advisor, reusing a matching existing portrait
    /// instead of creating a new one.
    /// </summary>
    public static AdvisorPortrait attach_advisor_portrait(this Transform parent, AdvisorBase advisor)
    {
        if (null == parent || null == advisor)
        {
            return null;
        }

        // Check if the parent already has a portrait that matches the advisor.
        AdvisorPortrait result = parent.GetComponentInChildren<AdvisorPortrait>();
        // The first AdvisorPortrait found under parent is kept only when its ResourceID equals the
        // advisor's PortraitID.
        if (null != result && result.ResourceID == advisor.PortraitID)
        {
            return result;
        }

        // The portraits don't match so return the existing portrait to the pool.
        if (null != result)
        {
            result.return_to_pool(false);
        }
        //Create the new portrait.
        result = ResourceManager.create<AdvisorPortrait>(advisor.PortraitID, parent, true);
        // If the advisor's own portrait cannot be created, a default chosen by the advisor's
        // Rarity is tried.
        if (result == null)
        {
            // portrait is missing, replacing with default
            result = ResourceManager.create<AdvisorPortrait>(AdvisorManager.get_default_portrait(advisor.Rarity), parent, true);
        }
        if (result != null)
        {
            NGUITools.SetActive(result, true);
            // always toggle body on to show most recent displayed advisor
            result.show_body(true);
        }
        return result;
    }

    /// <summary>
    /// Picks the definition matching UIManager.AspectRatio and moves its anchors to the banner or
    /// default offsets. Every definition's banner background is hidden first, so at most the chosen
    /// definition's background can end up visible.
    /// </summary>
    public static void refresh_anchors(this AspectRatioDefinition[] definitions)
    {
        if (definitions.is_null_or_empty())
        {
            return;
        }

        AspectRatioDefinition arspect = null;

        int count = definitions.Length;
        for (int i = 0; i < count; ++i)
        {
            AspectRatioDefinition definition = definitions[i];
            if (definition == null)
            {
                continue;
            }

            // save our current ratio definition
            if (definition.AspectRatio == UIManager.AspectRatio)
            {
                // When several definitions match, the last one in the array wins.
                arspect = definition;
            }

            // deactivate banner background by default
            NGUITools.SetActive(definition.BannerBackground, false);
        }

        // no applicable definitions
        if (arspect == null)
        {
            return;
        }

        // determine if banner background should be activated
        bool banner_enabled = AdSystem.IsInitialized && AdManager.IsBannerAdPossible && AdSystem.BannerVisible && arspect.BannerPosition == AdSystem.BannerPosition;
        NGUITools.SetActive(arspect.BannerBackground, banner_enabled);

        UIAnchor[] anchors = arspect.Anchors;
        count = anchors.Length;
        for (int i = 0; i < count; ++i)
        {
            UIAnchor anchor = anchors[i];
            if (anchor == null)
            {
                continue;
            }

            // Offsets are looked up by the anchor's index, so the offset arrays line up with the
            // Anchors array.
            float target_y = banner_enabled ? arspect.AnchorOffsetsBanners.value_or_default(i) : arspect.AnchorOffsetsDefault.value_or_default(i);

            // don't refresh anchor if already set
            if (MathHelper.approximately(anchor.relativeOffset.y, target_y))
            {
                continue;
            }

            // The x offset is always reset to 0, and the anchor is enabled so it runs again with
            // the new offset.
            anchor.relativeOffset = new Vector2(0, target_y);
            anchor.enabled = true;
        }
    }

    /// <summary>
    /// Sets the same sprite name on every non-null sprite.
    /// </summary>
    public static void set_sprite(this UISprite[] sprites, string sprite_name)
    {
        if (GameHelperTycoon.is_null_empty(sprites))
        {
            return;
        }
        for (int i = 0, imax = sprites.Length; i < imax; ++i)
        {
            if (sprites[i] != null)
            {
                sprites[i].spriteName = sprite_name;
            }
        }
    }

    public static void set_sprite(this WidgetIcon2D[] icons, string sprite_name)
    {
        if (null == icons)
        {
            return;
        }

        for (int i = 0, imax = icons.Length; i < imax; ++i)
        {
            if (icons[i] != null)
            {
                icons[i].change_sprite(sprite_name);
            }
        }
    }

    /// <summary>
    /// Without format arguments the key is looked up directly; with them it is formatted. A null
    /// label or an empty key leaves the label unchanged.
    /// </summary>
    public static void set_loc(this UILabel label, string loc_key, params object[] args)
    {
        if (null == label || string.IsNullOrEmpty(loc_key))
        {
            return;
        }

        label.text = GameHelperTycoon.is_null_empty(args) ? Localization.Get(loc_key) : Localization.Format(loc_key, args);
    }

    public static void set_loc(this UILabel[] labels, string loc_key, params object[] args)
    {
        if (GameHelperTycoon.is_null_empty(labels) || string.IsNullOrEmpty(loc_key))
        {
            return;
        }
        // Localises once and writes the same string to every label.
        set_value(labels, GameHelperTycoon.is_null_empty(args) ? Localization.Get(loc_key) : Localization.Format(loc_key, args));
    }

    public static void set_percent(this UILabel label, double percent, int sign = 0)
    {
        if (null == label)
        {
            return;
        }

        label.text = StringDefinitions.build_percent(percent, sign);
    }

    public static void set_percent(this UILabel[] labels, double percent, int sign = 0)
    {
        if (null == labels)
        {
            return;
        }

        labels.set_value(StringDefinitions.build_percent(percent, sign));
    }

    public static void set_progress(this UILabel label, double current, double total)
    {
        if (null == label)
        {
            return;
        }
        label.text = StringDefinitions.build_progress(current, total);
    }

    public static void set_timer(this UILabel label, double seconds)
    {
        if (null == label)
        {
            return;
        }
        label.text = StringDefinitions.build_timer(seconds);
    }

    public static void set_timer(this UILabel[] labels, double seconds)
    {
        if (GameHelperTycoon.is_null_empty(labels))
        {
            return;
        }

        labels.set_value(StringDefinitions.build_timer(seconds));
    }

    /// <summary>
    /// Applies the expiring or normal colour to each non-null label.
    /// </summary>
    public static void set_timer_color(this UILabel[] labels, bool is_expiring)
    {
        if (GameHelperTycoon.is_null_empty(labels))
        {
            return;
        }
        for (int index = 0; index < labels.Length; ++index)
        {
            if (labels[index] == null)
            {
                continue;
            }
            labels[index].set_timer_color(is_expiring);
        }
    }

    /// <summary>
    /// Uses the label's TweenColor from and to colours as the normal and expiring colours. The
    /// tween is disabled first so it does not overwrite the colour set here. Labels without a
    /// TweenColor are left unchanged.
    /// </summary>
    public static void set_timer_color(this UILabel label, bool is_expiring)
    {
        if (label == null)
        {
            return;
        }
        TweenColor tween_color = label.GetComponent<TweenColor>();
        if (tween_color == null)
        {
            return;
        }
        tween_color.enabled = false;
        label.color = is_expiring ? tween_color.to : tween_color.from;
    }

    /// <summary>
    /// The single-label overload that the other text helpers lead to; null text becomes an empty
    /// string.
    /// </summary>
    public static void set_value(this UILabel label, string text)
    {
        if (null == label)
        {
            return;
        }
        if (text == null)
        {
            text = string.Empty;
        }
        label.text = text;
    }

    public static void set_value(this UILabel label, int value)
    {
        if (null == label)
        {
            return;
        }

        // "N0" prints no decimals and uses the current culture's group separators, for example
        // 1234567 becomes "1,234,567" in an English culture.
        label.text = value.ToString("N0");
    }

    public static void set_value(this UILabel label, double value, int precision = 2, bool trim_zeros = true)
    {
        if (null == label)
        {
            return;
        }
        label.text = StringDefinitions.double_to_string(value, precision, trim_zeros);
    }

    public static void set_value(this UILabel label, PlayerResourceDelta data, int sign = 0, int precision = 2, bool trim_zeros = true)
    {
        if (null == label)
        {
            return;
        }
        label.text = StringDefinitions.build_string(data, sign, precision, trim_zeros);
    }

    public static void set_value(this UILabel label, PlayerResourceType player_resource_type, double quantity, int sign = 0, int precision = 2, bool trim_zeros = true)
    {
        if (null == label)
        {
            return;
        }
        label.text = StringDefinitions.build_string(player_resource_type, quantity, sign, precision, trim_zeros);
    }

    public static void set_value(this UILabel label, ProductShop product, LineageType lineage_type)
    {
        if (null == label)
        {
            return;
        }
        label.text = StringDefinitions.build_string(product, lineage_type);
    }

    public static void set_value(this UILabel label, TournamentLeauge tournament_league)
    {
        if (null == label)
        {
            return;
        }
        label.text = StringDefinitions.build_string(tournament_league);
    }

    public static void set_value(this UILabel[] labels, double value, int precision = 2, bool trim_zeros = true)
    {
        if (GameHelperTycoon.is_null_empty(labels))
        {
            return;
        }
        labels.set_value(StringDefinitions.double_to_string(value, precision, trim_zeros));
    }

    public static void set_value(this UILabel[] labels, PlayerResourceDelta data, int sign = 0, int precision = 2, bool trim_zeros = true)
    {
        if (GameHelperTycoon.is_null_empty(labels))
        {
            return;
        }
        labels.set_value(StringDefinitions.build_string(data, sign, precision, trim_zeros));
    }

    public static void set_value(this UILabel[] labels, PlayerResourceType player_resource_type, double quantity, int sign = 0, int precision = 2, bool trim_zeros = true)
    {
        if (GameHelperTycoon.is_null_empty(labels))
        {
            return;
        }
        labels.set_value(StringDefinitions.build_string(player_resource_type, quantity, sign, precision, trim_zeros));
    }

    public static void set_value(this UILabel[] labels, TournamentLeauge tournament_league)
    {
        if (GameHelperTycoon.is_null_empty(labels))
        {
            return;
        }
        labels.set_value(StringDefinitions.build_string(tournament_league));
    }

    /// <summary>
    /// Writes one shared text to every non-null label in the array; the other array overloads build
    /// their string once and call this.
    /// </summary>
    public static void set_value(this UILabel[] labels, string text)
    {
        if (GameHelperTycoon.is_null_empty(labels))
        {
            return;
        }
        if (text == null)
        {
            text = string.Empty;
        }
        for (int i = 0, imax = labels.Length; i < imax; ++i)
        {
            if (labels[i] != null)
            {
                labels[i].text = text;
            }
        }
    }

    /// <summary>
    /// Pairs labels and strings by index, so label i receives text entry i, and the loop runs over
    /// the text array's length.
    /// </summary>
    public static void set_value(this UILabel[] labels, string[] text)
    {
        int i = 0, imax = text.Length;
        for (; i < imax; ++i)
        {
            labels[i].set_value(text.value_or_default(i));
        }
    }

    /// <summary>
    /// Like the shared-text overload, but also sets each label's colour.
    /// </summary>
    public static void set_value(this UILabel[] labels, string text, Color color)
    {
        if (GameHelperTycoon.is_null_empty(labels))
        {
            return;
        }
        if (text == null)
        {
            text = string.Empty;
        }
        for (int i = 0, imax = labels.Length; i < imax; ++i)
        {
            if (labels[i] != null)
            {
                labels[i].text = text;
                labels[i].color = color;
            }
        }
    }

    public static void set_alpha(this UIWidget[] widgets, float alpha)
    {
        if (GameHelperTycoon.is_null_empty(widgets))
        {
            return;
        }
        for (int i = 0, imax = widgets.Length; i < imax; ++i)
        {
            if (widgets[i] != null)
            {
                widgets[i].alpha = alpha;
            }
        }
    }

    /// <summary>
    /// Sets IsAvailable on every entry of the list to the same value.
    /// </summary>
    public static void set_available(this IList<UIButton> list, bool value)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            list[i].IsAvailable = value;
        }
    }

    /// <summary>
    /// Moves the component's transform under parent. Nothing happens if parent is already its
    /// parent.
    /// </summary>
    public static void reparent(this Component component, Transform parent, bool reset_locals = false)
    {
        if (component == null || parent == null)
        {
            return;
        }

        Transform component_tranform = component.transform;
        if (component_tranform.parent == parent)
        {
            return;
        }

        // Assigning parent keeps the world position. Local position, rotation and scale are reset
        // afterwards only when reset_locals is true.
        component_tranform.parent = parent;

        if (reset_locals)
        {
            GameHelper.reset_locals(component_tranform);
        }

        // Every widget underneath is told its parent changed, so each one updates for its new
        // place in the hierarchy.
        UIWidget[] widgets = component.GetComponentsInChildren<UIWidget>();
        for (int i = 0, imax = widgets.Length; i < imax; ++i)
        {
            widgets[i].ParentHasChanged();
        }
    }

    /// <summary>
    /// Animates the label's number from current to target. Any coroutine already running on the
    /// label is stopped first, so a new count replaces an unfinished one. Nothing happens if the
    /// label is inactive, because coroutines cannot start on inactive objects.
    /// </summary>
    public static void incrememnt_text(UILabel label, double current, double target, string formated_string = null, float frame_delta = 0.1f, Action callback = null)
    {
        if (label == null || label.gameObject.activeInHierarchy == false)
        {
            return;
        }
        label.StopAllCoroutines();
        label.StartCoroutine(incrememnt_text_coroutine(label, current, target, formated_string, frame_delta, callback));
    }

    public static IEnumerator incrememnt_text_coroutine(UILabel label, double current, double target, string formated_string = null, float frame_delta = 0.1f, Action callback = null)
    {
        if (label == null)
        {
            yield break;
        }

        // The starting direction is saved so the count can detect overshooting the target. If
        // current equals target, the loop does not run and only the callback fires.
        double sign_of_delta = System.Math.Sign(target - current);

        while (current != target)
        {
            yield return UIManager.WAIT_FOR_UI_REFRESH;
            double delta = target - current;
            // The value snaps to target once it overshoots or is within 0.01 of it, which ends the
            // loop.
            if (System.Math.Sign(delta) != sign_of_delta || System.Math.Abs(delta) <= 0.01)
            {
                current = target;
            }
            else
            {
                // Each step covers a share of the remaining gap. From 0 toward 100 with
                // frame_delta 0.1 and deltaTime 0.02, the first step adds 0.2, and later steps
                // shrink as the gap narrows.
                current += delta * frame_delta*Time.deltaTime;
            }
            if (string.IsNullOrEmpty(formated_string))
            {
                label.set_value(current);
            }
            else
            {
                // formated_string receives the number as its {0} argument.
                label.set_value(string.Format(formated_string,StringDefinitions.double_to_string(current)));
            }
        }
        // The callback runs only after the label shows exactly target.
        if (callback != null)
        {
            callback();
        }
    }

    public static void restore_buttons(Component parent)
    {
        if (parent == null)
        {
            return;
        }
        restore_buttons(parent.gameObject);
    }

    /// <summary>
    /// Restores every UIButton under parent, including parent's own buttons.
    /// </summary>
    public static void restore_buttons(GameObject parent)
    {
        if (parent == null)
        {
            return;
        }
        UIButton[] buttons = parent.GetComponentsInChildren<UIButton>();
        for (int i = 0, imax = buttons.Length; i < imax; ++i)
        {
            restore_button(buttons[i]);
        }
    }

    /// <summary>
    /// Puts a button back to its state from before disable requests. If both DisableRequests and
    /// WasAvailable are set, the stored availability is used; otherwise the button becomes
    /// available. Disable requests are cleared in either case.
    /// </summary>
    public static void restore_button(UIButton button)
    {
        if (button == null)
        {
            return;
        }
        if (button.DisableRequests != null && button.WasAvailable != null)
        {
            button.IsAvailable = button.WasAvailable.Value;
        }
        else
        {
            button.IsAvailable = true;
        }
        button.DisableRequests = null;
    }
}
