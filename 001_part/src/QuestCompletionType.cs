/// <summary>
/// Names how a quest is completed: premium currency, gameplay, quest token or video.
/// </summary>
public enum QuestCompletionType
{
	Invalid						= -1,
	CurrencyPremium				= 0,
	Gameplay					= 1,
	TokenQuest					= 2,
	Video						= 3
}
