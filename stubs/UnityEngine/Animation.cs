// Stands in for the engine's API: legacy Animation, its clips and states (time runs, nothing is drawn).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1,
	}

	public class AnimationClip : Object
	{
		/// <summary>
		/// This is settable here; in Unity a clip's length is read-only and comes from its keys.
		/// </summary>
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	// A clip's play state; its time advances with scaled game time while enabled.
	public class AnimationState
	{
		readonly Animation m_animation;
		float m_time;
		float m_speed = 1f;
		float m_synced_at;
		int m_started_frame;
		bool m_enabled;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_animation = animation;
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; }
		public string name { get; set; }
		public int layer { get; set; }
		public float weight { get; set; } = 1f;
		public AnimationBlendMode blendMode { get; set; }
		public WrapMode wrapMode { get; set; }

		public float length => clip.length;

		WrapMode effective_wrap_mode
		{
			get
			{
				WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode;
				return mode != WrapMode.Default ? mode : m_animation.wrapMode;
			}
		}

		public bool enabled
		{
			get
			{
				sync();
				return m_enabled;
			}
			set
			{
				sync();
				if (value && !m_enabled)
				{
					m_started_frame = Time.frameCount;
				}
				m_enabled = value;
			}
		}

		public float time
		{
			get
			{
				sync();
				return m_time;
			}
			set
			{
				sync();
				m_time = value;
			}
		}

		public float speed
		{
			get { return m_speed; }
			set
			{
				sync();
				m_speed = value;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// Brings time up to now; a clip that plays once stops at its end (not in the frame it started).
		void sync()
		{
			float now = Time.time;
			if (m_enabled)
			{
				m_time += (now - m_synced_at) * m_speed;
				WrapMode mode = effective_wrap_mode;
				bool past_end = m_speed > 0f ? m_time >= length : (m_speed < 0f && m_time <= 0f);
				if (past_end && (mode == WrapMode.Once || mode == WrapMode.Default) && Time.frameCount > m_started_frame)
				{
					m_enabled = false;
					m_time = 0f;
				}
			}
			m_synced_at = now;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField]
		AnimationClip m_Animation;
		[SerializeField]
		AnimationClip[] m_Animations = new AnimationClip[0];
		[SerializeField]
		WrapMode m_WrapMode;
		Dictionary<string, AnimationState> m_states;

		public AnimationClip clip
		{
			get { return m_Animation; }
			set { m_Animation = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set
			{
				m_WrapMode = value;
				foreach (AnimationState state in states.Values)
				{
					state.wrapMode = value;
				}
			}
		}

		Dictionary<string, AnimationState> states
		{
			get
			{
				if (m_states == null)
				{
					m_states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in m_Animations)
					{
						if (c != null)
						{
							AddClip(c, c.name);
						}
					}
					if (m_Animation != null && !m_states.ContainsKey(m_Animation.name))
					{
						AddClip(m_Animation, m_Animation.name);
					}
				}
				return m_states;
			}
		}

		public AnimationState this[string name]
		{
			get { return states.TryGetValue(name, out AnimationState state) ? state : null; }
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(states.Values).GetEnumerator();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState(this, clip, newName);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in states.Values)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Play()
		{
			return m_Animation != null && Play(m_Animation.name);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return false;
			}
			foreach (AnimationState other in states.Values)
			{
				if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
				{
					other.enabled = false;
					other.time = 0f;
				}
			}
			state.weight = 1f;
			state.enabled = true;
			return true;
		}

		/// <summary>
		/// Both CrossFade overloads just call Play, so any fadeLength is ignored: the clip starts
		/// at once, and the other clips on its layer stop and rewind at once, where Unity fades
		/// them out over that time.
		/// </summary>
		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		// The queued clip starts at once: nothing is drawn, so waiting for the others changes nothing seen.
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			// Unity plays a queued clip on a duplicate state that it creates and returns; here the
			// named state itself plays and is returned, and fadeLength and queue are ignored.
			Play(animation, mode);
			return this[animation];
		}

		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			AnimationState state = this[animation];
			if (state != null)
			{
				// Unity moves the weight toward targetWeight over fadeLength; here it is set at
				// once.
				state.weight = targetWeight;
				state.enabled = true;
			}
		}

		public void Stop()
		{
			foreach (AnimationState state in states.Values)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in states.Values)
			{
				state.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.time = 0f;
			}
		}

		// Applies the current pose; nothing is drawn here.
		public void Sample()
		{
		}
	}

	// The engine's newer animation component; only its type is asked about.
	public class Animator : Behaviour
	{
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		// Hermite interpolation between the keys around t; clamped outside them.
		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 1;
			while (keys[i].time < time)
			{
				i++;
			}
			Keyframe a = keys[i - 1];
			Keyframe b = keys[i];
			float dt = b.time - a.time;
			float t = (time - a.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			// A key with an infinite tangent gives an infinite or NaN result here, where Unity
			// holds the earlier key's value (a stepped key).
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}
}
