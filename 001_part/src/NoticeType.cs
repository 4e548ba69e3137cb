/// <summary>
/// Names notice categories by fixed integer codes, with Invalid (-1) marking no category.
/// </summary>
public enum NoticeType
{
	Invalid						= -1,
	TapjoyIncent				= 0,
	Shop						= 1,
	Prestige					= 2,
	Advisors					= 3,
	AdvisorGacha				= 4,
	Achievements				= 5,
	ProfitBoost					= 6,
	TapjoyPoints				= 7,
	RewardCrate					= 8,
	SocialFriends				= 9,
	SocialRequests				= 10,
	/// <summary>
	/// No member holds 11, so VIP follows SocialRequests with a one-step gap in the codes.
	/// </summary>
	VIP							= 12,
	GoldEmpire					= 13,
	Festival					= 14,
	IronSourcePoints			= 15,
	TournamentFriendIndex		= 16,
	TournamentPercentile		= 17,
	FortuneWheel				= 18,
	FortuneWheelFree			= 19,
	VideoEvent					= 20,
	RewardVaultIncent			= 21,
}
