// Stand-in for Unity's legacy Animation and AnimationState (UnityEngine): clips played by name for their placeholder
// length, weights faded over time, events of states with weight sent to the GameObject, headless.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AnimationState
	{
		internal readonly AnimationClip clip;
		internal float _time;
		internal int _plays;
		float _fadeTarget, _fadeRate;
		bool _stopWhenFaded, _enabled;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
			wrapMode = clip.wrapMode;
		}

		public string name { get; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
		public float time { get { return _time; } set { _time = value; } }

		public float normalizedTime
		{
			get { return length > 0f ? _time / length : 0f; }
			set { _time = value * length; }
		}

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled != value)
					_plays++;
				_enabled = value;
			}
		}

		internal void Stop()
		{
			enabled = false;
			_time = 0f;
			_fadeRate = 0f;
		}

		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
		{
			_fadeTarget = target;
			_stopWhenFaded = stopWhenFaded;
			_fadeRate = fadeLength > 0f ? Mathf.Abs(target - weight) / fadeLength : 0f;
			if (_fadeRate <= 0f)
				Fade(0f, true);
		}

		internal void Fade(float deltaTime, bool now = false)
		{
			if (_fadeRate <= 0f && !now)
				return;
			weight = now ? _fadeTarget : Mathf.MoveTowards(weight, _fadeTarget, _fadeRate * deltaTime);
			if (weight != _fadeTarget)
				return;
			_fadeRate = 0f;
			if (_stopWhenFaded && _fadeTarget <= 0f)
				Stop();
		}
	}

	public sealed class Animation : Behaviour
	{
		[SerializeField]
		AnimationClip _clip;
		[SerializeField]
		bool _playAutomatically = true;
		[SerializeField]
		List<AnimationClip> _clips = new List<AnimationClip>();
		[SerializeField]
		List<string> _names = new List<string>();
		Dictionary<string, AnimationState> _states;

		public AnimationClip clip
		{
			get { return _clip; }
			set
			{
				_clip = value;
				if (_states != null)
					AddState(value == null ? null : value.name, value);
			}
		}

		public bool playAutomatically { get { return _playAutomatically; } set { _playAutomatically = value; } }
		public bool isPlaying { get { return States().Values.Any(s => s.enabled); } }

		/// <summary>The state of the clip added under that name, or null.</summary>
		public AnimationState this[string name]
		{
			get { return name != null && States().TryGetValue(name, out var state) ? state : null; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			_clips.Add(clip);
			_names.Add(newName);
			if (_states != null)
				AddState(newName, clip);
		}

		public bool Play()
		{
			return _clip != null && Play(_clip.name);
		}

		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null)
				return false;
			foreach (var other in SameLayer(state))
				other.Stop();
			state.enabled = true;
			state.FadeTo(1f, 0f, false);
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			var state = this[animation];
			if (state == null)
				return;
			foreach (var other in SameLayer(state))
				if (other.enabled)
					other.FadeTo(0f, fadeLength, true);
			if (!state.enabled)
				state.weight = 0f;
			state.enabled = true;
			state.FadeTo(1f, fadeLength, false);
		}

		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			var state = this[animation];
			if (state == null)
				return;
			state.enabled = true;
			state.FadeTo(targetWeight, fadeLength, false);
		}

		IEnumerable<AnimationState> SameLayer(AnimationState state)
		{
			return States().Values.Where(s => s != state && s.layer == state.layer).ToList();
		}

		Dictionary<string, AnimationState> States()
		{
			if (_states == null)
			{
				_states = new Dictionary<string, AnimationState>();
				for (int i = 0; i < _clips.Count && i < _names.Count; i++)
					AddState(_names[i], _clips[i]);
				if (_clip != null)
					AddState(_clip.name, _clip);
			}
			return _states;
		}

		void AddState(string name, AnimationClip clip)
		{
			if (clip != null && name != null && !_states.ContainsKey(name))
				_states[name] = new AnimationState(name, clip);
		}

		void OnEnable()
		{
			if (_playAutomatically)
				Play();
		}

		void Update()
		{
			foreach (var state in States().Values.ToList())
			{
				state.Fade(Time.deltaTime);
				float step = Time.deltaTime * state.speed;
				bool held = state.wrapMode == WrapMode.ClampForever && state._time >= state.length;
				// A zero or negative speed leaves the state's time where it is in this stub,
				// unlike Unity, where a legacy AnimationState with negative speed plays backwards.
				if (!state.enabled || step <= 0f || held)
					continue;
				int plays = state._plays;
				bool loop = state.wrapMode == WrapMode.Loop || state.wrapMode == WrapMode.PingPong;
				var target = state.weight > 0f ? gameObject : null;
				if (!state.clip.Advance(ref state._time, step, loop, target, () => state._plays == plays && !destroyed)
					&& state._plays == plays && state.wrapMode != WrapMode.ClampForever)
					state.Stop();
				if (destroyed)
					return;
			}
		}
	}
}
