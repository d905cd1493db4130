// Stand-in for Unity's Random (UnityEngine), for running the game headless.
using System;

namespace UnityEngine
{
	// The whole generator state is one 32-bit word: seed reads it back, so saving and restoring seed
	// resumes a sequence exactly, and state wraps the same word.
	public static class Random
	{
		[Serializable]
		public struct State
		{
			[SerializeField]
			int s0;

			internal State(int s0)
			{
				this.s0 = s0;
			}

			internal int Word { get { return s0; } }
		}

		static uint _state = (uint)Environment.TickCount;

		public static int seed
		{
			get { return (int)_state; }
			set { _state = (uint)value; }
		}

		public static State state
		{
			get { return new State((int)_state); }
			set { _state = (uint)value.Word; }
		}

		public static void InitState(int seed)
		{
			_state = (uint)seed;
		}

		// A full-period 32-bit LCG step with a PCG output permutation.
		static uint Next()
		{
			_state = _state * 747796405u + 2891336453u;
			uint s = _state;
			uint word = ((s >> (int)((s >> 28) + 4u)) ^ s) * 277803737u;
			return (word >> 22) ^ word;
		}

		// Inclusive of both 0 and 1, as in Unity.
		public static float value
		{
			get { return (Next() >> 8) / 16777215f; }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return min + (int)(Next() % (uint)(max - min));
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
		}
	}
}
