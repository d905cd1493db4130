using System;
using System.Collections.Generic;

/// <summary>
/// Message bus: listeners keyed by message type, or by signal for MessageSignal; higher priority
/// listeners are called first.
/// </summary>
public static class Messenger
{
	private class Listener
	{
		public Delegate handler;
		public Action<Message> invoke;
		public int priority;
	}

	// Keys are a message Type or a boxed int signal.
	private static Dictionary<object, List<Listener>> _listeners = new Dictionary<object, List<Listener>>();

	public static void AddListener<T>(Action<T> handler, int priority = 0) where T : Message
	{
		Add(typeof(T), handler, (m) => handler((T)m), priority);
	}

	public static void RemoveListener<T>(Action<T> handler) where T : Message
	{
		Remove(typeof(T), handler);
	}

	public static void AddListener(int signal, Action<MessageSignal> handler)
	{
		Add(signal, handler, (m) => handler((MessageSignal)m), 0);
	}

	public static void RemoveListener(int signal, Action<MessageSignal> handler)
	{
		Remove(signal, handler);
	}

	/// <summary>
	/// Removes every listener whose delegate targets owner.
	/// </summary>
	public static void RemoveListeners(object owner)
	{
		foreach (List<Listener> list in _listeners.Values)
		{
			list.RemoveAll((l) => l.handler.Target == owner);
		}
	}

	/// <summary>
	/// Sends a MessageSignal to the listeners of that signal.
	/// </summary>
	public static void Post(int signal)
	{
		new MessageSignal(signal).SendMessage();
	}

	/// <summary>
	/// Calls the listeners of the message's runtime type (of its signal for a MessageSignal) until
	/// one of them uses it.
	/// </summary>
	public static void Send(Message message)
	{
		MessageSignal signal = message as MessageSignal;
		List<Listener> list;
		if (!_listeners.TryGetValue(signal != null ? (object)signal.signal : message.GetType(), out list))
		{
			return;
		}
		// A copy, because handlers add and remove listeners while it runs.
		foreach (Listener listener in list.ToArray())
		{
			listener.invoke(message);
			if (message.used)
			{
				break;
			}
		}
	}

	/// <summary>
	/// A hash of the name that is the same in every run (FNV-1a), unlike string.GetHashCode.
	/// </summary>
	public static int SignalHash(string name)
	{
		uint hash = 2166136261;
		foreach (char c in name)
		{
			hash = (hash ^ c) * 16777619u;
		}
		return (int)hash;
	}

	private static void Add(object key, Delegate handler, Action<Message> invoke, int priority)
	{
		List<Listener> list;
		if (!_listeners.TryGetValue(key, out list))
		{
			list = new List<Listener>();
			_listeners[key] = list;
		}
		// After the listeners of the same or higher priority.
		int index = list.FindIndex((l) => l.priority < priority);
		list.Insert(index < 0 ? list.Count : index, new Listener { handler = handler, invoke = invoke, priority = priority });
	}

	private static void Remove(object key, Delegate handler)
	{
		List<Listener> list;
		if (_listeners.TryGetValue(key, out list))
		{
			list.RemoveAll((l) => l.handler.Equals(handler));
		}
	}
}
