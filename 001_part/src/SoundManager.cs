/*
 * Plays sound effects and one music track through pools of AudioSource components. Awake indexes
 * the child SoundItemBase components by SoundType and caches two pools, looping and standard, each
 * mapping an AudioSource to the item it last played. setup must then run once to hook game,
 * application and currency events and to reapply the saved mute flags. Effects are played by
 * coroutines that take a free source or, when a pool is full, take over a busy one. Music moves
 * through MusicState using one transition coroutine at a time, and an older transition stops when
 * a shared id counter moves past it. All this state is static, and serialized settings are read
 * through Data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class SoundManager : MonoBehaviourSingletonTycoon<SoundManager>
{
    // Constants.
    private const string MUTE_MUSIC_SAVE_KEY = "SoundManager::MuteMusic";
    private const string MUTE_SFX_SAVE_KEY = "SoundManager::MuteSFX";

    private const int MAX_NUM_AUDIO_SOURCE = 16;

    // Exposed members.

    [SerializeField] private AudioSource m_music_source;
    [SerializeField] private AnimationCurve m_music_fade_in_curve;
    [SerializeField] private float m_music_fade_in_duration;
    [SerializeField] private AnimationCurve m_music_fade_out_curve;
    [SerializeField] private float m_music_fade_out_duration;
    [SerializeField][Range(0, 1)] private float m_music_ducked_modifier;
    [SerializeField] private AnimationCurve m_music_ducking_curve;
    [SerializeField] private float m_music_ducking_duration;
    [SerializeField] private AnimationCurve m_music_lifting_curve;
    [SerializeField] private float m_music_lifting_duration;

    [SerializeField] private GameObject m_node_audio_sources_looping;
    [SerializeField] private GameObject m_node_audio_sources_standard;
    /// <summary>
    /// The getter reads the saved flag on every access; the setter saves it, mutes or unmutes every
    /// source in both pools, and sets NGUITools.soundVolume to 0 or 1.
    /// </summary>
    public static bool MuteSFX
    {
        get { return SaveSystem.get_bool(MUTE_MUSIC_SAVE_KEY); }
        set
        {
            SaveSystem.set_bool(MUTE_MUSIC_SAVE_KEY, value);
            foreach (var item in s_audio_sources_looping)
            {
                item.Key.mute = value;
            }
            foreach (var item in s_audio_sources_standard)
            {
                item.Key.mute = value;
            }
            NGUITools.soundVolume = value ? 0f : 1f;
        }
    }
    /// <summary>
    /// Only the music source is affected here; effect sources follow MuteSFX.
    /// </summary>
    public static bool MuteMusic
    {
        get { return SaveSystem.get_bool(MUTE_SFX_SAVE_KEY); }
        set
        {
            SaveSystem.set_bool(MUTE_SFX_SAVE_KEY, value);
            Data.m_music_source.mute = value;
        }
    }
    public static MusicState MusicState
    {
        get { return s_music_state; }
    }
    // Public functions.

    /// <summary>
    /// Must be called once in Main startup process.
    /// </summary>
    public static void setup()
    {
        add_listeners();

        // s_transform is assigned in Awake, so Awake must have run before setup; the manager is
        // moved to the camera's position.
        s_transform.position = Main.Camera.transform.position;

        // Reapplies the saved mute flags to the sources cached in Awake.
        restore_audio();
    }

    /// <summary>
    /// Duration of a given sound type.
    /// </summary>
    public static float get_duration(SoundType sound)
    {
        // Returns 0 for SoundType.Invalid or for a type that no child SoundItemBase registered.
        var sound_item_base = get_sound(sound);
        if (sound_item_base == null)
        {
            return 0f;
        }
        return sound_item_base.AudioClip.length;
    }

    /// <summary>
    /// Global volume of a given sound type (the volume set in the Inspector).
    /// </summary>
    public static float get_default_volume(SoundType sound)
    {
        var sound_item_base = get_sound(sound);
        if (sound_item_base == null)
        {
            return 0f;
        }
        return sound_item_base.Volume;
    }

    /// <summary>
    /// Called when the Game Director needs to suspend the audio engine.
    /// </summary>
    public static void suspend_audio()
    {
        // Mutes everything without changing the saved flags, so restore_audio can put the saved
        // state back.
        foreach (var item in s_audio_sources_looping)
        {
            item.Key.mute = true;
        }
        foreach (var item in s_audio_sources_standard)
        {
            item.Key.mute = true;
        }
        NGUITools.soundVolume = 0f;
        Data.m_music_source.mute = true;
    }

    /// <summary>
    /// Called to set the audio engine volumes to their current values.
    /// </summary>
    public static void restore_audio()
    {
        // Assigning each property its own saved value runs its setter, which pushes the flag back
        // onto the sources.
        MuteMusic = MuteMusic;
        MuteSFX = MuteSFX;
    }

    /// <summary>
    /// Returns source that is currenty playing the given sound type, if any.
    /// </summary>
    public AudioSource get_audio_source(SoundType sound_type, bool looping)
    {
        // Returns the first source in the chosen pool whose last assigned item has this type. That
        // mapping stays until the source is reused, so the source returned may already have
        // finished playing.
        var sound_item_base = get_sound(sound_type);
        if (sound_item_base == null)
        {
            return null;
        }

        var sources = looping ? s_audio_sources_looping : s_audio_sources_standard;
        foreach (var item in sources)
        {
            if (item.Value != null && item.Value.SoundType == sound_type)
            {
                return item.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// Play a sound of type.
    /// </summary>
    public static void play_sound(SoundType sound_type, float delay = 0f)
    {
        // The delay is waited out inside the coroutine, not here.
        start_coroutine(play_sound_coroutine(sound_type, false, delay));
    }

    /// <summary>
    /// Play a looping sound of type.
    /// </summary>
    public static void play_looping_sound(SoundType sound_type, bool unique = true, float delay = 0f)
    {
        // The uniqueness check happens at call time and counts only looping sources that are
        // currently playing the type.
        if (unique)
        {
            foreach (var item in s_audio_sources_looping)
            {
                if (item.Value != null && item.Value.SoundType == sound_type && item.Key.isPlaying)
                {
                    // Requested sound is already playing.
                    return;
                }
            }
        }
        start_coroutine(play_sound_coroutine(sound_type, true, delay));
    }

    /// <summary>
    /// Stops currently playing sound of type.
    /// </summary>
    public static void stop_sound(SoundType sound_type)
    {
        // Just try to stop everywhere.
        stop_sound(s_audio_sources_looping, sound_type);
        // Both pools are searched, so callers need not know which kind of source played the sound.
        stop_sound(s_audio_sources_standard, sound_type);
    }

    /// <summary>
    /// Plays the music of the given sound type.
    /// </summary>
    public static void play_music(SoundType sound_type, bool fade_in = false, float delay = 0f, bool loop = true)
    {
        var source = Data.m_music_source;
        if (source == null)
        {
            return;
        }
        var sound_item = get_sound(sound_type);
        if (sound_item == null)
        {
            return;
        }
        // A paused source is not playing, so asking for the same clip while paused goes on to
        // play_music_coroutine.
        if (source.isPlaying && source.clip == sound_item.AudioClip)
        {
            // The requested music is already playing.
            return;
        }

        // The loop flag is applied at once, even when the clip itself starts only after the delay.
        source.loop = loop;

        start_coroutine(play_music_coroutine(source, sound_item, fade_in, delay));
    }

    /// <summary>
    /// Stops background music.
    /// </summary>
    public static float stop_music(bool fade_out = false, float delay = 0f)
    {
        // The delayed call passes no delay, so it does not schedule itself again. With a delay of
        // 1 and a fade-out duration of 0.5, 1.5 is returned.
        if (delay > 0f)
        {
            // A delay was passed to us, so we repass the request to ourselves.
            wait_to_call(() => stop_music(fade_out), delay);
            // The return value is the number of seconds until the music is silent, counting both
            // the delay and the fade.
            return delay + (fade_out ? Data.m_music_fade_out_duration : 0f);
        }
        if (s_music_state == MusicState.Stopped)
        {
            // Current music is not playing.
            return 0f;
        }

        // Performing stop.
        start_coroutine(transition_music_coroutine(MusicState.FadingOut, MusicState.Stopped, 0f, fade_out ? Data.m_music_fade_out_duration : 0f, Data.m_music_fade_out_curve));
        return fade_out ? Data.m_music_fade_out_duration : 0f;
    }

    /// <summary>
    /// Pauses background music.
    /// </summary>
    public static void pause_music(bool fade_out = false, float delay = 0f)
    {
        if (delay > 0f)
        {
            // A delay was passed to us, so we repass the request to ourselves.
            wait_to_call(() => pause_music(fade_out), delay);
            return;
        }
        // This works like stop_music, except the transition ends in Paused and the source is
        // paused rather than stopped.
        if (s_music_state == MusicState.Stopped || s_music_state == MusicState.Paused)
        {
            // There is no music playing to pause.
            return;
        }

        // Performing pause.
        start_coroutine(transition_music_coroutine(MusicState.FadingOut, MusicState.Paused, 0f, fade_out ? Data.m_music_fade_out_duration : 0f, Data.m_music_fade_out_curve));
    }

    /// <summary>
    /// Provide a means to easily lower music volume nicely.
    /// </summary>
    public static void duck_music(float delay = 0f)
    {
        if (delay > 0f)
        {
            // A delay was passed to us, so we repass the request to ourselves.
            wait_to_call(() => duck_music(), delay);
            return;
        }

        // Ducking starts only from Playing, FadingIn or Lifting. The target volume is
        // m_music_ducked_modifier itself, in the range 0 to 1, not a fraction of the item's
        // volume.
        switch (s_music_state)
        {
            case MusicState.Stopped:
            case MusicState.Paused:
            case MusicState.FadingOut:
            case MusicState.Ducking:
            case MusicState.Ducked:
                return;
        }

        // Performing ducking.
        start_coroutine(transition_music_coroutine(MusicState.Ducking, MusicState.Ducked, Data.m_music_ducked_modifier, Data.m_music_ducking_duration, Data.m_music_ducking_curve));
    }

    /// <summary>
    /// Provide a means to easily lift the music volume back up..
    /// </summary>
    public static void lift_music(float delay = 0f)
    {
        if (delay > 0f)
        {
            // A delay was passed to us, so we repass the request to ourselves.
            wait_to_call(() => lift_music(), delay);
            return;
        }

        // Lifting starts only from FadingOut, Ducking or Ducked, and always raises the volume to
        // 1, not to the item's configured volume.
        switch (s_music_state)
        {
            case MusicState.Stopped:
            case MusicState.Playing:
            case MusicState.Paused:
            case MusicState.FadingIn:
            case MusicState.Lifting:
                return;
        }

        // Performing lifting.
        start_coroutine(transition_music_coroutine(MusicState.Lifting, MusicState.Playing, 1f, Data.m_music_lifting_duration, Data.m_music_lifting_curve));
    }

    // From MonoBehaviour.

    /// <summary>
    /// Called in Unity editor when a value changes in the Inspector.
    /// </summary>
    public override void editor_validate()
    {
        var all_sounds = gameObject.GetComponentsInChildren<SoundItemBase>();
        for (int i = 0; i < all_sounds.Length; ++i)
        {
        }
    }

    // Private functions.

    private static IEnumerator transition_music_coroutine(MusicState state_start, MusicState state_end, float volume_end, float duration, AnimationCurve transition_curve)
    {
        // Each call takes a new id from the shared counter, so a newer transition makes every
        // older one end on its next frame without touching the volume.
        var source = Data.m_music_source;

        // Using a coroutine id to know when to abort our previous transition coroutine.
        var coroutine_id = ++s_music_transition_coroutine_id;

        // Progress is measured in game time from the start of this coroutine, so time scaling
        // affects the length of fades.
        var time_start = Time.time;
        var time_normilized = 0f;
        var volume_start = source.volume;

        // Reaching the end state or having no duration applies the final volume and the stop or
        // pause at once, with no frames waited.
        if (s_music_state == state_end || duration <= 0f)
        {
            // Early out if we're already in the final state, or duration is zero.
            source.volume = volume_end;
            s_music_state = state_end;
            if (state_end == MusicState.Stopped)
            {
                source.Stop();
            }
            else if (state_end == MusicState.Paused)
            {
                source.Pause();
            }
            yield break;
        }

        // The loop below runs only while the state is still state_start.
        s_music_state = state_start;
        while (s_music_state == state_start)
        {
            yield return null;

            if (coroutine_id != s_music_transition_coroutine_id)
            {
                // We're out of date.
                yield break;
            }

            // Using max to ensure we reach to ease-out end condition by accumulating time_normilized.
            time_normilized = Mathf.Max(time_normilized, (Time.time - time_start) / duration);

            // With a duration of 2 and 0.5 seconds gone, progress is 0.25, and the volume is
            // lerped from volume_start to volume_end by the curve's value at 0.25.
            source.volume = Mathf.Lerp(volume_start, volume_end, transition_curve.Evaluate(time_normilized));

            // Setting the end state is what ends the loop, and it happens on the first frame where
            // progress reaches 1.
            if (time_normilized >= 1f)
            {
                s_music_state = state_end;
            }
        }

        // After the loop the exact target volume is applied, and the source is stopped or paused
        // to match the end state.
        source.volume = volume_end;
        if (s_music_state == MusicState.Stopped)
        {
            source.Stop();
        }
        else if (s_music_state == MusicState.Paused)
        {
            source.Pause();
        }
    }

    /// <summary>
    /// Waits out the delay, swaps in the clip, starts the source if needed, then runs a FadingIn to
    /// Playing transition toward the item's volume.
    /// </summary>
    private static IEnumerator play_music_coroutine(AudioSource source, SoundItemBase sound_item, bool fade_in, float delay)
    {
        if (source == null)
        {
            yield break;
        }

        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        var clip = sound_item.AudioClip;
        if (clip == null)
        {
            yield break;
        }

        source.clip = clip;

        // The source starts silent when fading in from Stopped and whenever it resumes from
        // Paused, so the transition begins at volume 0.
        if ((fade_in && s_music_state == MusicState.Stopped) || s_music_state == MusicState.Paused)
        {
            source.volume = 0f;
        }
        // Play is called only when the source is not already playing, so swapping clips on a
        // playing source does not call Play here.
        if (!source.isPlaying)
        {
            source.Play();
        }
        // Without fade_in the duration is 0, so the volume jumps straight to the item's volume and
        // the state becomes Playing.
        start_coroutine(transition_music_coroutine(MusicState.FadingIn, MusicState.Playing, sound_item.Volume, fade_in ? Data.m_music_fade_in_duration : 0f, Data.m_music_fade_in_curve));
    }

    private static IEnumerator play_sound_coroutine(SoundType sound_type, bool looping, float delay)
    {
        // Resolves the type first; the SoundItemBase overload does the delay, pooling and
        // playback.
        var sound_item = get_sound(sound_type);

        if (sound_item == null || sound_item.AudioClip == null)
        {
            yield break;
        }

        // C# overload resolution sends this SoundItemBase argument to the overload below.
        start_coroutine(play_sound_coroutine(sound_item, looping, delay));
    }

    private static IEnumerator play_sound_coroutine(SoundItemBase sound_item, bool looping, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // Check whether the tyime that has passed is less than the delay value, if not don't play the sound.
        if (sound_item.DelayBetweenPlays > 0f && Time.time - sound_item.LastPlayTime < sound_item.DelayBetweenPlays)
        {
            // Calls closer together than DelayBetweenPlays are dropped: with 0.25 set, a last play
            // at 10.0 and a request at 10.1, nothing plays.
            yield break;
        }

        var sources = (looping ? s_audio_sources_looping : s_audio_sources_standard);
        // The throttle is checked after the delay, so it compares against the time the sound would
        // really start.
        var available_source = get_next_available_audio_source(sources);

        if (available_source == null)
        {
            yield break;
        }

        // The source is claimed for this item before playback, which get_audio_source and
        // stop_sound rely on.
        sources[available_source] = sound_item;

        available_source.loop = looping;
        available_source.clip = sound_item.AudioClip;
        available_source.volume = sound_item.Volume;

        // While the world is paused, the source keeps the clip and settings but is not started,
        // and LastPlayTime is left unchanged.
        if (sound_item.PauseWithWorld && Main.IsPaused)
        {
            yield break;
        }

        sound_item.LastPlayTime = Time.time;
        available_source.Play();
    }

    /// <summary>
    /// Picks a source in this order: a free one, then, only when the pool holds exactly 16 sources,
    /// a busy one to take over, and otherwise a new AudioSource added to the pool. The chosen
    /// source is stopped and set to follow MuteSFX.
    /// </summary>
    private static AudioSource get_next_available_audio_source(Dictionary<AudioSource, SoundItemBase> sources)
    {
        if (sources == null)
        {
            return null;
        }

        AudioSource ret = null;
        var min_clip_length = float.MaxValue;
        foreach (var item in sources)
        {
            // A source counts as free when it has no item, no clip or is not playing, and the
            // first such source found is used.
            if (item.Value == null || item.Key.clip == null || !item.Key.isPlaying)
            {
                // Item is not playing anything.
                ret = item.Key;
                break;
            }

            // Busy sources are taken over only when the pool holds exactly MAX_NUM_AUDIO_SOURCE
            // sources; at any other size a new source is added instead.
            if (sources.Count != MAX_NUM_AUDIO_SOURCE)
            {
                // We're set to add a bit if needed.
                continue;
            }

            // Within the bounds of our sounds.
            if (ret == null || ret.clip == null || ret.clip.length < min_clip_length)
            {
                // Among busy sources, the choice depends on the length of the clip each one holds.
                ret = item.Key;
                if (ret != null && ret.clip != null)
                {
                    min_clip_length = ret.clip.length;
                }
            }
        }

        // The new AudioSource goes onto the GameObject of the first pooled source and is entered
        // with a null item, marking it free.
        if (ret == null)
        {
            // We can add a new item to our set.
            var last_audio_source = sources.Keys.First();
            if (last_audio_source != null)
            {
                ret = last_audio_source.gameObject.AddComponent<AudioSource>();
                sources[ret] = null;
            }
        }

        if (ret == null)
        {
            return null;
        }

        // Stopping here ends whatever a taken-over source was playing.
        ret.Stop();
        ret.mute = MuteSFX;
        ret.playOnAwake = false;
        return ret;
    }

    /// <summary>
    /// Returns null for SoundType.Invalid and for types that Awake did not index.
    /// </summary>
    private static SoundItemBase get_sound(SoundType sound)
    {
        if (sound == SoundType.Invalid)
        {
            // No Sound.
            return null;
        }

        SoundItemBase ret = null;
        if (!s_sounds.TryGetValue(sound, out ret))
        {
            // Nothing.
            return null;
        }
        return ret;
    }

    /// <summary>
    /// Clearing the clip makes get_next_available_audio_source treat the source as free again; the
    /// item mapping is kept.
    /// </summary>
    private static void stop_sound(Dictionary<AudioSource, SoundItemBase> sources, SoundType sound_type)
    {
        foreach (var item in sources)
        {
            if (item.Value != null && item.Value.SoundType == sound_type)
            {
                item.Key.Stop();
                item.Key.clip = null;
            }
        }
    }

    /// <summary>
    /// Pausing records the playback time only for a source that is playing. Unpausing resumes only
    /// sources with a recorded time, then forgets that time.
    /// </summary>
    private static void toggle_audio_source(AudioSource source, bool pause)
    {
        if (pause)
        {
            // Pausing.
            if (source.isPlaying)
            {
                s_audio_source_pause_times[source] = source.time;
                source.Pause();
            }
        }
        else
        {
            // Unpausing.
            float pause_time = 0f;
            if (s_audio_source_pause_times.TryGetValue(source, out pause_time))
            {
                source.Play();
                // Setting the time after Play restores the recorded position.
                source.time = pause_time;
                s_audio_source_pause_times.Remove(source);
            }
        }
    }

    /// <summary>
    /// Only sources whose last item is marked PauseWithWorld are paused or resumed with the game.
    /// </summary>
    private static void toggle_sounds_that_pause_with_world(Dictionary<AudioSource, SoundItemBase> sources, bool pause)
    {
        foreach (var item in sources)
        {
            if (item.Value == null || !item.Value.PauseWithWorld)
            {
                continue;
            }
            toggle_audio_source(item.Key, pause);
        }
    }

    /// <summary>
    /// Each call adds the handlers again, which is why setup must run only once.
    /// </summary>
    private static void add_listeners()
    {
        Main.on_game_pause_event += on_game_pause_listener;
        Main.on_game_unpause_event += on_game_unpause_listener;
        PlayerResource.on_currency_premium_changed_event += on_currency_premium_changed_listener;
        PlayerResource.on_currency_prestige_changed_event += on_currency_prestige_changed_listener;
        SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
    }

    private static void on_game_pause_listener()
    {
        toggle_sounds_that_pause_with_world(s_audio_sources_looping, true);
        toggle_sounds_that_pause_with_world(s_audio_sources_standard, true);
    }

    private static void on_game_unpause_listener()
    {
        toggle_sounds_that_pause_with_world(s_audio_sources_looping, false);
        toggle_sounds_that_pause_with_world(s_audio_sources_standard, false);
    }

    private static void on_application_pause_listener(bool should_start_new_session)
    {
        // Music is always paused with the application, but it is resumed only when the music state
        // is not Stopped.
        toggle_audio_source(Data.m_music_source, true);
    }

    private static void on_application_resume_listener(bool should_start_new_session)
    {
        if (s_music_state != MusicState.Stopped)
        {
            toggle_audio_source(Data.m_music_source, false);
        }
    }

    /// <summary>
    /// Changes from cloud-save resolution or debug grants are silent. Any loss plays the spend
    /// sound. A gain from IAP plays the purchase sound, and other gains play nothing.
    /// </summary>
    private static void on_currency_premium_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if (source == PlayerResourceSource.CloudSaveResolution || source == PlayerResourceSource.Debug)
        {
            return;
        }

        // A delta of -50 plays UIPremiumSpend whatever the source, while +50 from IAP plays
        // UIPremiumPurchase.
        if (delta < 0)
        {
            // Spend.
            play_sound(SoundType.UIPremiumSpend);
        }
        else if (source == PlayerResourceSource.IAP)
        {
            // Purchase.
            play_sound(SoundType.UIPremiumPurchase);
        }
    }

    private static void on_currency_prestige_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if (source == PlayerResourceSource.CloudSaveResolution || source == PlayerResourceSource.Debug)
        {
            return;
        }

        // Only a drop in prestige currency makes a sound; gains are silent.
        if (delta < 0)
        {
            // Sacrifice.
            play_sound(SoundType.UISacrificeBizbot);
        }
    }

    // MonoBehaviour.

    protected override void Awake()
    {
        base.Awake();

        // Build sound index.
        var items = gameObject.GetComponentsInChildren<SoundItemBase>();
        // The sound index is rebuilt from the child SoundItemBase components each time Awake runs.
        s_sounds = new Dictionary<SoundType, SoundItemBase>(items.Length);
        s_transform = transform;
        for (int i = 0; i < items.Length; ++i)
        {
            var item = items[i];
            if (item.SoundType != SoundType.Invalid)
            {
                // Items with SoundType.Invalid are skipped, and when two items share a type, the
                // one found later replaces the earlier one.
                s_sounds[item.SoundType] = item;
            }
        }

        // Cache our audio sources.
        var sources_looping = m_node_audio_sources_looping.GetComponents<AudioSource>();
        // Every cached source starts mapped to null, which marks it as free.
        for (int i = 0; i < sources_looping.Length; ++i)
        {
            s_audio_sources_looping.Add(sources_looping[i], null);
        }
        var sources_standard = m_node_audio_sources_standard.GetComponents<AudioSource>();
        for (int i = 0; i < sources_standard.Length; ++i)
        {
            s_audio_sources_standard.Add(sources_standard[i], null);
        }
    }

    // Static members.
    private static Dictionary<AudioSource, SoundItemBase> s_audio_sources_looping = new Dictionary<AudioSource, SoundItemBase>(MAX_NUM_AUDIO_SOURCE);		// Tracks source->sound for looping sources.
    /// <summary>
    /// The pools are static and filled in Awake, so every caller shares one set of sources, and an
    /// entry's item is the last one assigned to that source.
    /// </summary>
    private static Dictionary<AudioSource, SoundItemBase> s_audio_sources_standard = new Dictionary<AudioSource, SoundItemBase>(MAX_NUM_AUDIO_SOURCE);   // Tracks source->sound for fire-and-forget sources.
    /// <summary>
    /// Pause times are kept for both effect sources and the music source.
    /// </summary>
    private static Dictionary<AudioSource, float> s_audio_source_pause_times = new Dictionary<AudioSource, float>(33);  // Tracks source->pause time for all sources.
    private static Dictionary<SoundType, SoundItemBase> s_sounds = null; // Sounds added by the game programmer, mapped to their key.
    /// <summary>
    /// This is read and written by the music functions and their transition coroutines.
    /// </summary>
    private static MusicState s_music_state = MusicState.Stopped;
    private static Transform s_transform = null;
    /// <summary>
    /// Incremented by every transition; a running transition stops once the counter no longer
    /// matches its own id.
    /// </summary>
    private static int s_music_transition_coroutine_id = 0;
}
