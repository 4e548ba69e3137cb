// Stands in for the engine's API: MonoBehaviour (coroutines; its life-cycle methods are called by EngineLoop).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_on;
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.start_coroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineLoop.stop_coroutines(this, c => c == routine);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.stop_coroutines(this, c => true);
		}
	}
}
