// Stand-in for Unity's Mathf (UnityEngine), for running the game headless.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Epsilon = float.Epsilon;
		public const float Infinity = float.PositiveInfinity;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Max(params float[] values)
		{
			float m = values.Length > 0 ? values[0] : 0f;
			foreach (float v in values)
			{
				m = v > m ? v : m;
			}
			return m;
		}

		public static int Max(params int[] values)
		{
			int m = values.Length > 0 ? values[0] : 0;
			foreach (int v in values)
			{
				m = v > m ? v : m;
			}
			return m;
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : value > max ? max : value;
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}

		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

		public static float InverseLerp(float a, float b, float value)
		{
			return a != b ? Clamp01((value - a) / (b - a)) : 0f;
		}

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = t * t * (3f - 2f * t);
			return from + (to - from) * t;
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta)
			{
				return target;
			}
			return current + Sign(target - current) * maxDelta;
		}

		public static float Repeat(float t, float length)
		{
			return Clamp(t - Floor(t / length) * length, 0f, length);
		}

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Math.Abs(t - length);
		}

		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			return delta > 180f ? delta - 360f : delta;
		}

		public static float LerpAngle(float a, float b, float t)
		{
			return a + DeltaAngle(a, b) * Clamp01(t);
		}

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}

		// Classic 2D gradient noise over a fixed shuffled lattice, mapped from about [-1,1] into [0,1].
		static readonly int[] _perm = BuildPermutation();

		static int[] BuildPermutation()
		{
			int[] p = new int[512];
			for (int i = 0; i < 256; i++)
			{
				p[i] = i;
			}
			uint s = 2463534242u;
			for (int i = 255; i > 0; i--)
			{
				s ^= s << 13;
				s ^= s >> 17;
				s ^= s << 5;
				int j = (int)(s % (uint)(i + 1));
				int tmp = p[i];
				p[i] = p[j];
				p[j] = tmp;
			}
			for (int i = 0; i < 256; i++)
			{
				p[i + 256] = p[i];
			}
			return p;
		}

		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

		static float Grad(int hash, float x, float y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		/// <summary>
		/// Results differ from Unity's noise for the same inputs: here every integer point gives
		/// exactly 0.5, since x, y, x - 1 and y - 1 there make every gradient term zero, while
		/// Unity's returns about 0.465 at (0, 0). The result is also clamped to [0, 1], whereas
		/// Unity's can fall slightly outside that range.
		/// </summary>
		public static float PerlinNoise(float x, float y)
		{
			float fx = Floor(x);
			float fy = Floor(y);
			int xi = (int)((long)fx & 255);
			int yi = (int)((long)fy & 255);
			x -= fx;
			y -= fy;
			float u = Fade(x);
			float v = Fade(y);
			int a = _perm[xi] + yi;
			int b = _perm[xi + 1] + yi;
			float n0 = LerpUnclamped(Grad(_perm[a], x, y), Grad(_perm[b], x - 1f, y), u);
			float n1 = LerpUnclamped(Grad(_perm[a + 1], x, y - 1f), Grad(_perm[b + 1], x - 1f, y - 1f), u);
			return Clamp01((LerpUnclamped(n0, n1, v) + 1f) * 0.5f);
		}
	}
}
