public enum PushNotificationType
{
	/// <summary>
	/// Right-hand comments name the campaign or feature each push is used for.
	/// </summary>
	Invalid						= -1,
	ChurnIncentivized			= 0,	// Incentivized Ad
	ChurnSale					= 1,	// Gold Empire Sale
	ChurnSocial					= 2,	// Social Incent
	ChurnStandard				= 3,	// Welcome Back
	CurrencyPremiumSale			= 4,	// Currency Premium
	CurrencyPremiumRefund		= 5,	// Currency Premium
	EventCTA					= 6,	// Tournament, Festival
	EventStart					= 7,	// Tournament
	EventWarning				= 8,	// Tournament, Festival
	/// <summary>
	/// VersionUpdate is the last entry and has no feature comment.
	/// </summary>
	VersionUpdate				= 9,
}
