// Stand-in for Unity's Animator, its controllers and StateMachineBehaviour (UnityEngine): parameters kept by name,
// and a state per clip that plays for the clip's placeholder length and sends its events, headless; the behaviours
// attached to a state get OnStateEnter when it starts and OnStateUpdate each frame while it runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Passed to StateMachineBehaviour callbacks.</summary>
	public struct AnimatorStateInfo
	{
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	/// <summary>
	/// A host-built controller: one state per clip, named as the clip. A trigger or CrossFade with a clip's
	/// name starts that clip; defaultState (a clip name, or null for none) starts when the animator is enabled.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		[SerializeField]
		AnimationClip[] _clips = new AnimationClip[0];
		public string defaultState;
		readonly Dictionary<string, List<StateMachineBehaviour>> _behaviours = new Dictionary<string, List<StateMachineBehaviour>>();

		public RuntimeAnimatorController()
		{
		}

		public RuntimeAnimatorController(params AnimationClip[] clips)
		{
			_clips = clips ?? new AnimationClip[0];
		}

		public virtual AnimationClip[] animationClips { get { return (AnimationClip[])_clips.Clone(); } }

		/// <summary>Host: attaches a behaviour to a state, as the controller asset does; each animator runs its own copy.</summary>
		public void AddBehaviour(string state, StateMachineBehaviour behaviour)
		{
			if (!_behaviours.ContainsKey(state))
				_behaviours[state] = new List<StateMachineBehaviour>();
			_behaviours[state].Add(behaviour);
		}

		/// <summary>The behaviours of a state, found by name as its clip is.</summary>
		internal virtual List<StateMachineBehaviour> BehavioursFor(string state)
		{
			List<StateMachineBehaviour> found;
			return _behaviours.TryGetValue(state, out found) || _behaviours.TryGetValue(state.Substring(state.LastIndexOf('.') + 1), out found)
				? found : new List<StateMachineBehaviour>();
		}

		internal virtual string EntryState { get { return defaultState; } }

		/// <summary>The clip of a state: by the full name, else by the part after a layer prefix ("Base Layer.x").</summary>
		internal virtual AnimationClip ClipFor(string state)
		{
			if (string.IsNullOrEmpty(state))
				return null;
			var clip = _clips.FirstOrDefault(c => c != null && c.name == state);
			int dot = state.LastIndexOf('.');
			if (clip == null && dot >= 0)
				clip = _clips.FirstOrDefault(c => c != null && c.name == state.Substring(dot + 1));
			return clip;
		}
	}

	[Serializable]
	public class AnimationClipPair
	{
		public AnimationClip originalClip;
		public AnimationClip overrideClip;
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		[SerializeField]
		RuntimeAnimatorController _controller;
		[SerializeField]
		List<AnimationClipPair> _overrides = new List<AnimationClipPair>();

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set { _controller = value; }
		}

		public AnimationClipPair[] clips
		{
			get { return BaseClips().Select(c => new AnimationClipPair { originalClip = c, overrideClip = Override(c) }).ToArray(); }
			set { _overrides = (value ?? new AnimationClipPair[0]).Where(p => p != null && p.originalClip != null).ToList(); }
		}

		public override AnimationClip[] animationClips { get { return BaseClips().Select(c => Override(c) ?? c).ToArray(); } }

		internal override string EntryState { get { return _controller == null ? null : _controller.EntryState; } }

		internal override List<StateMachineBehaviour> BehavioursFor(string state)
		{
			return _controller == null ? new List<StateMachineBehaviour>() : _controller.BehavioursFor(state);
		}

		internal override AnimationClip ClipFor(string state)
		{
			var original = _controller == null ? null : _controller.ClipFor(state);
			return original == null ? null : Override(original) ?? original;
		}

		AnimationClip[] BaseClips()
		{
			return _controller == null ? new AnimationClip[0] : _controller.animationClips;
		}

		AnimationClip Override(AnimationClip original)
		{
			var pair = _overrides.LastOrDefault(p => p.originalClip == original);
			return pair == null ? null : pair.overrideClip;
		}
	}

	public class Animator : Behaviour
	{
		[SerializeField]
		RuntimeAnimatorController _controller;
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> _copies = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
		AnimationClip _clip;
		string _state;
		float _time;
		int _plays;

		public float speed { get; set; } = 1f;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set
			{
				_controller = value;
				_clip = null;
				if (enableCalled)
					Enter(value == null ? null : value.EntryState);
			}
		}

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name ?? "")
					hash = (hash ^ c) * 16777619;
				return hash;
			}
		}

		/// <summary>Starts the clip named as the trigger if there is one (the trigger is used up), else keeps it set.</summary>
		public void SetTrigger(string name)
		{
			if (Enter(name))
				_parameters.Remove(name);
			else
				_parameters[name] = true;
		}

		public void SetBool(string name, bool value)
		{
			_parameters[name] = value;
		}

		public bool GetBool(string name)
		{
			return _parameters.TryGetValue(name, out var value) && value is bool b && b;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration)
		{
			Enter(stateName);
		}

		bool Enter(string state)
		{
			var clip = _controller == null ? null : _controller.ClipFor(state);
			if (clip == null)
				return false;
			_clip = clip;
			_state = state;
			_time = 0f;
			_plays++;
			foreach (var behaviour in Behaviours())
				behaviour.OnStateEnter(this, new AnimatorStateInfo(), 0);
			return true;
		}

		/// <summary>This animator's copies of the current state's behaviours.</summary>
		IEnumerable<StateMachineBehaviour> Behaviours()
		{
			foreach (var shared in _controller.BehavioursFor(_state).ToArray())
			{
				if (!_copies.ContainsKey(shared))
					_copies[shared] = Instantiate(shared);
				yield return _copies[shared];
			}
		}

		void OnEnable()
		{
			if (_clip == null && _controller != null)
				Enter(_controller.EntryState);
		}

		void OnDisable()
		{
			_clip = null;
		}

		void Update()
		{
			float step = Time.deltaTime * speed;
			int plays = _plays;
			if (_clip != null && step > 0f && !_clip.Advance(ref _time, step, _clip.isLooping, gameObject, () => _plays == plays && !destroyed && _clip != null) && _plays == plays)
				_clip = null;
			// A state entered this frame gets its first update on the next one.
			if (_clip != null && _plays == plays)
				foreach (var behaviour in Behaviours())
					behaviour.OnStateUpdate(this, new AnimatorStateInfo(), 0);
		}
	}
}
