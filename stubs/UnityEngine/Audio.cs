// Stands in for the engine's API: AudioSource and AudioClip (play state and time only; nothing is heard).
namespace UnityEngine
{
	/// <summary>
	/// AudioClip and AudioSource only keep a playback clock against Time.unscaledTime and never
	/// make a sound, unlike Unity; reading isPlaying itself stops a non-looping source and resets
	/// its time once the clip's length has passed.
	/// </summary>
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField]
		AudioClip m_audioClip;
		[SerializeField]
		bool m_PlayOnAwake = true;
		[SerializeField]
		bool m_Loop;
		[SerializeField]
		bool m_Mute;
		[SerializeField]
		float m_Volume = 1f;
		float m_time;
		float m_played_at;
		bool m_playing;

		public AudioClip clip
		{
			get { return m_audioClip; }
			set { m_audioClip = value; }
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		// Playback position; a clip that does not loop ends after its length.
		public float time
		{
			get
			{
				if (!m_playing)
				{
					return m_time;
				}
				float t = m_time + Time.unscaledTime - m_played_at;
				float length = m_audioClip != null ? m_audioClip.length : 0f;
				return m_Loop && length > 0f ? t % length : Mathf.Min(t, length);
			}
			set
			{
				m_time = value;
				m_played_at = Time.unscaledTime;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (m_playing && !m_Loop && m_time + Time.unscaledTime - m_played_at >= (m_audioClip != null ? m_audioClip.length : 0f) && Time.unscaledTime > m_played_at)
				{
					m_playing = false;
					m_time = 0f;
				}
				return m_playing;
			}
		}

		public void Play()
		{
			if (m_audioClip == null)
			{
				return;
			}
			m_time = 0f;
			m_played_at = Time.unscaledTime;
			m_playing = true;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				m_time = time;
				m_playing = false;
			}
		}

		public void Stop()
		{
			m_playing = false;
			m_time = 0f;
		}
	}
}
