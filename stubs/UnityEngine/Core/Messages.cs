// Stand-in for Unity's message dispatch (UnityEngine): methods found by name, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			if (_cache.TryGetValue((type, name), out var found))
				return found;
			var methods = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !methods.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						methods.Add(m);
			return _cache[(type, name)] = methods.ToArray();
		}

		internal static bool Has(object target, string name)
		{
			return Find(target.GetType(), name).Length > 0;
		}

		/// <summary>Calls the method; returns its result, or null when there is none. Exceptions are logged.</summary>
		internal static object Call(object target, string name, object value, bool withValue)
		{
			MethodInfo zero = null, one = null;
			foreach (var m in Find(target.GetType(), name))
			{
				var ps = m.GetParameters();
				if (ps.Length == 0)
					zero = zero ?? m;
				else if (withValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					one = one ?? m;
			}
			var method = one ?? zero;
			if (method == null)
				return null;
			try
			{
				return method.Invoke(target, method == one ? new[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		/// <summary>The engine's own messages (Awake, Update, ...): an IEnumerator result runs as a coroutine.</summary>
		internal static void Run(Component target, string name)
		{
			if (!Has(target, name))
				return;
			var result = Call(target, name, null, false);
			// Here any engine message that returns an IEnumerator runs as a coroutine. Unity
			// allows this for Start and event messages, but not for Awake or Update.
			if (result is IEnumerator routine && target is MonoBehaviour behaviour)
				Coroutine.Start(behaviour, routine, name);
		}

		internal static bool Send(IList<GameObject> targets, string name, object value)
		{
			bool received = false;
			foreach (var go in targets)
				foreach (var component in go.components.ToArray())
				{
					if (!(component is MonoBehaviour behaviour) || component.destroyed || !Has(component, name))
						continue;
					received = true;
					var result = Call(component, name, value, true);
					if (result is IEnumerator routine)
						Coroutine.Start(behaviour, routine, null);
				}
			return received;
		}
	}
}
