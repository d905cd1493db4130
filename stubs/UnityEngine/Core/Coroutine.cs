// Stand-in for Unity's coroutines (UnityEngine): Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A plain class here; Unity derives it from CustomYieldInstruction, so there it is also an
	/// IEnumerator with keepWaiting, which this one lacks.
	/// </summary>
	public class WaitForSecondsRealtime
	{
		internal readonly float seconds;

		public WaitForSecondsRealtime(float time)
		{
			seconds = time;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>
	/// Unity's class also raises a completed event when done; there is none here, so code can only
	/// poll isDone or yield on it.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		readonly List<Coroutine> _waiters = new List<Coroutine>();
		internal Phase phase;
		Func<bool> _ready;
		internal bool done;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			_stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(owner, routine, methodName);
			owner.coroutines.Add(coroutine);
			EngineLoop.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		internal bool Ready(Phase current)
		{
			return !done && phase == current && (_ready == null || _ready());
		}

		internal void Stop()
		{
			if (done)
				return;
			done = true;
			owner.coroutines.Remove(this);
			EngineLoop.coroutines.Remove(this);
			foreach (var waiter in _waiters.ToArray())
				if (!waiter.done)
					waiter.Step();
			_waiters.Clear();
		}

		internal void Step()
		{
			_ready = null;
			phase = Phase.Update;
			while (!done)
			{
				var top = _stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0)
						Stop();
					continue;
				}
				switch (top.Current)
				{
					case IEnumerator nested:
						_stack.Push(nested);
						continue;
					case Coroutine other:
						if (other.done)
							continue;
						other._waiters.Add(this);
						_ready = () => false;
						return;
					case WaitForSeconds wait:
						float until = Time.time + wait.seconds;
						_ready = () => Time.time >= until;
						return;
					case WaitForSecondsRealtime wait:
						float realUntil = Time.realtimeSinceStartup + wait.seconds;
						_ready = () => Time.realtimeSinceStartup >= realUntil;
						return;
					case AsyncOperation operation:
						if (operation.isDone)
							continue;
						_ready = () => operation.isDone;
						return;
					case WaitForEndOfFrame _:
						phase = Phase.EndOfFrame;
						return;
					case WaitForFixedUpdate _:
						phase = Phase.Fixed;
						return;
					default:
						int frame = Time.frameCount;
						_ready = () => Time.frameCount > frame;
						return;
				}
			}
		}
	}
}
