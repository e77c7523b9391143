// Stand-in for Unity's animation, particle and audio types: they hold their state over the frame loop; nothing moves or sounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		float mTime, mStamp;
		bool mEnabled;
		public AnimationClip clip;
		public float weight;

		public bool enabled
		{
			get { return mEnabled; }
			set { mTime = time; mStamp = Time.time; mEnabled = value; }
		}

		public float time
		{
			get { return mEnabled ? mTime + Time.time - mStamp : mTime; }
			set { mTime = value; mStamp = Time.time; }
		}

		internal bool playing { get { return mEnabled && time <= (clip != null ? clip.length : 0f); } }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
		public AnimationClip clip;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				// An unknown name makes and keeps a new state here, so neither this indexer nor
				// Play(name) can fail; Unity gives null and Play returns false.
				if (!mStates.TryGetValue(name, out s))
					mStates[name] = s = new AnimationState { clip = clip != null && clip.name == name ? clip : new AnimationClip { name = name } };
				return s;
			}
		}

		public bool isPlaying { get { foreach (AnimationState s in mStates.Values) if (s.playing) return true; return false; } }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string name)
		{
			AnimationState p = this[name];
			foreach (AnimationState s in mStates.Values) if (s != p) { s.enabled = false; s.weight = 0f; }
			p.time = 0f; p.weight = 1f; p.enabled = true;
			return true;
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> mParams = new Dictionary<string, int>();
		public void SetInteger(string name, int value) { mParams[name] = value; }
	}

	public class ParticleSystem : Component
	{
		public bool loop = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		float mUntil;
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;

		public bool isPlaying { get { return Time.time <= mUntil; } }

		float Length(AudioClip c) { return c != null ? c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f) : 0f; }

		public void Play()
		{
			mUntil = clip == null ? float.MinValue : loop ? float.PositiveInfinity : Time.time + Length(clip);
		}

		public void Stop() { mUntil = float.MinValue; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if (c == null) return;
			mUntil = Mathf.Max(mUntil, Time.time + Length(c));
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	public class AudioMixer : Object
	{
		readonly List<AudioMixerGroup> mGroups = new List<AudioMixerGroup>();
		readonly Dictionary<string, float> mParams = new Dictionary<string, float>();

		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> r = mGroups.FindAll(g => g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0);
			// When nothing matches, a group of that name is added and returned; Unity returns an
			// empty array.
			if (r.Count == 0)
			{
				AudioMixerGroup g = new AudioMixerGroup { name = subPath };
				mGroups.Add(g);
				r.Add(g);
			}
			return r.ToArray();
		}

		/// <summary>
		/// Any name is accepted here; Unity returns false for a name that is not an exposed
		/// parameter.
		/// </summary>
		public bool SetFloat(string name, float value) { mParams[name] = value; return true; }
	}
}
