/*
 * Base class for tutorial overlays built on UIBase. Serialized flags pick which side effects a
 * show applies, and dismissing checks the same flags to undo the same effects. on_show_start can
 * lock input on the HUD, toaster, top popup and top screen, hide the bottom HUD or the map socket
 * widgets, and duck the music; it then always suppresses taps and raises the faded background.
 * on_dismiss_start reverses each of these. The static show and dismiss events fire from the sealed
 * completion hooks, and subclasses listen to them to chain one tutorial into the next.
 */
using System;
using UnityEngine;

public abstract class TutorialBase : UIBase
{
	/// <summary>
	/// Static, so every subscriber hears every tutorial and must filter by type, as the chained
	/// subclasses do with is checks.
	/// </summary>
	public static event Action<TutorialBase> on_tutorial_show_event;
	public static event Action<TutorialBase> on_tutorial_dismiss_event;

	[SerializeField]
	protected bool m_disable_ui;
	[SerializeField]
	protected bool m_dismisses_on_hardware;
	[SerializeField]
	protected bool m_duck_music;
	[SerializeField]
	protected bool m_hide_hud_bottom;
	[SerializeField]
	protected bool m_hide_map_widgets;

	[SerializeField]
	protected FadedBackgroundType m_faded_background_type = FadedBackgroundType.Tutorial;

	public FadedBackgroundType FadedBackgroundType
	{
		get { return m_faded_background_type; }
	}

	/// <summary>
	/// The tutorial starts dismissing before the base click handling runs.
	/// </summary>
	public override void on_watch_video_click()
	{
		this.dismiss();

		base.on_watch_video_click();
	}

	/// <summary>
	/// With m_dismisses_on_hardware false this returns false without reaching base, so the hardware
	/// back button leaves the tutorial open.
	/// </summary>
	public override bool	navigate_backwards()
	{
		if (!m_dismisses_on_hardware)
		{
			return false;
		}

		return base.navigate_backwards();
	}

	protected override void	on_show_start()
	{
		base.on_show_start();

		// Each disable_input passes this as owner and is matched by enable_input(this) under the
		// same flag and is_active checks in on_dismiss_start; the checks keep calls off HUD parts
		// that are not active.
		if (m_disable_ui)
		{
			if (UIManager.is_active<HUDBottom>())
			{
				UIManager.HUDBottom.disable_input(this);
			}

			if (UIManager.is_active<HUDTop>())
			{
				UIManager.HUDTop.disable_input(this);
			}

			if (UIManager.is_active<Toaster>())
			{
				UIManager.Toaster.disable_input(this);
			}

			PopupManager.toggle_input_top_popup(this, false);
			ScreenManager.toggle_input_top_screen(this, false);
		}

		if (m_hide_hud_bottom)
		{
			UIManager.HUDBottom.dismiss();
		}

		if (m_hide_map_widgets)
		{
			ScreenMap	screen = ScreenManager.get<ScreenMap>();

			if (screen != null)
			{
				screen.toggle_widgets_on_sockets(false);
			}
		}

		if (m_duck_music)
		{
			SoundManager.duck_music(0f);
		}

		// Cleared again in on_dismiss_start.
		TapManager.IsSupressed = true;
		UIManager.enable_faded_background(this, this.FadedBackgroundType);
	}

	/// <summary>
	/// Sealed so that subclasses cannot skip raising on_tutorial_show_event.
	/// </summary>
	protected sealed override void	on_show_complete()
	{
		if (TutorialBase.on_tutorial_show_event != null)
		{
			TutorialBase.on_tutorial_show_event(this);
		}
	}

	protected override void	on_dismiss_start()
	{
		base.on_dismiss_start();

		if (m_disable_ui)
		{
			if (UIManager.is_active<HUDBottom>())
			{
				UIManager.HUDBottom.enable_input(this);
			}

			if (UIManager.is_active<HUDTop>())
			{
				UIManager.HUDTop.enable_input(this);
			}

			if (UIManager.is_active<Toaster>())
			{
				UIManager.Toaster.enable_input(this);
			}

			PopupManager.toggle_input_top_popup(this, true);
			ScreenManager.toggle_input_top_screen(this, true);
		}

		if (m_hide_hud_bottom)
		{
			UIManager.HUDBottom.show();
		}

		if (m_hide_map_widgets)
		{
			ScreenMap	screen = ScreenManager.get<ScreenMap>();

			if (screen != null)
			{
				screen.toggle_widgets_on_sockets(true);
			}
		}

		if (m_duck_music)
		{
			SoundManager.lift_music(0f);
		}

		TapManager.IsSupressed = false;
		UIManager.disable_faded_background(this, this.FadedBackgroundType);
	}

	protected sealed override void	on_dismiss_complete()
	{
		base.on_dismiss_complete();

		if (TutorialBase.on_tutorial_dismiss_event != null)
		{
			TutorialBase.on_tutorial_dismiss_event(this);
		}

		// The object stays alive for 10 seconds after the dismiss event has reached its
		// subscribers.
		GameObject.Destroy(this.gameObject, 10f);
	}

	protected override void	on_load_game_state_finished_listener()
	{
		base.on_load_game_state_finished_listener();

		// If a loaded game state already marks this tutorial complete, it dismisses itself.
		if (TutorialManager.is_complete(this))
		{
			this.dismiss();
		}
	}

	protected override void	on_tombstone()
	{
		base.on_tombstone();

		// A tombstoned tutorial drops its faded background at once, without going through
		// on_dismiss_start.
		UIManager.disable_faded_background(this, this.FadedBackgroundType, is_instant: true);
	}
}
