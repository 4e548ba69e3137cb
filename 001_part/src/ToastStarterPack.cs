/*
 * Advertises the starter pack as a toast and opens its popup when clicked. The toast is shown only
 * when the pack is available with a valid product variant and an off period has passed since the
 * last dismissal. That dismissal time is kept in the save system and written on click and when the
 * on time runs out.
 */
using System;
using System.Collections;

/// <summary>
/// Toast used to show the starter pack.
/// </summary>
public class ToastStarterPack : ToastBase
{
	private readonly string SAVE_KEY_TIME_DISMISSED = "ToastStarterPack::TimeDismissed";

	// ================================================================================================================
	// ACCESSORS --------------------------------------------------------------------------------------------------------

	private double TimeDismissed
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED); }
		set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
	}

	public double RemainingCooldownSeconds
	{
		// Example: dismissed at 1000 with an off period of 600, at 1300 this gives 300, and at
		// 2000 the result -400 is clamped to 0.
		get { return Math.Max(0, TimeDismissed + ABVariables.STARTER_PACK_TOAST_TIME_OFF.Value - Main.CurrentTime); }
	}

	// ================================================================================================================
	// MAIN METHODS -----------------------------------------------------------------------------------------------------

	public override void on_click()
	{
		base.on_click();

		TimeDismissed = Main.CurrentTime;

		PopupManager.show<PopupStarterPack>(StarterPack.Product, UIShowSource.ToastStarterPack);
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant())
			return false;

		if (!StarterPack.IsAvailable)
			return false;

		if (m_remaining_wait > 0f)
			return true;

		// The product is refreshed before its variant is read, so an outdated variant does not
		// decide the result.
		StarterPack.refresh_product();
		if (StarterPack.ProductVariant == ProductIAPCurrencyPremium.Variant.Invalid)
			return false;

		// A zero time means nothing was saved. Storing now and returning false delays the first
		// showing by a full off period.
		if (TimeDismissed == 0d)
		{
			TimeDismissed = Main.CurrentTime;
			return false;
		}

		return (Main.CurrentTime - TimeDismissed) >= ABVariables.STARTER_PACK_TOAST_TIME_OFF.Value;
	}
	
	protected override int fetch_priority()
	{
		return ABVariables.TOAST_PRIORITY_STARTER_PACK.Value;
	}

	protected override void on_show_tweens_finished()
	{
		base.on_show_tweens_finished();
		m_remaining_wait = ABVariables.STARTER_PACK_TOAST_TIME_ON.Value;
		StartCoroutine(waiting_coroutine());
	}

	protected override IEnumerator on_wait()
	{
		if(m_remaining_wait <= 0f)
			TimeDismissed = Main.CurrentTime;

		yield break;
	}
}
