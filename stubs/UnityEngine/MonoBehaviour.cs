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
			return EngineLoop.start_coroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = EngineLoop.call_method(this, methodName, value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineLoop.start_coroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineLoop.stop_coroutines(this, c => c == routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineLoop.stop_coroutines(this, c => c.m_routine == routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.stop_coroutines(this, c => c.m_method_name == methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.stop_coroutines(this, c => true);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
