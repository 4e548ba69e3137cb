/*
 * Base for flyoff text that plays as a Choreography, reports each show and each finished dismissal
 * through static events, hides its GameObject when done, and on Awake registers the duration of
 * its concrete type with FlyoffManager.
 */
using System;
using UnityEngine;

/// <summary>
/// An instance of a text object that can fly off.
/// </summary>
public class FlyoffBase : Choreography
{
    /// <summary>
    /// Both events are static, so a subscriber hears every flyoff instance of every subclass.
    /// </summary>
    public static event Action<FlyoffBase> on_show_event;
    public static event Action<FlyoffBase> on_dismiss_event;

    [SerializeField] private FlyoffDepth m_depth;

    // Properties.
    public FlyoffDepth Depth
    {
        get { return m_depth; }
    }

    // From Choreography.
    public override void play(Choreography.Options options)
    {
        base.play(options);
    }

    protected override void on_show()
    {
        base.on_show();

        if (on_show_event != null)
        {
            on_show_event(this);
        }
    }

    protected override bool on_finished()
    {
        // When the base choreography is not yet finished, nothing is hidden and no dismiss event
        // fires.
        if (!base.on_finished())
        {
            return false;
        }

        // The GameObject is turned off before the dismiss event, so listeners see the flyoff
        // already inactive.
        gameObject.SetActive(false);

        if (on_dismiss_event != null)
        {
            on_dismiss_event(this);
        }

        return true;
    }

    protected virtual void register()
    {
        // The duration is recorded per runtime type, so each subclass registers its own entry,
        // computed by calculate_duration with a null argument.
        FlyoffManager.register_duration(GetType(), calculate_duration(null));
    }

    // From MonoBehaviour.
    protected override void Awake()
    {
        base.Awake();

        // Registration follows base.Awake so that the base Choreography has finished its own Awake
        // before the duration is computed.
        register();
    }
}
