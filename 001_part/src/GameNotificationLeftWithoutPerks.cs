/// <summary>
/// Notifies, after the inherited minimum delay, that a prestige perk's requirement is already met,
/// and names the currency that pays for it. IsSchedulable resets m_lineage_type, then walks lineage
/// types from index 1 and keeps the first whose perk list holds a match. A match is a perk with
/// KingdomType.Invalid that is not yet active and whose requirement is in that lineage's
/// CURRENCY_PRESTIGE resource and is held. TickerText reads the stored lineage, so IsSchedulable
/// must run first; until then, or when nothing matched, TickerText is null.
/// </summary>
public class GameNotificationLeftWithoutPerks : GameNotificationImmediate
{
	private LineageType m_lineage_type = LineageType.Invalid;
	public GameNotificationLeftWithoutPerks()
	{ }

	public override string TickerText 
	{
		get
		{
			if (m_lineage_type == LineageType.Invalid)
			{
				return null;
			}
			return Localization.Format("NOTIFICATION_LEFT_WITHOUT_PERKS", new object[]
			{ 
				StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[KingdomManager.CURRENCY_PRESTIGE[m_lineage_type]]
			});
		}
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutPerks; } }

	public override bool IsSchedulable
	{
		get 
		{
			m_lineage_type = LineageType.Invalid;
			if (!IsAvailable)
			{
				return false;
			}
			for (int l = 1; l < EnumList.LINEAGE_TYPE.Length; l++)
			{
				var lineage_type = EnumList.LINEAGE_TYPE[l];
				if (PerkManager.get_perks(lineage_type).Find(x => is_perk_relevent(x, lineage_type)) != null)
				{
					m_lineage_type = lineage_type;
					break;
				}
			}

			return m_lineage_type != LineageType.Invalid;
		}
	}

	private bool IsAvailable { get { return ABVariables.NOTIFICATIONS_LEFT_WITHOUT_PERKS.Value; } }

	private bool is_perk_relevent(PerkPrestige perk, LineageType lineage_type)
	{
		if (perk.KingdomType != KingdomType.Invalid)
		{
			return false;
		}
		if (perk.IsActive)
		{
			return false;
		}
		var requirement = perk.get_requirement(true);
		if (requirement.PlayerResourceType != KingdomManager.CURRENCY_PRESTIGE[lineage_type])
		{
			return false;
		}
		if (!PlayerResourceManager.has_amount(requirement))
		{
			return false;
		}
		return true;
	}
}
