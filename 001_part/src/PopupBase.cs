/*
 * Abstract base for popups. Starting a show calls the callback registered through register_on_show
 * and turns on the faded background. Starting a dismiss stops particle systems and turns the
 * background off. When a show or dismiss completes, a static event is raised. confirm_purchase
 * closes the popup and opens a premium or standard confirmation whose OnConfirm calls purchase.
 */
using System;
using UnityEngine;

public abstract class PopupBase : UIBase
{
	/// <summary>
	/// A single static callback shared by all popups; each registration replaces the previous one.
	/// </summary>
	private static Action<PopupBase> on_show_start_callback = null;

	// Events
	public static event Action<PopupBase> on_popup_show_event;
	public static event Action<PopupBase> on_popup_dismiss_event;

	// Fields (With flags)
	[SerializeField]
	protected FadedBackgroundType m_faded_background_type = global::FadedBackgroundType.Popup;

	// Properties
	public FadedBackgroundType FadedBackgroundType
	{
		get
		{
			return this.m_faded_background_type;
		}
	}

	// Methods
	public static void register_on_show(Action<PopupBase> callback)
	{
		PopupBase.on_show_start_callback = callback;
	}

	/// <summary>
	/// Ad and offer buttons close the popup before passing on to the base handler.
	/// </summary>
	public override void on_iron_source_click()
	{
		this.dismiss();
		base.on_iron_source_click();
	}

	public override void on_tapjoy_click()
	{
		this.dismiss();
		base.on_tapjoy_click();
	}

	public override void on_watch_video_click()
	{
		this.dismiss();
		base.on_watch_video_click();
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// The callback is called without a null check, so register_on_show must run before any
		// popup is shown.
		PopupBase.on_show_start_callback(this);
		UIManager.enable_faded_background(this, this.FadedBackgroundType, false);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		UIHelper.stop(this.m_particle_systems, true);
		UIManager.disable_faded_background(this, this.FadedBackgroundType, false);
	}

	protected sealed override void on_show_complete()
	{
		if (null != PopupBase.on_popup_show_event)
		{
			PopupBase.on_popup_show_event(this);
		}
	}

	protected sealed override void on_dismiss_complete()
	{
		base.on_dismiss_complete();
		if (null != PopupBase.on_popup_dismiss_event)
		{
			PopupBase.on_popup_dismiss_event(this);
		}
	}

	/// <summary>
	/// Hook run when a purchase confirmation is accepted; the base does nothing.
	/// </summary>
	protected virtual void purchase()
	{
	}

	/// <summary>
	/// Closes this popup and opens a confirmation whose text holds the product and formatted price.
	/// A premium currency price uses the premium confirmation; any other resource uses the standard
	/// one. Each sets its static OnConfirm to this popup's purchase.
	/// </summary>
	protected virtual void confirm_purchase(string product, PlayerResourceDelta price, UIShowSource source)
	{
		this.dismiss();
		string text = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE", new object[]
		{
			product,
			StringDefinitions.build_string(price, 0, 2, true)
		});
		if (price.PlayerResourceType == PlayerResourceType.CurrencyPremium)
		{
			PopupManager.show<PopupConfirmationPremium>(new object[]
			{
				Localization.Get("TITLE_PURCHASE"),
				text,
				source
			});
			PopupConfirmationPremium.OnConfirm = new Action(this.purchase);
		}
		else
		{
			PopupManager.show<PopupConfirmation>(new object[]
			{
				Localization.Get("TITLE_PURCHASE"),
				text,
				source
			});
			PopupConfirmation.OnConfirm = new Action(this.purchase);
		}
	}
}
