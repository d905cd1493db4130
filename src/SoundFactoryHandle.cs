using System;
using UnityEngine;

/// <summary>
/// Returned by SoundFactory.Prefetch: every call is chained and does nothing once the instance has
/// finished, been removed or been destroyed, or when there never was one (an unknown name, or a
/// DUMMY handle).
/// </summary>
public class SoundFactoryHandle
{
	private SoundFactoryInstance _instance;
	private string _name;
	private string _id;

	public SoundFactoryHandle(SoundFactoryInstance instance, string name, string id)
	{
		_instance = instance;
		_name = name;
		_id = id;
	}

	public SoundFactoryInstance instance
	{
		get { return IsValid() ? _instance : null; }
	}

	/// <summary>
	/// How long the clip plays at the current pitch.
	/// </summary>
	public float LengthFromPitch
	{
		get { return IsValid() ? _instance.length / _instance.Pitch : 0f; }
	}

	public bool IsValid()
	{
		return _instance != null && _instance.id == _id;
	}

	/// <summary>
	/// The sound follows the transform.
	/// </summary>
	public SoundFactoryHandle SetTransform(Transform transform)
	{
		if (IsValid())
		{
			_instance.transform.SetParent(transform, false);
			_instance.transform.localPosition = Vector3.zero;
		}
		return this;
	}

	public SoundFactoryHandle SetVolume(float volume)
	{
		if (IsValid())
		{
			_instance.Volume = volume;
		}
		return this;
	}

	public SoundFactoryHandle SetPitch(float pitch)
	{
		if (IsValid())
		{
			_instance.Pitch = pitch;
		}
		return this;
	}

	public SoundFactoryHandle SetPosition(Vector3 position)
	{
		return SetPosition(position, true);
	}

	/// <summary>
	/// With proxy set, the position is moved around the listener as it is around the nearest
	/// SoundFactoryProxyListener.
	/// </summary>
	public SoundFactoryHandle SetPosition(Vector3 position, bool proxy)
	{
		if (IsValid())
		{
			_instance.transform.position = proxy ? SoundFactoryProxyListener.ProxyWorldPosition(position) : position;
		}
		return this;
	}

	public SoundFactoryHandle SetPositionToListener()
	{
		return SetPositionToListener(Vector3.zero);
	}

	/// <summary>
	/// The sound follows the listener, at offset from it.
	/// </summary>
	public SoundFactoryHandle SetPositionToListener(Vector3 offset)
	{
		if (IsValid())
		{
			if (SoundFactory.Listener != null)
			{
				_instance.transform.SetParent(SoundFactory.Listener.transform, false);
			}
			_instance.transform.localPosition = offset;
		}
		return this;
	}

	/// <summary>
	/// Moves the sound by a random offset of up to one unit.
	/// </summary>
	public SoundFactoryHandle RandomPosition()
	{
		if (IsValid())
		{
			_instance.transform.localPosition += UnityEngine.Random.insideUnitSphere;
		}
		return this;
	}

	public SoundFactoryHandle Play()
	{
		return Play(0f);
	}

	public SoundFactoryHandle Play(float delay)
	{
		if (IsValid())
		{
			_instance.Play(delay, 1);
		}
		return this;
	}

	public SoundFactoryHandle PlayLoop()
	{
		return PlayLoop(0);
	}

	/// <summary>
	/// Plays the clip loops times, or until stopped when loops is 0.
	/// </summary>
	public SoundFactoryHandle PlayLoop(int loops)
	{
		if (IsValid())
		{
			_instance.Play(0f, loops);
		}
		return this;
	}

	/// <summary>
	/// Moves the volume to toVolume over time seconds; on reaching 0 the silence behaviour pauses,
	/// stops or removes the sound.
	/// </summary>
	public SoundFactoryHandle Fade(float toVolume, float time, SoundFactorySilenceBehaviour silenceBehaviour)
	{
		if (IsValid())
		{
			_instance.Fade(toVolume, time, silenceBehaviour);
		}
		return this;
	}

	/// <summary>
	/// Runs once when the sound finishes playing, whether set before or after Play.
	/// </summary>
	public SoundFactoryHandle OnComplete(Action<SoundFactoryInstance> action)
	{
		if (IsValid())
		{
			_instance.OnComplete(action);
		}
		return this;
	}

	public void Remove()
	{
		if (IsValid())
		{
			_instance.Remove();
		}
	}
}
