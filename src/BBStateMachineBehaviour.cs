/*
 * Runs a stack of BBState objects and one optional super state for a MonoBehaviour subclass.
 * SetState replaces the whole stack, PushState stacks a state on top and PopState returns to the
 * state below. Each change runs through the private state setter or EnterState/ExitState, which
 * call onStateEnter/onStateExit and the state's own Enter/Exit. Subclasses forward Unity callbacks
 * to the Machine* methods. These give the super state each event first, then the top state unless
 * a timed Transition is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class BBStateMachineBehaviour : MonoBehaviour
{
	public bool debugState;

	public virtual string stateMachineName { get { return GetType().Name; } }

	public System.Action<BBState> onStateEnter;
	public System.Action<BBState> onStateExit;

	/// <summary>
	/// True during a Transition's delay. While it is set, the Machine* methods skip the top state
	/// but still run the super state.
	/// </summary>
	bool inTransition;


	public BBState lastState { get; protected set; }


	Stack<BBState> _state;
	public Stack<BBState> stateStack
	{
		get { return _state; }
	}

	public BBState state 
	{
		// The current state is the top of the stack. It is null while the stack is missing or
		// empty.
		get { return _state == null || _state.Count == 0 ? null : _state.Peek(); }
		private set
		{
			if (_state == null)
			{
				_state = new Stack<BBState>();
			}

			// lastState records the old top before the checks below, so it changes even when the
			// push turns out to do nothing.
			if (_state.Count > 0)
				lastState = _state.Peek();
			else
				lastState = null;

			// Pushing the instance that is already on top returns early, so its Enter is not
			// called a second time.
			if (_state.Count > 0 && _state.Peek() == value) // nothing to do, change the same state
				return;
			
			// The old top is exited while it is still on top, then the new state is pushed above
			// it and entered. The old state stays underneath for PopState.
			if (_state.Count > 0 && _state.Peek() != null)
				ExitState();
			
			_state.Push(value);
			EnterState();
		}
	}




	/// <summary>
	/// A BBState that gets evaluated before the rest of this state machine runs.
	/// </summary>
	/// <value>The super state.</value>
	public BBState lastSuperState { get; protected set; }
	BBState _superState;
	public BBState superState
	{
		get { return _superState; }
		set
		{
			// There is no equality check, so assigning the same instance again calls Exit and then
			// Enter on it.
			lastSuperState = _superState;
			
			if (_superState != null)
				_superState.Exit();
			
			_superState = value;

			if (_superState != null)
				_superState.Enter();
		}
	}


	// Occurs when the state is set or pushed
	void EnterState()
	{
		if (_state == null)
			return;


		if (debugState && _state.Peek() != null)
		{
			Debug.Log(string.Format("{0} entering state : {1}", name, _state.Peek().GetType().Name));
		}

		if (onStateEnter != null && _state.Count > 0 && _state.Peek() != null)
			onStateEnter(_state.Peek());

		if (_state != null && _state.Count > 0 && _state.Peek () != null)
			_state.Peek( ).Enter( );
	}

	void ExitState()
	{
		if (_state == null)
			return;


		if (debugState)
		{
			Debug.Log(string.Format("{0} leaving state : '{1}'", name, _state.Peek()));
		}
		
		if (onStateExit != null && _state.Count > 0 && _state.Peek() != null)
			onStateExit(_state.Peek());

		if (_state != null && _state.Count > 0 && _state.Peek () != null)
			_state.Peek( ).Exit( );
	}

	/// <summary>
	/// Only the top state gets Exit before the stack is cleared. States below it are dropped
	/// without an Exit call, and the setter then pushes and enters the new state on the empty
	/// stack.
	/// </summary>
	public void SetState(BBState state)
	{
		if (_state != null)
		{
			ExitState();
			_state.Clear();
		}

		this.state = state;
	}

	public void PushState(BBState state)
	{
		this.state = state;
	}

	/// <summary>
	/// Runs only with two or more states, so the bottom state is never popped. The state revealed
	/// underneath gets Enter again.
	/// </summary>
	public void PopState()
	{
		if (_state != null && _state.Count > 1)
		{
			ExitState();
			_state.Pop ();
			EnterState();
		}
	}

	public Coroutine Transition(BBState newState, float delay)
	{
		return StartCoroutine(TransitionCoroutine(newState, delay));
	}


	/// <summary>
	/// The state changes at once, and the delay only holds back the new state's per-event calls.
	/// For example, Transition(s, 0.5f) enters s right away, but s.Update is skipped for about half
	/// a second. If two transitions overlap, the first to finish clears the flag.
	/// </summary>
	IEnumerator TransitionCoroutine(BBState newState, float delay) 
	{
		inTransition = true;
		state = newState;
		yield return new WaitForSeconds(delay);
		inTransition = false;
	}

	protected void InitializeStates<T>(System.Action<T> callback) where T : BBState
	{
		var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;
		var fields = GetType().GetFields(flags);

		foreach (var field in fields)
		{
			// IsSubclassOf is false for T itself, so a field declared exactly as T is not set up
			// here.
			if (!field.FieldType.IsSubclassOf(typeof(T)))		// make sure it's a BBState subclass
				continue;

			if (field.IsDefined(typeof(T), true))				// ignore it's a super state
				continue;

			// Existing values, such as ones set in the inspector, are kept. Activator needs a
			// public parameterless constructor on the field's type.
			if (field.GetValue(this) == null)					// some may already be set in the inspector
				field.SetValue(this, Activator.CreateInstance(field.FieldType));

			if (callback != null)
				callback(field.GetValue(this) as T);
		}
	}

	#region States and Transitions

	/// <summary>
	/// The super state runs first on each physics step, followed by the top state unless a
	/// transition is in progress.
	/// </summary>
	protected void MachineFixedUpdate()
	{
		if (superState != null)
		{
			superState.FixedUpdate();
		}

		if (!inTransition && state != null)
			state.FixedUpdate();
	}
	
	protected void MachineOnAnimatorIK(int layer)
	{
		if (superState != null)
		{
			superState.OnAnimatorIK(layer);
		}

		if (!inTransition && state != null)
			state.OnAnimatorIK(layer);
	}

	protected void MachineUpdate()
	{
		if (superState != null)
		{
			superState.Update();
		}

		if (!inTransition && state != null)
			state.Update();
	}


	protected void MachineOnTriggerEnter (Collider other)
	{
		if (superState != null)
		{
			superState.OnTriggerEnter(other);
		}

		if (!inTransition && state != null)
			state.OnTriggerEnter(other);
	}

	protected void MachineOnTriggerExit (Collider other) 
	{
		if (superState != null)
		{
			superState.OnTriggerExit(other);
		}

		if (!inTransition && state != null)
			state.OnTriggerExit(other);
	}

	protected void MachineOnCollisionEnter (Collision collision)
	{
		if (superState != null)
		{
			superState.OnCollisionEnter(collision);
		}

		if (!inTransition && state != null)
			state.OnCollisionEnter(collision);
	}
	
	protected void MachineOnCollisionExit (Collision collision)
	{
		if (superState != null)
		{
			superState.OnCollisionExit(collision);
		}

		if (!inTransition && state != null)
			state.OnCollisionExit(collision);
	}

	protected void MachineOnCollisionStay (Collision collision)
	{
		if (superState != null)
		{
			superState.OnCollisionStay(collision);
		}

		if (!inTransition && state != null)
			state.OnCollisionStay(collision);
	}
	#endregion
}
