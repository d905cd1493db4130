// Stand-in for Unity's AnimationClip and AnimationEvent (UnityEngine): a placeholder length and the events it sends, headless.
using System;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = "";
		/// <summary>Seconds into the clip; below 0 (the default here) means the clip's end.</summary>
		public float time { get; set; } = -1f;
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }

		internal object Parameter()
		{
			if (objectReferenceParameter != null)
				return objectReferenceParameter;
			if (!string.IsNullOrEmpty(stringParameter))
				return stringParameter;
			if (floatParameter != 0f)
				return floatParameter;
			if (intParameter != 0)
				return intParameter;
			return null;
		}
	}

	public class AnimationClip : Object
	{
		AnimationEvent[] _events = new AnimationEvent[0];

		/// <summary>A placeholder length in seconds, set by whoever builds the clip.</summary>
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }

		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])_events.Clone(); }
			set { _events = value ?? new AnimationEvent[0]; }
		}

		/// <summary>
		/// Moves time on by step, sending each event passed on the way ([from, to), the end included when
		/// reached) to target (none when target is null). Stops early, leaving time alone, once current()
		/// turns false (an event changed the player's state). Returns false when a clip that does not loop
		/// has reached its end.
		/// </summary>
		internal bool Advance(ref float time, float step, bool loop, GameObject target, Func<bool> current)
		{
			float len = Mathf.Max(length, 0.001f), from = time, to = time + step;
			while (true)
			{
				bool reachesEnd = to >= len;
				foreach (var e in _events)
				{
					if (e == null || target == null)
						continue;
					float at = e.time < 0f ? len : Mathf.Min(e.time, len);
					if (at >= from && (at < to || (reachesEnd && at == len)))
					{
						target.SendMessage(e.functionName, e.Parameter(), SendMessageOptions.DontRequireReceiver);
						if (!current())
							return true;
					}
				}
				if (!reachesEnd)
				{
					time = to;
					return true;
				}
				if (!loop)
				{
					time = len;
					return false;
				}
				to -= len;
				from = 0f;
			}
		}
	}
}
