/// <summary>
/// Notifies, after the minimum delay from GameNotificationImmediate, when an active advisor slot
/// holds an advisor lacking the listed perks while a qualifying advisor sits unused. With its flag
/// on, has_inefficient_advisors checks three slots for each lineage type from index 1. It reports a
/// problem if any slot is null or has no Income, Maturation, CurrencyPrestigePotency,
/// AdvisorPassiveBonus or GoldEmpireIncome perk. IsSchedulable then needs an unlocked, inactive
/// advisor that passes the same perk test. An empty slot alone is therefore enough to count as
/// inefficient.
/// </summary>
public class GameNotificationInefficientAdvisors : GameNotificationImmediate
{
	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.InefficientAdvisors]; } }
	public override NotificationType NotificationType { get { return NotificationType.InefficientAdvisors; } }

	public GameNotificationInefficientAdvisors()
	{
	}

	public override bool IsSchedulable
	{
		get 
		{
			if (!ABVariables.NOTIFICATIONS_INEFFICIENT_ADVISORS.Value)
			{
				return false;
			}

			if (!has_inefficient_advisors())
			{
				return false;
			}

			for (int i = 0; i < AdvisorManager.Advisors.Count; i++)
			{
				var advisor = AdvisorManager.Advisors[i];
				if (!advisor.IsUnlocked || AdvisorManager.is_active(advisor))
				{
					continue;
				}
				if (is_advisor_efficient(advisor))
				{
					return true;
				}
			}
			return false;
		}
	}

	private bool has_inefficient_advisors()
	{
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			var lineage_type = EnumList.LINEAGE_TYPE[i];
			for (int slot_index = 0; slot_index < 3; ++slot_index)
			{
				var advisor = AdvisorManager.get_active_advisor(lineage_type, slot_index);
				if (!is_advisor_efficient(advisor))
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool is_advisor_efficient(AdvisorBase advisor)
	{
		if (advisor == null)
		{
			return false;
		}
		for (int p = 0; p < advisor.Perks.Length; p++)
		{
			var perk = advisor.Perks[p];
			switch (perk.PerkType)
			{
				case PerkType.Income:
				case PerkType.Maturation:
				case PerkType.CurrencyPrestigePotency:
				case PerkType.AdvisorPassiveBonus:
				case PerkType.GoldEmpireIncome:
				{
					return true;
				}
				default:
				{
					break;
				}
			}
		}
		return false;
	}
}
