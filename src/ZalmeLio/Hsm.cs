using System;
using System.Collections.Generic;
using UnityEngine;
using EvlaVex;

namespace ZalmeLio
{
    /// <summary>
    /// A Hierarchical State Machine.
    /// </summary>
    public class Hsm
    {
        /// <summary>
        /// Reserved signals which can be used without specifying the appropriate mixin for an Hsm class.
        /// </summary>
        public abstract class Signal : EventSignal
        {
            protected Signal()
            {
            }

            /// <summary>
            /// Reserved signal.
            /// </summary>
            public static readonly int None = 0;
            /// <summary>
            /// Defined with a defer max of 0, so these signals are never deferred.
            /// </summary>
            public static readonly int FixedUpdate = EventSignal.Define("FixedUpdate", 0);
            public static readonly int LateUpdate = EventSignal.Define("LateUpdate", 0);
            public static readonly int Update = EventSignal.Define("Update", 0);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Hsm"/> class.
        /// </summary>
        public Hsm() : this("_root")    // name of the top-level state node of the Statechart
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Hsm"/> class.
        /// </summary>
        /// <param name="name">Name of the state machine to display in error messages.</param>
        public Hsm(string name)
        {
            // The root state is built first because the register wraps this machine.
            _root = new State(name);
            _eventRegister = new EventRegister(this);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Hsm"/> is active.
        /// </summary>
        /// <value><c>true</c> if active; <c>false</c> if not active.</value>
        public bool Active
        {
            get { return _root.Active; }
        }

        /// <summary>
        /// Gets the root state.
        /// </summary>
        /// <value>The root.</value>
        public IState Root
        {
            get { return _root; }
        }

        /// <summary>
        /// Gets the current event.
        /// </summary>
        /// <value>The current event.</value>
        public HsmEvent CurrentEvent
        {
            get { return _eventRegister.Event; }
        }

        /// <summary>
        /// Broadcast the specified signal to all Hsm instances having a top level state node.
        /// </summary>
        /// <param name="signal">Signal to send to all HSM instances.</param>
        public static void Broadcast(int signal)
        {
            // Only machines that have been started are in the list. The loop walks a copy, so a
            // handler may stop or start machines while the signal is being sent.
            foreach (Hsm hsm in _all.ToArray())
            {
                hsm.PostFiFo(new HsmEvent(signal));
            }
        }

        /// <summary>
        /// Broadcast the specified signal with event argument to all Hsm instances
        /// that have a top level state node.
        /// </summary>
        /// <typeparam name="TEventArg">Type of event argument to send.</typeparam>
        /// <param name="signal">Signal to send to all HSM instances.</param>
        /// <param name="eventArg">Event argument to send to all HSM instances.</param>
        public static void Broadcast<TEventArg>(int signal, TEventArg eventArg)
        {
            foreach (Hsm hsm in _all.ToArray())
            {
                hsm.PostFiFo(new HsmEvent<TEventArg>(signal, eventArg));
            }
        }

        /// <summary>
        /// Post the specified signal to the enclosed state machine.
        /// </summary>
        /// <param name="signal">Signal to send to the Hsm instance.</param>
        /// Events sent to an Hsm instance that is not active have no effect.
        public void Post(int signal)
        {
            PostFiFo(new HsmEvent(signal));
        }

        /// <summary>
        /// Post the specified signal with event argument to the enclosed state machine.
        /// This is a convenience method equivalent to PostFiFo<TEventArg>(signal, eventArg).
        /// </summary>
        /// <typeparam name="TEventArg">Type of event argument to send.</typeparam>
        /// <param name="signal">Signal to send to the Hsm instance.</param>
        /// <param name="eventArg">Event argument to send to the Hsm instance.</param>
        /// Events sent to an Hsm instance that is not active have no effect.
        public void Post<TEventArg>(int signal, TEventArg eventArg)
        {
            PostFiFo(new HsmEvent<TEventArg>(signal, eventArg));
        }

        /// <summary>
        /// Post the specified signal to the enclosed state machine using first in, first out (FIFO) order.
        /// </summary>
        /// <param name="signal">Signal to send to the Hsm instance.</param>
        /// Events sent to an Hsm instance that is not active have no effect.
        public void PostFiFo(int signal)
        {
            PostFiFo(new HsmEvent(signal));
        }

        /// <summary>
        /// Post the specified signal with event argument to the enclosed state machine
        /// using first in, first out (FIFO) order.
        /// </summary>
        /// <typeparam name="TEventArg">Type of event argument to send.</typeparam>
        /// <param name="signal">Signal to send to the Hsm instance.</param>
        /// <param name="eventArg">Event argument to send to the Hsm instance.</param>
        /// Events sent to an Hsm instance that is not active have no effect.
        public void PostFiFo<TEventArg>(int signal, TEventArg eventArg)
        {
            PostFiFo(new HsmEvent<TEventArg>(signal, eventArg));
        }

        /// <summary>
        /// Post the specified signal to the enclosed state machine using last in, first out (LIFO) order.
        /// </summary>
        /// <param name="signal">Signal to send to the Hsm instance.</param>
        /// Events sent to an Hsm instance that is not active have no effect.
        public void PostLiFo(int signal)
        {
            PostLiFo(new HsmEvent(signal));
        }

        /// <summary>
        /// Post the specified signal with event argument to the enclosed state machine
        /// using last in, first out (LIFO) order.
        /// </summary>
        /// <typeparam name="TEventArg">Type of event argument to send.</typeparam>
        /// <param name="signal">Signal to send to the Hsm instance.</param>
        /// <param name="eventArg">Event argument to send to the Hsm instance.</param>
        /// Events sent to an Hsm instance that is not active have no effect.
        public void PostLiFo<TEventArg>(int signal, TEventArg eventArg)
        {
            PostLiFo(new HsmEvent<TEventArg>(signal, eventArg));
        }

        /// <summary>
        /// Verbose logging of state transitions via Unity Debug.Log to the console
        /// for highest level state machine.
        /// </summary>
        public void SetVerbose()
        {
            SubscribeStateEnter(LogEnter);
            SubscribeStateExit(LogExit);
            SubscribeStateTransition(LogTransition);
        }

        /// <summary>
        /// Start the Hsm.
        /// </summary>
        public void Start()
        {
            // Start can be called again without adding the machine to the list twice.
            if (!_all.Contains(this))
            {
                _all.Add(this);
            }

            // Stop calls Deactivate on the root state and removes the machine from the list.
            _root.StartInactiveSubstates(_eventRegister);
        }

        /// <summary>
        /// Stop the Hsm.
        /// </summary>
        public void Stop()
        {
            _root.Deactivate(_eventRegister);
            _all.Remove(this);
        }

        /// <summary>
        /// Subscribe to state entry action.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void SubscribeStateEnter(Action<IState> listener)
        {
            _eventRegister.stateEnterDelegate += listener;
        }

        /// <summary>
        /// Subscribe to state exit action.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void SubscribeStateExit(Action<IState> listener)
        {
            _eventRegister.stateExitDelegate += listener;
        }

        /// <summary>
        /// Subscribe to state transition action.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void SubscribeStateTransition(Action<IState, IState> listener)
        {
            _eventRegister.stateTransitionDelegate += listener;
        }

        /// <summary>
        /// Unsubscribe to state entry action.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void UnsubscribeStateEnter(Action<IState> listener)
        {
            _eventRegister.stateEnterDelegate -= listener;
        }

        /// <summary>
        /// Unsubscribe to state exit action.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void UnsubscribeStateExit(Action<IState> listener)
        {
            _eventRegister.stateExitDelegate -= listener;
        }

        /// <summary>
        /// Unubscribe to state transition action.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void UnsubscribeStateTransition(Action<IState, IState> listener)
        {
            _eventRegister.stateTransitionDelegate -= listener;
        }
		
        /// <summary>
        /// Logs entry into a state.
        /// </summary>
        /// <param name="state">State.</param>
        private void LogEnter(IState state)
        {
            Debug.Log("Entering " + state.QualifiedName);
        }

        /// <summary>
        /// Logs exit from a state.
        /// </summary>
        /// <param name="state">State.</param>
        private void LogExit(IState state)
        {
            Debug.Log("Exiting " + state.QualifiedName);
        }

        /// <summary>
        /// Logs a transition between states.
        /// </summary>
        /// <param name="fromState">FromState.</param>
        /// <param name="toState">ToState.</param>
        private void LogTransition(IState fromState, IState toState)
        {
            Debug.Log(string.Format("Transitioning from {0} to {1}", fromState.QualifiedName, toState.QualifiedName));
        }

        /// <summary>
        /// Post the specified hsmEvent
        /// </summary>
        /// <param name="hsmEvent">HsmEvent.</param>
        private void PostFiFo(HsmEvent hsmEvent)
        {
            // Events are dropped while the machine is inactive, not queued for later.
            if (Active)
            {
                _eventQueue.Add(hsmEvent);
                // Processing runs in the same call, so a post made outside a handler returns only
                // after its event has been handled.
                ProcessEventQueue();
            }
        }

        /// <summary>
        /// Post the specified hsmEvent with immediate dispatch of LiFo events
        /// </summary>
        /// <param name="hsmEvent">HsmEvent.</param>
        private void PostLiFo(HsmEvent hsmEvent)
        {
            if (Active)
            {
                // While an event is being handled, slot 0 holds that event. Inserting at 1 makes
                // this the next event to run, ahead of earlier posts. When idle it goes first.
                _eventQueue.Insert(_eventRegister.Event == null ? 0 : 1, hsmEvent);
                ProcessEventQueue();
            }
        }

        /// <summary>
        /// Process the event queue.
        /// </summary>
        private void ProcessEventQueue()
        {
            // A post made from inside a handler only adds to the queue. The outer loop picks it
            // up, which avoids nested dispatch.
            if (_eventRegister.Event == null)
            {
                while (_eventQueue.Count > 0)
                {
                    _eventRegister.Set(_eventQueue[0]);
                    _root.ProcessEvent(_eventRegister);
                    ProcessResult();
                    // The current event is removed only after handling, because slot 0 marks it as
                    // in progress for LiFo inserts.
                    _eventQueue.RemoveAt(0);
                }
                // The register is cleared so that a later post starts the loop again.
                _eventRegister.Set(null);
            }
        }

        /// <summary>
        /// Process deferred event.
        /// </summary>
        private void ProcessResult()
        {
            // Move deffered events before remaining queue.

            if(_eventRegister.RecallEvents)     // if requested, recall (undo) deffered events
            {
                // Recalled events go at index 1, just behind the current event, which is removed
                // next, so they run before anything queued earlier.
                _eventQueue.InsertRange(1, _eventQueueDeferred);
                _eventQueueDeferred.Clear();
            }

            // Each deferred copy of the same signal uses up one of the allowed slots. Example: a
            // defer max of 2 with two copies already held drops the new one.
            if(_eventRegister.DeferMax > 0)     // if requested, defer this event until state change
            {
                int deferMax = _eventRegister.DeferMax;
                int signal = _eventRegister.Event.Signal;

                foreach(HsmEvent ev in _eventQueueDeferred)
                {
                    if(ev.Signal == signal)
                    {
                        if(--deferMax <= 0)
                        {
                            return;     // deferral limit exceeded. Just drop this one.
                        }
                    }
                }

                _eventQueueDeferred.Add(_eventRegister.Event);  // Add to queue for deferral. Short circuits normal dispatch.  
            }
        }

        /// <summary>
        /// Shared by every machine; Broadcast reaches only those in this list.
        /// </summary>
        protected static List<Hsm> _all = new List<Hsm>();

        protected State _root;
        protected EventRegister _eventRegister;
        protected List<HsmEvent> _eventQueue = new List<HsmEvent>();
        protected List<HsmEvent> _eventQueueDeferred = new List<HsmEvent>();
    }
}
