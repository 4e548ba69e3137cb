/*
 * Base behaviour for screens. On show start it calls the single static callback set through
 * register_on_show and can dismiss all popups, then raises static show or dismiss events when the
 * transition completes. While a screen is showing, it stops its child particle systems when a
 * popup appears and plays them again when a popup is dismissed. It also refreshes on unpause and
 * after logout.
 */
using UnityEngine;

// Parent base for all screens.

public abstract class ScreenBase : UIBase
{
	/// <summary>
	/// When true, which is the default, showing this screen dismisses all popups through
	/// PopupManager.
	/// </summary>
	[SerializeField] private bool m_dismiss_all_popups = true;

	public static event System.Action<ScreenBase> on_screen_show_event;
	public static event System.Action<ScreenBase> on_screen_dismiss_event;

	protected ScreenBase() { }

	/// <summary>
	/// Assignment replaces any earlier callback, so only the last one registered is kept.
	/// </summary>
	public static void register_on_show(System.Action<ScreenBase> callback)
	{
		on_show_start_callback = callback;
	}

	public virtual void refresh() { }

	protected override void on_show_start()
	{
		base.on_show_start();
		on_show_start_callback(this);

		if (m_dismiss_all_popups)
		{
			PopupManager.dismiss_all(null);
		}
	}

	/// <summary>
	/// Sealed, so subclasses cannot override this method and stop the static show event from being
	/// raised.
	/// </summary>
	protected sealed override void on_show_complete()
	{
		if (on_screen_show_event != null)
		{
			on_screen_show_event(this);
		}
	}

	protected sealed override void on_dismiss_complete()
	{
		base.on_dismiss_complete();

		if (on_screen_dismiss_event != null)
		{
			on_screen_dismiss_event(this);
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		GCFacebookManager.on_logout_complete_event += on_logout_complete_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
	}

	protected override void on_game_unpause_listener()
	{
		// Skips the refresh while the screen is hidden, its input is disabled, or a purchase is
		// pending.
		if (!IsShowing || IsInputDisabled || UIManager.IsPurchasePending)
		{
			return;
		}

		refresh();
	}

	private void on_logout_complete_listener()
	{
		if (IsShowing)
		{
			refresh(); // need to update logged out label ASAP
		}
	}

	protected virtual void on_popup_dismiss_listener(PopupBase popup)
	{
		if (IsShowing)
		{
			UIHelper.play(m_particle_systems);
		}
	}

	protected virtual void on_popup_show_listener(PopupBase popup)
	{
		if (IsShowing)
		{
			UIHelper.stop(m_particle_systems, clear: false);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Passing true also collects particle systems on inactive children.
		m_particle_systems = GetComponentsInChildren<ParticleSystem>(true);
	}

	private static System.Action<ScreenBase> on_show_start_callback = null;
}
