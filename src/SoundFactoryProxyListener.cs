/*
 * Keeps a static list of enabled proxy listeners, sorted by ascending priority, so the one with
 * the smallest priority value becomes the main listener. OnEnable and OnDisable each rebuild the
 * list and the main listener. ProxyWorldPosition moves a sound into the real audio listener's
 * frame using its offset from the nearest proxy. In Update, only the main proxy, when
 * lockAudioListener is set, copies its pose onto the real listener.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundFactoryProxyListener : MonoBehaviour
{
	static private SoundFactoryProxyListener _mainListener;

	[SerializeField] private int priority;
	[SerializeField] private bool lockAudioListener;
	
	static private List<SoundFactoryProxyListener> _listeners = new List<SoundFactoryProxyListener>();
	static public List<SoundFactoryProxyListener> Listeners { get { return _listeners; } }

	static public bool UseProxyListeners
	{
		get { return Listeners != null && Listeners.Count > 0; }
	}

	static public Vector3 ProxyWorldPosition(Vector3 worldPosition)
	{
		var audioListener = SoundFactory.Listener;
		if(audioListener == null || !UseProxyListeners)
		{
			return worldPosition;
		}

		var nearestListener = NearestListener(worldPosition);
		// A point 2 units in front of the nearest proxy maps to 2 units in front of the real
		// listener, rotation included.
		return audioListener.transform.TransformPoint(nearestListener.transform.InverseTransformPoint(worldPosition));
	}

	static public SoundFactoryProxyListener NearestListener(Vector3 position)
	{
		SoundFactoryProxyListener listener = null;
		var sqrDistance = 0f;
		var nearestDistance = float.PositiveInfinity;

		// Squared distances rank the same as real ones without a square root. An empty list
		// returns null, so callers check UseProxyListeners first.
		for(int i = 0; i < Listeners.Count; i++)
		{
			sqrDistance = (Listeners[i].transform.position - position).sqrMagnitude;
			if(sqrDistance < nearestDistance)
			{
				nearestDistance = sqrDistance;
				listener = Listeners[i];
			}
		}

		return listener;
	}

	//UNITY

	void OnEnable()
	{
		if(!Listeners.Contains(this))
		{
			Listeners.Add(this);
		}

		if(Listeners.Count > 0)
		{
			// Ascending order: priority 0 sorts before 5, so 0 becomes the main listener.
			Listeners.Sort((SoundFactoryProxyListener a, SoundFactoryProxyListener b) =>
			{
				return a.priority.CompareTo(b.priority);
			});

			_mainListener = Listeners[0];
		}
		else
		{
			_mainListener = null;
		}
	}
	
	void OnDisable()
	{
		if(Listeners != null)
		{
			Listeners.RemoveAll((SoundFactoryProxyListener l) =>
			{
				return l == this;
			});
		}

		if(Listeners.Count > 0)
		{
			Listeners.Sort((SoundFactoryProxyListener a, SoundFactoryProxyListener b) =>
			{
				return a.priority.CompareTo(b.priority);
			});

			_mainListener = Listeners[0];
		}
		else
		{
			_mainListener = null;
		}
	}
	
	void Update()
	{
		// Only the main proxy writes here, so one proxy drives the listener each frame.
		if(lockAudioListener && SoundFactory.Listener != null && _mainListener == this)
		{
			SoundFactory.Listener.transform.position = transform.position;
			SoundFactory.Listener.transform.rotation = transform.rotation;
		}
	}
}
