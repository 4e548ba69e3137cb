/// <summary>
/// Notifies, after the inherited minimum delay, that a lineage may prestige again. IsSchedulable
/// resets m_lineage_type and stores the first lineage type, from index 1, that has prestiged at
/// least once and for which PlayerManager.is_prestige_premature with 1.0 is false. Lineages never
/// prestiged are skipped. TickerText depends on that stored value, so it returns null until
/// IsSchedulable finds a match, then names the plural prestige currency.
/// </summary>
public class GameNotificationLeftWithoutPrestige : GameNotificationImmediate
{
	private LineageType m_lineage_type = LineageType.Invalid;

	public GameNotificationLeftWithoutPrestige()
	{ }

	public override string TickerText 
	{
		get
		{
			if (m_lineage_type == LineageType.Invalid)
			{
				return null;
			}
			return Localization.Format("NOTIFICATION_LEFT_WITHOUT_PRESTIGE", new object[] 
			{ 
				StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.CURRENCY_PRESTIGE[m_lineage_type]]
			});
		}
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutPrestige; } }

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
				if (Statistics.get_num_prestiges(lineage_type) == 0)
				{
					continue;
				}
				if (!PlayerManager.is_prestige_premature(lineage_type, 1.0))
				{
					m_lineage_type = lineage_type;
					break;
				}
			}
			return m_lineage_type != LineageType.Invalid;
		}
	}

	private bool IsAvailable 
	{ 
		get
		{
			return ABVariables.NOTIFICATIONS_LEFT_WITHOUT_PRESTIGE.Value; 
		}
	}
}
