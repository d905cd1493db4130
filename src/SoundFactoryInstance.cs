using System;
using UnityEngine;

/// <summary>
/// One pooled sound: an AudioSource playing a prototype's clip at the prototype's volume and pitch
/// times its own. It goes back to the SoundFactory's pool when it finishes or is removed; a fade
/// to silence pauses, stops or removes it.
/// </summary>
public class SoundFactoryInstance : MonoBehaviour
{
	public SoundFactoryInstanceState state;

	private SoundFactoryPrototype _prototype;
	private AudioSource _source;
	private string _id;
	private float _volume;
	private float _pitch;
	private float _random;
	private int _loops;
	private Action<SoundFactoryInstance> _onComplete;

	private bool _fading;
	private float _fadeFrom;
	private float _fadeTo;
	private float _fadeTime;
	private float _fadeElapsed;
	private SoundFactorySilenceBehaviour _silence;

	/// <summary>
	/// Changes with every fetch and is null while pooled, so old handles stop being valid.
	/// </summary>
	internal string id { get { return _id; } }

	public float Volume
	{
		get { return _volume; }
		set
		{
			_volume = value;
			Apply();
		}
	}

	internal float Pitch
	{
		get { return _source.pitch; }
		set
		{
			_pitch = value;
			Apply();
		}
	}

	public float length
	{
		get { return _source.clip == null ? 0f : _source.clip.length; }
	}

	internal void Setup(SoundFactoryPrototype prototype, string id)
	{
		if (_source == null)
		{
			_source = GetComponent<AudioSource>();
			_source.playOnAwake = false;
		}
		gameObject.name = prototype.name;
		gameObject.SetActive(true);

		_prototype = prototype;
		_id = id;
		_source.clip = prototype.NextClip();
		_source.loop = false;
		_volume = 1f;
		_pitch = 1f;
		_random = UnityEngine.Random.value;
		_loops = 1;
		_onComplete = null;
		_fading = false;
		state = SoundFactoryInstanceState.Stopped;
		Apply();
	}

	/// <summary>
	/// loops is how many times the clip plays; 0 repeats it until stopped.
	/// </summary>
	internal void Play(float delay, int loops)
	{
		_loops = loops;
		_source.loop = loops == 0;
		state = SoundFactoryInstanceState.Playing;
		if (delay > 0f)
		{
			_source.PlayDelayed(delay);
		}
		else
		{
			_source.Play();
		}
		Apply();
	}

	internal void OnComplete(Action<SoundFactoryInstance> action)
	{
		_onComplete += action;
	}

	internal void Fade(float toVolume, float time, SoundFactorySilenceBehaviour silenceBehaviour)
	{
		_fading = true;
		_fadeFrom = _volume;
		_fadeTo = toVolume;
		_fadeTime = time;
		_fadeElapsed = 0f;
		_silence = silenceBehaviour;

		// Fading up brings a paused sound back.
		if (toVolume > 0f && state == SoundFactoryInstanceState.Paused)
		{
			_source.UnPause();
			state = SoundFactoryInstanceState.Playing;
		}
	}

	internal void Remove()
	{
		if (_id == null)
		{
			return;
		}
		_id = null;
		_fading = false;
		_source.Stop();
		state = SoundFactoryInstanceState.Stopped;
		SoundFactory.Recycle(this);
	}

	void Update()
	{
		if (_fading)
		{
			_fadeElapsed += Time.unscaledDeltaTime;
			if (_fadeElapsed < _fadeTime)
			{
				_volume = Mathf.Lerp(_fadeFrom, _fadeTo, _fadeElapsed / _fadeTime);
			}
			else
			{
				_fading = false;
				_volume = _fadeTo;
				if (_volume <= 0f)
				{
					Silence();
				}
			}
		}

		if (state == SoundFactoryInstanceState.Playing && !_source.isPlaying)
		{
			if (_loops > 1)
			{
				_loops--;
				_source.Play();
			}
			else
			{
				Complete();
			}
		}

		if (_id != null)
		{
			Apply();
		}
	}

	void Silence()
	{
		switch (_silence)
		{
			case SoundFactorySilenceBehaviour.Pause:
				_source.Pause();
				state = SoundFactoryInstanceState.Paused;
				break;
			case SoundFactorySilenceBehaviour.Stop:
				_source.Stop();
				state = SoundFactoryInstanceState.Stopped;
				break;
			case SoundFactorySilenceBehaviour.Destroy:
				Remove();
				break;
		}
	}

	/// <summary>
	/// The callbacks run once; unless one of them plays the sound again, it is then pooled.
	/// </summary>
	void Complete()
	{
		state = SoundFactoryInstanceState.Stopped;
		Action<SoundFactoryInstance> onComplete = _onComplete;
		_onComplete = null;
		if (onComplete != null)
		{
			onComplete(this);
		}
		if (state == SoundFactoryInstanceState.Stopped)
		{
			Remove();
		}
	}

	void Apply()
	{
		float time = length > 0f ? _source.time / length : 0f;
		_source.volume = _volume * _prototype.volume.Evaluate(time, _random);
		_source.pitch = _pitch * _prototype.pitch.Evaluate(time, _random);
	}
}
