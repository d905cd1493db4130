/*
 * Plays a named sound through SoundFactory at the lifecycle point chosen by _spawnType (Awake,
 * OnEnable, Start or pool spawn). When _syncEnabled is set, it fades or removes that sound on
 * disable or recycle. Activate removes any still-valid earlier handle and prefetches a new one,
 * then attaches, positions and plays it, sets volume and pitch, and applies the start fade.
 * FadeSettings reads and clears the spawner's private handle, so its Fade does nothing until
 * Activate has run.
 */
using UnityEngine;

public class SoundFactorySpawner : MonoBehaviour, ISpawnable
{
	[System.Serializable]
	public class FadeSettings
	{
		[SerializeField] protected float fadeTime;
		[SerializeField] protected SoundFactorySilenceBehaviour silenceBehaviour = SoundFactorySilenceBehaviour.Pause;
		[HideInInspector][SerializeField] protected bool destroyOnSilence = false;
		[SerializeField][Range(0, 1)] protected float fadeToVolume = 1f;

		/// <summary>
		/// Does nothing while there is no handle. A positive fade time fades toward the target
		/// volume. A zero fade time with destroy set (the old flag or the Destroy behaviour)
		/// removes the sound at once.
		/// </summary>
		public void Fade(SoundFactorySpawner spawner)
		{
			if(spawner._handle == null)
			{
				return;
			}

			//fade
			if(fadeTime > 0)
			{
				spawner._handle.Fade(fadeToVolume, fadeTime, silenceBehaviour);
			}
			//no fade and destroy
			else if(destroyOnSilence || silenceBehaviour == SoundFactorySilenceBehaviour.Destroy)
			{
				spawner._handle.Remove();
			}

			//drop the handle if destroy.
			if(destroyOnSilence || silenceBehaviour == SoundFactorySilenceBehaviour.Destroy)
			{
				// Once the handle is cleared, later Fade calls return early and Activate cannot
				// remove this sound a second time.
				spawner._handle = null;
			}
		}

		/// <summary>
		/// Turns the hidden flag into the Destroy behaviour and resets the flag, so both destroy
		/// checks in Fade agree afterwards.
		/// </summary>
		public void Validate()
		{
			if(destroyOnSilence)
			{
				silenceBehaviour = SoundFactorySilenceBehaviour.Destroy;
				destroyOnSilence = false;
			}
		}
	}

	[SerializeField][SoundPrototype] protected string _audioName = "";
	
	[SerializeField] protected SoundFactorySpawnType _spawnType = SoundFactorySpawnType.OnSpawn;
	
	[SerializeField] [Range(0f, 1f)] protected float _volume = 1f;
	[SerializeField] [Range(0f, 3f)] protected float _pitch = 1f;
	
	[Header("Relationship")]
	[SerializeField] protected bool _parentToThis = true;
	[SerializeField] protected bool _positionToThis = true;
	[SerializeField] protected bool _randomPosition = false;
	
	[SerializeField] protected bool _syncEnabled = true;
	/// <summary>
	/// Used by both OnDisable and OnRecycle.
	/// </summary>
	[SerializeField] protected FadeSettings _disableFade;

	[Header("Loops")]
	[SerializeField] protected bool _playLoop = false;
	[SerializeField] protected int _loops = 0;

	//fading
	[Header("Fading")]
	[SerializeField] protected FadeSettings _startFade;

	[Header("Debug")]
	[SerializeField] protected bool _debug = false;
	private SoundFactoryHandle _handle;
	
	void Awake ()
	{
		if(_spawnType == SoundFactorySpawnType.OnAwake)
		{
			Activate();
		}
	}

	void OnEnable()
	{
		if(_spawnType == SoundFactorySpawnType.OnEnable)
		{
			Activate();
		}
	}

	void OnDisable()
	{
		if(_syncEnabled)
		{
			_disableFade.Fade(this);
		}
	}

	void Start ()
	{
		if(_spawnType == SoundFactorySpawnType.OnStart)
		{
			Activate();
		}
	}

	public void OnSpawn()
	{
		if(_spawnType == SoundFactorySpawnType.OnSpawn)
		{
			Activate();
		}
	}

	public void OnRecycle()
	{
		if(_syncEnabled)
		{
			_disableFade.Fade(this);
		}
	}

	public void Activate()
	{
		// Calling Activate twice otherwise leaves the first sound playing with no handle to stop
		// it.
		if(_handle != null && _handle.IsValid())
		{
			_handle.Remove();
		}

		_handle = SoundFactory.Prefetch(_audioName);

		if(_debug)
		{
			if(_handle.IsValid())
			{
				Debug.LogFormat("{0} Spawned {1} on {2}", name, _audioName, _handle.instance.name);
			}
			else
			{
				Debug.LogFormat("{0} Failed to spawn {1}", name, _audioName);
			}
		}

		// Either follows this transform or is placed at the listener.
		if(_parentToThis)
		{
			_handle.SetTransform(transform);
		}
		else
		{
			//set it to the listener
			_handle.SetPositionToListener();
		}

		if(_positionToThis)
		{
			_handle.SetPosition(transform.position, false);
		}

		if(_playLoop)
		{
			_handle.PlayLoop(_loops);	
		}
		else
		{
			_handle.Play();
		}

		if(_randomPosition)
		{
			_handle.RandomPosition();
		}

		_handle.SetVolume(_volume);
		_handle.SetPitch(_pitch);
		// Runs last, after volume and pitch. A start fade with zero fade time and the Destroy
		// behaviour removes the sound that was just played.
		_startFade.Fade(this);
	}
}
