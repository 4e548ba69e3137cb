/*
 * Lists, in a scrollable popup, the advisors that the active festival unlocks, sorted by rarity,
 * with a countdown taken from the festival's remaining time. Showing the popup refreshes the list
 * and starts the timer.
 */
using System.Collections.Generic;

public class PopupAdvisorFestival : PopupScrollable
{
	// Methods
	protected override void on_show_start()
	{
		base.on_show_start();
		this.refresh_scrollable_base(false);
		this.start_timer();
	}

	protected override ISortable[] fetch_data()
	{
		if (!base.IsShowing)
		{
			return new ISortable[0];
		}
		AdvisorUnlockType unlockType = AdvisorManager.get_unlock_type(FestivalManager.ActiveFestival, true);
		List<AdvisorBase> value = AdvisorManager.Advisors.FindAll((AdvisorBase x) => x.UnlockType == unlockType);
		WeightedObjectHelper.cache_weights(value);
		// Weights must be cached first; advisors whose weight is zero are left out of the list.
		value = value.FindAll((AdvisorBase x) => x.Weight > 0);
		value.Sort((AdvisorBase x, AdvisorBase y) => AdvisorBase.compare(x, y, AdvisorSortType.Rarity, PerkType.Invalid, true));
		return value.ToArray();
	}

	protected override void fetch_seconds()
	{
		this.m_seconds = FestivalManager.SecondsRemaining;
		// 172800 seconds is 48 hours, so the timer label changes colour once less than two days
		// remain.
		UIHelper.set_timer_color(this.m_label_timer, this.m_seconds < 172800.0);
	}
}
