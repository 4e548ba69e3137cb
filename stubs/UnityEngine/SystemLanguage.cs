// Stands in for the engine's API: SystemLanguage.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		Dutch = 9,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Norwegian = 26,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
	}
}
