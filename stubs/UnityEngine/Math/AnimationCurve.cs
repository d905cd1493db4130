// Stand-in for Unity's AnimationCurve, Keyframe and WrapMode (UnityEngine), for running the game headless.
using System;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		Keyframe[] m_Curve;
		public WrapMode preWrapMode = WrapMode.Clamp;
		public WrapMode postWrapMode = WrapMode.Clamp;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		// Copies in and out, as Unity does; the keys are kept in time order.
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
			set
			{
				m_Curve = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		static float Wrap(float t, float start, float length, WrapMode mode)
		{
			switch (mode)
			{
				case WrapMode.Loop: return start + Mathf.Repeat(t - start, length);
				case WrapMode.PingPong: return start + Mathf.PingPong(t - start, length);
				default: return Mathf.Clamp(t, start, start + length);
			}
		}

		// Cubic Hermite between the two keys around t, using the out tangent of the left key and the
		// in tangent of the right one; an infinite tangent holds the left value (a stepped key).
		public float Evaluate(float time)
		{
			Keyframe[] k = m_Curve;
			if (k.Length == 0)
			{
				return 0f;
			}
			Keyframe first = k[0];
			Keyframe last = k[k.Length - 1];
			float length = last.time - first.time;
			if (length <= 0f)
			{
				return first.value;
			}
			if (time < first.time)
			{
				time = Wrap(time, first.time, length, preWrapMode);
			}
			else if (time > last.time)
			{
				time = Wrap(time, first.time, length, postWrapMode);
			}
			int i = 0;
			while (i < k.Length - 2 && time > k[i + 1].time)
			{
				i++;
			}
			Keyframe a = k[i];
			Keyframe b = k[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f)
			{
				return b.value;
			}
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
			{
				return a.value;
			}
			float s = (time - a.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value
				+ (s3 - 2f * s2 + s) * a.outTangent * dt
				+ (-2f * s3 + 3f * s2) * b.value
				+ (s3 - s2) * b.inTangent * dt;
		}
	}
}
