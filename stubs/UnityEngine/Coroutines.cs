// Stands in for the engine's API: Coroutine and the yield instructions a coroutine waits on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done;
		internal object m_wait;
		internal float m_wait_until;
		internal int m_wait_frame;
		internal long m_wait_serial;
		internal List<Coroutine> m_waiters;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// As in the engine, an operation finishes on a later frame than the one it was asked in.
	public class AsyncOperation : YieldInstruction
	{
		readonly int m_frame = Time.frameCount;

		public bool isDone => Time.frameCount > m_frame;
	}
}
