// Stands in for the I2 Localization plugin: term lookups, handed on to the game's Localization table.
namespace I2.Loc
{
	public static class LocalizationManager
	{
		public static string GetTranslation(string Term)
		{
			return Localization.Get(Term);
		}
	}
}
