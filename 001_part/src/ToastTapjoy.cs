/*
 * Points the player to the Tapjoy offer wall when premium currency is low. It shows the Tapjoy
 * tutorial first when the A/B flag asks for it and the tutorial is not complete. is_relevant needs
 * a network connection, a premium balance below the trigger, the required level and a cooldown
 * since the last dismissal date. That date is saved on click and when the 60 second on time runs
 * out.
 */
using System;
using System.Collections;

/// <summary>
/// Toast used to point the player to the Tapjoy offers when low on premium currency.
/// </summary>
public class ToastTapjoy : ToastBase
{
	private readonly string SAVE_KEY_DATE_DISMISSED = "ToastTapjoy::DateDismissed";

	private const double TOAST_COOLDOWN = 600d;
	/// <summary>
	/// 604800 seconds is seven days, used when a premium currency purchase happened after the last
	/// dismissal.
	/// </summary>
	private const double TOAST_COOLDOWN_IAP = 604800d;
	private const float TOAST_TIME_ON = 60f;

	// ================================================================================================================
	// ACCESSORS --------------------------------------------------------------------------------------------------------

	private DateTime DateDismissed
	{
		get { return SaveSystem.get_date(SAVE_KEY_DATE_DISMISSED, GameHelperTycoon.DEFAULT_DATE); }
		set { SaveSystem.set_date(SAVE_KEY_DATE_DISMISSED, value); }
	}

	// ================================================================================================================
	// MAIN METHODS -----------------------------------------------------------------------------------------------------

	public override void on_click()
	{
		base.on_click();
		DateDismissed = Main.Date;

		if (ABVariables.OFFER_WALL_TUTORIAL_01.Value && !TutorialManager.is_complete<TutorialTapjoy01>())
		{
			TutorialManager.show<TutorialTapjoy01>();
		}
		else
		{
			UIManager.incent_redirect(UIManager.Toaster, IncentType.Tapjoy);
		}
	}
	
	public override bool is_relevant()
	{
		if (!base.is_relevant())
			return false;

		if (!NetworkStateManager.isConnected)
			return false;

		if (PlayerResourceManager.has_amount(PlayerResourceType.CurrencyPremium, ABVariables.OFFER_WALL_TOAST_LOW_GEMS_TRIGGER.Value))
			return false;

		if (PlayerManager.Level < ABVariables.TAPJOY_REQUIRED_LEVEL.Value)
			return false;

		// The default date means nothing was saved. Storing today and returning false starts the
		// first cooldown instead of showing the toast at once.
		if (DateDismissed == GameHelperTycoon.DEFAULT_DATE)
		{
			DateDismissed = Main.Date;
			return false;
		}

		ProductIAPCurrencyPremium currency_premium = ProductManager.get_last_product_purchased<ProductIAPCurrencyPremium>();
		// Example: if the toast was dismissed at noon and a premium pack was bought at one, the
		// toast waits seven days from noon. With no later purchase it waits ten minutes.
		double seconds_cooldown = (currency_premium != null && currency_premium.LastPurchaseDate > DateDismissed) ? TOAST_COOLDOWN_IAP : TOAST_COOLDOWN;

		return (Main.Date - DateDismissed).TotalSeconds >= seconds_cooldown;
	}

	protected override int fetch_priority()
	{
		return ABVariables.TOAST_PRIORITY_OFFER_WALL.Value;
	}

	protected override void on_show_tweens_finished()
	{
		base.on_show_tweens_finished();
		m_remaining_wait = TOAST_TIME_ON;
		StartCoroutine(waiting_coroutine());
	}

	protected override IEnumerator on_wait()
	{
		if (m_remaining_wait <= 0f)
			DateDismissed = Main.Date;
		
		yield break;
	}
}
