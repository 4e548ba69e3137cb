// Stands in for the engine's API: ParticleSystem (play state and settings; no particles are made).
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField]
		MainModule m_main = new MainModule();
		float m_time;
		float m_played_at;
		bool m_playing;

		// Settings of the system; shared with the component as the engine's module is.
		[Serializable]
		public class MainModule
		{
			public float duration = 5f;
			public bool loop = true;
			public MinMaxCurve startDelay = new MinMaxCurve(0f);
			public MinMaxCurve startLifetime = new MinMaxCurve(5f);
			public MinMaxCurve startSize = new MinMaxCurve(1f);
			public float simulationSpeed = 1f;
		}

		[Serializable]
		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}
		}

		public MainModule main => m_main;

		public float time
		{
			get { return m_playing ? m_time + (Time.time - m_played_at) * m_main.simulationSpeed : m_time; }
			set
			{
				m_time = value;
				m_played_at = Time.time;
			}
		}

		// Plays until duration and the last particle's lifetime are over, unless it loops.
		public bool isPlaying
		{
			get
			{
				if (m_playing && !m_main.loop && time >= m_main.duration + m_main.startDelay.constant + m_main.startLifetime.constant)
				{
					m_playing = false;
				}
				return m_playing;
			}
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			if (!m_playing)
			{
				m_time = 0f;
				m_played_at = Time.time;
				m_playing = true;
			}
			if (withChildren)
			{
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
				{
					if (child != this)
					{
						child.Play(false);
					}
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			m_playing = false;
			m_time = 0f;
			if (withChildren)
			{
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
				{
					if (child != this)
					{
						child.Stop(false);
					}
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
		}
	}
}
