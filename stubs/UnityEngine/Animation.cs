// Part of the UnityEngine stand-in: legacy Animation, AnimationState and AnimationClip (timing only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		internal float length = 1f;
		internal WrapMode wrapMode;

		internal AnimationClip() { }
	}

	public sealed class AnimationState
	{
		float m_time;
		float m_speed = 1f;
		int m_layer;
		WrapMode m_wrapMode;
		readonly float m_length;
		internal readonly string name;
		internal bool playing;
		internal float weight = 1f;
		internal float fadeOut = -1f;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			m_length = clip != null ? clip.length : 1f;
			m_wrapMode = clip != null ? clip.wrapMode : default;
		}

		public float time { get => m_time; set => m_time = value; }
		public float speed { get => m_speed; set => m_speed = value; }
		public int layer { get => m_layer; set => m_layer = value; }
		public WrapMode wrapMode { get => m_wrapMode; set => m_wrapMode = value; }
		public float length => m_length;
	}

	// States are made on first use of a name; a name with no clip gets length 1 s. Playing states
	// advance by Time.deltaTime * speed each frame; a state that is neither Loop nor ClampForever
	// stops (and rewinds) at its end. Poses are not computed.
	public sealed class Animation : Behaviour
	{
		internal AnimationClip[] clips = new AnimationClip[0];
		AnimationClip m_clip;
		bool m_playAutomatically = true;
		AnimationCullingType m_cullingType;
		[NonSerialized] Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		[NonSerialized] List<string> m_queue = new List<string>();
		[NonSerialized] internal bool autoPlayChecked;

		public AnimationClip clip { get => m_clip; set => m_clip = value; }
		public bool playAutomatically { get => m_playAutomatically; set => m_playAutomatically = value; }
		public AnimationCullingType cullingType { get => m_cullingType; set => m_cullingType = value; }

		/// <summary>
		/// An unknown name gets a new state of length 1 s in this stub, while Unity's indexer gives
		/// null.
		/// </summary>
		public AnimationState this[string name] => State(name);

		AnimationState State(string name)
		{
			name = name ?? "";
			if (!m_states.TryGetValue(name, out AnimationState s))
			{
				AnimationClip c = null;
				foreach (AnimationClip k in clips) if ((object)k != null && k.name == name) { c = k; break; }
				if (c == null && (object)m_clip != null && m_clip.name == name) c = m_clip;
				s = new AnimationState(name, c);
				m_states[name] = s;
			}
			return s;
		}

		static void Halt(AnimationState s)
		{
			s.playing = false;
			s.time = 0f;
			s.fadeOut = -1f;
		}

		/// <summary>
		/// Always returns true, even when no clip has that name, while Unity returns false then.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState s = State(animation);
			foreach (AnimationState o in m_states.Values)
				if (o != s && o.playing && o.layer == s.layer) Halt(o);
			s.playing = true;
			s.weight = 1f;
			s.fadeOut = -1f;
			return true;
		}

		public void Stop(string name)
		{
			if (name != null && m_states.TryGetValue(name, out AnimationState s)) Halt(s);
			m_queue.Remove(name);
		}

		public bool IsPlaying(string name) =>
			name != null && ((m_states.TryGetValue(name, out AnimationState s) && s.playing) || m_queue.Contains(name));

		/// <summary>
		/// The new state takes full weight at once, while Unity fades its weight in over
		/// fadeLength.
		/// </summary>
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState s = State(animation);
			foreach (AnimationState o in m_states.Values)
				if (o != s && o.playing && o.layer == s.layer)
				{
					if (fadeLength > 0f) o.fadeOut = fadeLength;
					else Halt(o);
				}
			s.playing = true;
			s.weight = 1f;
			s.fadeOut = -1f;
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = State(animation);
			s.playing = true;
			s.weight = targetWeight;
			s.fadeOut = targetWeight <= 0f ? Math.Max(fadeLength, 0.0001f) : -1f;
		}

		// CompleteOthers: starts once no other state is playing.
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			// The queue mode is ignored, so PlayNow also waits, and the state itself is returned,
			// while Unity starts PlayNow at once and returns a duplicate state.
			AnimationState s = State(animation);
			if (AnyPlaying()) m_queue.Add(s.name);
			else { s.time = 0f; s.playing = true; }
			return s;
		}

		public void Rewind(string name) => State(name).time = 0f;

		bool AnyPlaying()
		{
			foreach (AnimationState o in m_states.Values) if (o.playing) return true;
			return false;
		}

		// Called by the player loop once a frame.
		internal void Step(float dt)
		{
			if (!autoPlayChecked)
			{
				autoPlayChecked = true;
				if (m_playAutomatically && (object)m_clip != null && !AnyPlaying()) Play(m_clip.name);
			}
			foreach (AnimationState s in new List<AnimationState>(m_states.Values))
			{
				if (!s.playing) continue;
				if (s.fadeOut >= 0f)
				{
					s.fadeOut -= dt;
					if (s.fadeOut <= 0f) { Halt(s); continue; }
				}
				s.time += dt * s.speed;
				bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
				if (ended && s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.ClampForever) Halt(s);
			}
			if (m_queue.Count > 0 && !AnyPlaying())
			{
				AnimationState q = State(m_queue[0]);
				m_queue.RemoveAt(0);
				q.time = 0f;
				q.playing = true;
			}
		}

		// After a prefab is read: the default clip is one of the clips (the first if none named).
		internal void ResolveClips()
		{
			if ((object)m_clip == null) { if (clips.Length > 0) m_clip = clips[0]; return; }
			foreach (AnimationClip k in clips)
				if ((object)k != null && k.name == m_clip.name) { m_clip = k; return; }
			AnimationClip[] n = new AnimationClip[clips.Length + 1];
			clips.CopyTo(n, 0);
			n[clips.Length] = m_clip;
			clips = n;
		}
	}
}
