// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events): runtime listeners, invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		readonly List<Delegate> _calls = new List<Delegate>();

		protected void Add(Delegate call)
		{
			_calls.Add(call);
		}

		protected void Remove(Delegate call)
		{
			_calls.RemoveAll(d => d.Equals(call));
		}

		/// <summary>A copy, so listeners added or removed during Invoke count from the next Invoke.</summary>
		protected Delegate[] Calls()
		{
			return _calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Remove(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in Calls())
				call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Calls())
				call(arg0);
		}
	}
}
