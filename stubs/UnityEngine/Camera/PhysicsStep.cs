// Stand-in for Unity's trigger detection (UnityEngine): OnTriggerEnter/Stay/Exit from overlapping world bounds, once a fixed step.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal static class PhysicsStep
	{
		static List<(Collider a, Collider b)> _touching = new List<(Collider, Collider)>();

		/// <summary>A pair counts when one side is a trigger, a Rigidbody is attached to either, and the bounds overlap.</summary>
		internal static void Run()
		{
			var live = Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray();
			var now = new List<(Collider a, Collider b)>();
			for (int i = 0; i < live.Length; i++)
				for (int j = i + 1; j < live.Length; j++)
				{
					Collider a = live[i], b = live[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && a.bounds.Intersects(b.bounds))
						now.Add((a, b));
				}
			var before = _touching;
			_touching = now;
			foreach (var pair in now)
				Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			// A pair that ended because a side was disabled, deactivated or destroyed gets no exit, as in Unity.
			foreach (var pair in before)
				if (!now.Contains(pair) && pair.a && pair.b && pair.a.Live && pair.b.Live)
					Send(pair, "OnTriggerExit");
		}

		static void Send((Collider a, Collider b) pair, string message)
		{
			if (pair.a && pair.b)
				Messages.Send(new[] { pair.a.gameObject }, message, pair.b);
			if (pair.a && pair.b)
				Messages.Send(new[] { pair.b.gameObject }, message, pair.a);
		}
	}
}
