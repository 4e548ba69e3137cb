/*
 * Declares shared, static, read-only integer variables. Each is built once from a dotted string
 * key and an integer, and other code reads it through these fields.
 */
using System.Collections.Generic;


public partial class ABVariables
{
	public static readonly ABVariableInt ADVISOR_GACHA_POOL_SIZE = new ABVariableInt("Advisors.GachaPoolSize", 20);

	/// <summary>
	/// The two shop entries use different keys, even though both pass 120.
	/// </summary>
	public static readonly ABVariableInt SHOP_TOAST_OFFER_TIME_ON = new ABVariableInt("Shop.ToastOffer.ToastOnTime", 120);

	public static readonly ABVariableInt SHOP_TOAST_PACK_STATUS_DELAY_TIME = new ABVariableInt("Shop.ToastPackStatus.ToastDelayTime", 120);

	public static readonly ABVariableInt TUTORIAL_COOLDOWN = new ABVariableInt("Tutorials.Cooldown", 95);
}
