// Stands in for the maker's NGUI addition: names of the live game words that UILocalize keeps in its cache.
public enum LocalizationCacheType
{
	CurrencyFestival,
	CurrencyFestivalPlural,
	CurrencyPrestige,
	CurrencyPrestigePlural,
	CurrencySoft,
	CurrencySoftPlural,
	Festival,
	IncomeMultipler,
	Lineage,
	TournamentLeague,
	TournamentLineage,
	VideoEvent,
	VideoEventCurrency,
	VideoEventCurrencyPlural,
}
