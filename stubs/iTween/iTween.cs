// Stand-in for iTween (third-party tweening library): only the calls the game makes, written from those calls.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each tween is an iTween component on its target that animates in Update. When it ends it
/// sends oncomplete (with oncompleteparams, if given) to oncompletetarget, by default the target,
/// and removes itself. A new tween of the same kind on the same target replaces the running one.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutCubic,
		easeOutElastic
	}

	private enum Kind
	{
		Move,
		Scale,
		PunchRotation
	}

	private Kind _kind;
	private float _time;
	private float _elapsed;
	private EaseType _easeType;
	private Vector3[] _path;
	private Vector3 _from;
	private Vector3 _to;
	private Quaternion _startRotation;
	private string _onComplete;
	private object _onCompleteParams;
	private GameObject _onCompleteTarget;
	private bool _stopped;

	/// <summary>
	/// Pairs the arguments up as key, value, key, value...
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	/// <summary>
	/// Moves the target in world space along a smooth curve through the points of "path".
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args)._path = (Vector3[])args["path"];
	}

	/// <summary>
	/// Scales the target's local scale from its current value to "scale".
	/// </summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.Scale, args);
		tween._from = target.transform.localScale;
		tween._to = (Vector3)args["scale"];
	}

	/// <summary>
	/// Shakes the target's local rotation by up to amount (Euler degrees) and settles back.
	/// </summary>
	public static void PunchRotation(GameObject target, Vector3 amount, float time)
	{
		iTween tween = Launch(target, Kind.PunchRotation, Hash("time", time));
		tween._to = amount;
		tween._startRotation = target.transform.localRotation;
	}

	/// <summary>
	/// Stops the target's tweens where they are, without oncomplete.
	/// </summary>
	public static void Stop(GameObject target)
	{
		Stop(target, false);
	}

	public static void Stop(GameObject target, bool includeChildren)
	{
		foreach (iTween tween in includeChildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>())
		{
			tween.Remove();
		}
	}

	private static iTween Launch(GameObject target, Kind kind, Hashtable args)
	{
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running._kind == kind)
			{
				running.Remove();
			}
		}

		iTween tween = target.AddComponent<iTween>();
		tween._kind = kind;
		tween._time = Convert.ToSingle(args["time"]);
		object easeType = args["easetype"];
		tween._easeType = easeType is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)easeType) : easeType is EaseType ? (EaseType)easeType : EaseType.linear;
		tween._onComplete = args["oncomplete"] as string;
		tween._onCompleteParams = args["oncompleteparams"];
		tween._onCompleteTarget = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
		return tween;
	}

	private void Remove()
	{
		_stopped = true;
		Destroy(this);
	}

	private void Update()
	{
		if (_stopped)
		{
			return;
		}

		_elapsed += Time.deltaTime;
		float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
		Apply(t);
		if (t < 1f)
		{
			return;
		}

		Remove();
		if (!string.IsNullOrEmpty(_onComplete) && _onCompleteTarget != null)
		{
			if (_onCompleteParams != null)
			{
				_onCompleteTarget.SendMessage(_onComplete, _onCompleteParams, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				_onCompleteTarget.SendMessage(_onComplete, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void Apply(float t)
	{
		float eased = Ease(_easeType, t);
		switch (_kind)
		{
		case Kind.Move:
			transform.position = PathPoint(_path, eased);
			break;
		case Kind.Scale:
			transform.localScale = _from + (_to - _from) * eased;
			break;
		case Kind.PunchRotation:
			// Three swings that die away linearly, ending exactly at the start rotation.
			transform.localRotation = _startRotation * Quaternion.Euler(_to * (Mathf.Sin(t * Mathf.PI * 6f) * (1f - t)));
			break;
		}
	}

	private static float Ease(EaseType easeType, float t)
	{
		switch (easeType)
		{
		case EaseType.easeInQuad:
			return t * t;
		case EaseType.easeOutCubic:
			return 1f - (1f - t) * (1f - t) * (1f - t);
		case EaseType.easeOutElastic:
			// Overshoots, then rings down onto 1 with a decaying cosine.
			return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t) * Mathf.Cos(t * Mathf.PI * 6f);
		default:
			return t;
		}
	}

	/// <summary>
	/// Point at t (0..1) on a Catmull-Rom curve through the path points, one equal share of t per
	/// leg; the end points stand in for their missing neighbours.
	/// </summary>
	private static Vector3 PathPoint(Vector3[] path, float t)
	{
		int last = path.Length - 1;
		if (last < 1)
		{
			return path[0];
		}

		float scaled = Mathf.Clamp01(t) * last;
		int i = Mathf.Min((int)scaled, last - 1);
		float u = scaled - i;
		Vector3 p0 = path[Mathf.Max(i - 1, 0)];
		Vector3 p1 = path[i];
		Vector3 p2 = path[i + 1];
		Vector3 p3 = path[Mathf.Min(i + 2, last)];
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}
}
