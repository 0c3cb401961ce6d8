// Stands in for the Unity engine: audio sources, clips, the listener and mixers. No sound is made;
// a source keeps its settings and reports whether it would still be playing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; data may set it. A blank clip lasts one second.
		public float m_Length = 1f;

		public AudioClip() { }

		public float length { get { return m_Length; } }

		public bool UnloadAudioData() { return true; }
	}

	public class AudioListener : Behaviour
	{
		public AudioListener() { }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private float m_Pitch = 1f;
		[SerializeField] private float m_PanStereo;
		[SerializeField] private float m_SpatialBlend;
		[SerializeField] private bool m_Mute;
		[SerializeField] private bool m_Loop;
		[SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;

		// Play state belongs to this source alone and is kept outside it, so a copy made by
		// Instantiate is not playing.
		sealed class State
		{
			internal bool playing;
			internal bool paused;
			internal float startedAt;      // Time.realtimeSinceStartup when playing last (re)started
			internal float playedBefore;   // seconds of the clip already played before a pause
		}

		static readonly ConditionalWeakTable<AudioSource, State> s_States = new ConditionalWeakTable<AudioSource, State>();

		State S { get { return s_States.GetValue(this, a => new State()); } }

		public AudioSource() { }

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { set { m_Pitch = value; } }
		public float panStereo { set { m_PanStereo = Mathf.Clamp(value, -1f, 1f); } }
		public float spatialBlend { set { m_SpatialBlend = Mathf.Clamp01(value); } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool loop { set { m_Loop = value; } }
		public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

		// Seconds of the clip played since Play.
		public float time
		{
			get
			{
				float t = S.playedBefore;
				if (S.playing && !S.paused) t += (Time.realtimeSinceStartup - S.startedAt) * Math.Abs(m_Pitch);
				return t;
			}
		}

		// True from Play until Stop or Pause, or until a non-looping clip has run its length.
		public bool isPlaying
		{
			get
			{
				if (!S.playing || S.paused || ReferenceEquals(m_Clip, null)) return false;
				if (m_Loop) return true;
				if (time >= m_Clip.length)
				{
					S.playing = false;
					return false;
				}
				return true;
			}
		}

		public void Play()
		{
			S.playing = true;
			S.paused = false;
			S.playedBefore = 0f;
			S.startedAt = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			S.playing = false;
			S.paused = false;
			S.playedBefore = 0f;
		}

		public void Pause()
		{
			if (!S.playing || S.paused) return;
			S.playedBefore = time;
			S.paused = true;
		}

		public void UnPause()
		{
			if (!S.playing || !S.paused) return;
			S.paused = false;
			S.startedAt = Time.realtimeSinceStartup;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		[NonSerialized] internal AudioMixer m_Mixer;
		[NonSerialized] internal string m_Path;

		public AudioMixerGroup() { }

		public AudioMixer audioMixer { get { return m_Mixer; } }
	}

	public class AudioMixer : Object
	{
		// The mixer's groups as name paths, e.g. "Master", "Master/Music", "Master/SFX"; data may set it.
		// A blank mixer (no paths) answers every query with one group named after the query.
		public string[] groupPaths = new string[0];
		// The group volume each exposed parameter drives, as "Parameter=group path"; data may set it.
		public string[] exposedVolumes = new string[0];

		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();

		public AudioMixer() { }

		public bool SetFloat(string name, float value)
		{
			m_Floats[name] = value;
			return true;
		}

		// Whether the mixer silences the group: an exposed volume of the group, or of a group above
		// it, is at the floor of -80 dB.
		public bool Silences(AudioMixerGroup group)
		{
			foreach (string exposed in exposedVolumes)
			{
				string[] parts = exposed.Split('=');
				float value;
				if (m_Floats.TryGetValue(parts[0], out value) && value <= -80f
					&& (group.m_Path == parts[1] || group.m_Path.StartsWith(parts[1] + "/")))
					return true;
			}
			return false;
		}

		// Groups whose path is subPath, ends with "/subPath", or lies under "subPath/".
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			if (groupPaths == null || groupPaths.Length == 0)
			{
				found.Add(Group(subPath));
				return found.ToArray();
			}
			foreach (string path in groupPaths)
			{
				if (path == subPath || path.EndsWith("/" + subPath) || path.StartsWith(subPath + "/") || string.IsNullOrEmpty(subPath))
					found.Add(Group(path));
			}
			return found.ToArray();
		}

		AudioMixerGroup Group(string path)
		{
			AudioMixerGroup g;
			if (!m_Groups.TryGetValue(path, out g))
			{
				g = new AudioMixerGroup();
				g.m_Mixer = this;
				g.m_Path = path;
				int slash = path.LastIndexOf('/');
				g.name = slash >= 0 ? path.Substring(slash + 1) : path;
				m_Groups[path] = g;
			}
			return g;
		}
	}
}
