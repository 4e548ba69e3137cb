// Stands in for the I2 Localization plugin: its namespace, named by `using` lines only.
namespace I2.Loc
{
	public static class LocalizationManager
	{
	}
}
