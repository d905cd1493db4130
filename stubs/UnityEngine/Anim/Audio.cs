// Stand-in for Unity's AudioClip, AudioSource, AudioListener, AudioMixer and AudioMixerGroup (UnityEngine, UnityEngine.Audio):
// silent playback that keeps time and length, and logs each sound that starts.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public sealed class AudioClip : Object
	{
		AudioClip()
		{
		}

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		/// <summary>While true every AudioSource holds its time.</summary>
		public static bool pause { get; set; }
	}

	/// <summary>Plays silently: time runs on with unscaled frame time times pitch (audio ignores timeScale, as in Unity).</summary>
	public class AudioSource : Behaviour
	{
		bool _playing, _paused;
		float _time, _delay, _oneShot;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		[field: SerializeField] public float pitch { get; set; } = 1f;
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool mute { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;
		[field: SerializeField] public float spatialBlend { get; set; }
		[field: SerializeField] public float minDistance { get; set; } = 1f;
		[field: SerializeField] public float maxDistance { get; set; } = 500f;
		[field: SerializeField] public AudioRolloffMode rolloffMode { get; set; }
		[field: SerializeField] public int priority { get; set; } = 128;
		[field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }
		[field: SerializeField] public float dopplerLevel { get; set; } = 1f;
		[field: SerializeField] public float spread { get; set; }
		[field: SerializeField] public bool bypassEffects { get; set; }

		public bool isPlaying { get { return (_playing && !_paused) || _oneShot > 0f; } }

		public float time
		{
			get { return _time; }
			set { _time = Mathf.Clamp(value, 0f, clip == null ? 0f : clip.length); }
		}

		/// <summary>Starts the clip from the start (or from time when it was set while stopped).</summary>
		public void Play()
		{
			if (clip == null)
				return;
			if (_playing && !_paused)
				_time = 0f;
			_playing = true;
			_paused = false;
			_delay = 0f;
			Debug.Log("Audio: play " + clip.name);
		}

		/// <summary>delay is in samples at 44.1 kHz.</summary>
		public void Play(ulong delay)
		{
			PlayDelayed(delay / 44100f);
		}

		public void PlayDelayed(float delay)
		{
			Play();
			_delay = Mathf.Max(0f, delay);
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
				return;
			_oneShot = Mathf.Max(_oneShot, clip.length);
			Debug.Log("Audio: play " + clip.name);
		}

		public void Stop()
		{
			_playing = _paused = false;
			_time = _delay = _oneShot = 0f;
		}

		public void Pause()
		{
			_paused = true;
		}

		public void UnPause()
		{
			_paused = false;
		}

		/// <summary>Plays the clip from a new GameObject at position, which is destroyed after the clip's length.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			PlayClipAtPoint(clip, position, 1f);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null)
				return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.spatialBlend = 1f;
			source.volume = volume;
			source.Play();
			Destroy(go, clip.length * Mathf.Max(Time.timeScale, 0.01f));
		}

		void OnEnable()
		{
			if (playOnAwake)
				Play();
		}

		void OnDisable()
		{
			Stop();
		}

		void Update()
		{
			if (_paused || AudioListener.pause)
				return;
			float step = Time.unscaledDeltaTime * pitch;
			_oneShot = Mathf.Max(0f, _oneShot - step);
			if (!_playing)
				return;
			if (_delay > 0f)
			{
				_delay -= Time.unscaledDeltaTime;
				if (_delay > 0f)
					return;
				step = -_delay * pitch;
				_delay = 0f;
			}
			float length = clip == null ? 0f : clip.length;
			_time += step;
			if (_time < length)
				return;
			if (loop && length > 0f)
				_time = Mathf.Repeat(_time, length);
			else
			{
				_playing = false;
				_time = 0f;
			}
		}
	}
}

namespace UnityEngine.Audio
{
	/// <summary>Keeps the values set on its exposed parameters.</summary>
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> _values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			// Every name is stored and true is always returned in this stub, whereas Unity's
			// SetFloat returns false when the mixer has no exposed parameter by that name.
			_values[name] = value;
			Debug.Log("Audio: mixer " + name + " = " + value + " dB");
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			// Only a value set earlier through SetFloat is found here, so an exposed parameter
			// never set gives false; Unity instead reports any exposed parameter's current value.
			return _values.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
		AudioMixerGroup()
		{
		}

		public AudioMixerGroup(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
		}

		public AudioMixer audioMixer { get; private set; }
	}
}
