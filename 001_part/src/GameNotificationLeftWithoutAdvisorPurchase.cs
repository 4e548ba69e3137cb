/// <summary>
/// Decides whether to notify about an affordable advisor gacha spin, firing after the inherited
/// minimum delay. With its ABVariables flag on, it scans ProductManager.ProductsAdvisorGachaSpin.
/// It returns true at the first product priced in a soft currency that PlayerResourceManager says
/// the player can pay. Products in other currencies are skipped, and an empty list gives false.
/// </summary>
public class GameNotificationLeftWithoutAdvisorPurchase : GameNotificationImmediate
{
	public GameNotificationLeftWithoutAdvisorPurchase()
	{
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.LeftWithoutAdvisorPurchase]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutAdvisorPurchase; } }

	public override bool IsSchedulable
	{
		get
		{
			if (!ABVariables.NOTIFICATIONS_LEFT_WITHOUT_ADVISOR_PURCHASE.Value)
			{
				return false;
			}

			var products_advisor_gacha_spin = ProductManager.ProductsAdvisorGachaSpin;
			for (int i = 0; i < products_advisor_gacha_spin.Length; i++)
			{
				if (PlayerResourceManager.is_currency_soft(products_advisor_gacha_spin[i].Price.PlayerResourceType))
				{
					if (PlayerResourceManager.has_amount(products_advisor_gacha_spin[i].Price))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
