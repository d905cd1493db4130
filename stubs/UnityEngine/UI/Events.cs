// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events): persistent calls (a target and a method
// name, kept with the event as the inspector keeps them, so Instantiate copies them onto the copy), then runtime
// listeners, invoked in order.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A listener wired in the inspector: the object and the name of its method the event calls.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField]
		List<PersistentCall> _persistentCalls = new List<PersistentCall>();
		[NonSerialized]
		readonly List<Delegate> _calls = new List<Delegate>();

		/// <summary>
		/// Host-facing, not Unity API: wires target's method as a designer does in the inspector. The call is
		/// serialized with the event, so a copy made by Instantiate calls the copy of a target inside the copied tree.
		/// </summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
		}

		/// <summary>Each persistent call whose target is alive gets the event's arguments, as Unity's dynamic calls do.</summary>
		protected void InvokePersistent(Type[] types, object[] args)
		{
			foreach (var call in _persistentCalls.ToArray())
			{
				if (call.target == null)
					continue;
				MethodInfo method = null;
				for (var type = call.target.GetType(); method == null && type != null; type = type.BaseType)
					method = type.GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
				if (method == null)
					throw new MissingMethodException(call.target.GetType().Name, call.methodName);
				try
				{
					method.Invoke(call.target, args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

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
			InvokePersistent(Type.EmptyTypes, new object[0]);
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
			InvokePersistent(new[] { typeof(T0) }, new object[] { arg0 });
			foreach (UnityAction<T0> call in Calls())
				call(arg0);
		}
	}
}
