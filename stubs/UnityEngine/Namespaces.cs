// Stands in for the engine's API: UnityEngine.Events and UnityEngine.Profiling, named by `using` lines only.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
	}
}
