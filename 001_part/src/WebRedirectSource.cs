/*==============================================================================
[Description]
Defination
==============================================================================*/
//
// WebRedirectSource
//
public enum WebRedirectSource
{
	/// <summary>
	/// Invalid is -1, so Festival is 0 and the values count up to VIP at 8; inserting a member
	/// shifts every later number.
	/// </summary>
	Invalid = -1,

	Festival,
	FortuneWheel,
	FreeCurrencyPremium,
	FreeCrateKeys,
	LuckyEvent,
	NotEnoughCurrency,
	OfflineIncome,
	RewardCrate,
	VIP
}
