/*
 * Lists, in a scrollable popup, every advisor unlocked by tournaments, sorted by rarity, with a
 * countdown taken from the tournament's remaining time.
 */
using System.Collections.Generic;

public class PopupAdvisorTournament : PopupScrollable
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
		// Unlike the festival list, advisors are not filtered by weight.
		List<AdvisorBase> value = AdvisorManager.Advisors.FindAll((AdvisorBase x) => x.UnlockType == AdvisorUnlockType.Tournament);
		value.Sort((AdvisorBase x, AdvisorBase y) => AdvisorBase.compare(x, y, AdvisorSortType.Rarity, PerkType.Invalid, true));
		return value.ToArray();
	}

	protected override void fetch_seconds()
	{
		this.m_seconds = TournamentManager.SecondsRemaining;
	}
}
