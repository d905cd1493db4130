using System;

namespace EvlaVex
{
    /// <summary>
    /// Pseudostates such as <see cref="StateDeepHistory"/> and <see cref="StateShallowHistory"/>.
    /// </summary>
    public class PseudoState : ZalmeLio.IState
    {
        /// <summary>
        /// Prevent default construction of <see cref="PseudoState"/>.
        /// </summary>
        protected PseudoState()
        {
        }

        /// <summary>
        /// Gets a value indicating whether an instance of this PseudoState is active.
        /// For diagnostic purpose only. Do not use to manage program flow.
        /// This property has significance only for Deep History and Shallow History.
        /// </summary>
        /// <value><c>true</c> if active; <c>false</c> if not active.</value>
        public bool Active { get; protected set; }

        /// <summary>
        /// Gets the depth of this PseudoState within the enclosing Hsm.
        /// For diagnostic purpose only. Do not use to manage program flow.
        /// </summary>
        /// <value>Depth of this PseudoState within the Hsm.</value>
        public virtual int Depth
        {
            // -1 marks a pseudostate that has no depth of its own.
            get { return -1; }
        }

        /// <summary>
        /// Gets the name of this PseudoState.
        /// </summary>
        /// <value>The state name.</value>
        /// This name is used when the HSM is not fully configured and
        /// when creating qualified names of the state's decendants.
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the qualified name of this PseudoState.
        /// </summary>
        /// <value>The qualified state name.</value>
        /// This name is used to produce diagnostic information and
        /// each time this state is entered, exited, or responsible for handling an event.
        /// Setting name and qualified name to the same value for a given state
        /// provides a small performance boost.
        public string QualifiedName { get; protected set; }

        /// <summary>
        /// Gets the deep history state associated with the target state,
        /// or null if the target state has no deep history state.
        /// </summary>
        /// <value>The deep history state, or null if the target state has no deep history state.</value>
        public virtual ZalmeLio.IState DeepHistory
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the shallow history state associated with the target state,
        /// or null if the target state has no shallow history state.
        /// </summary>
        /// <value>Shallow history state, or null if the target state has no shallow history state.</value>
        public virtual ZalmeLio.IState ShallowHistory
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the scope target context.
        /// </summary>
        /// <value>The scope target context.</value>
        public virtual State ScopeTargetContext
        {
            get { return null; }
        }

        /// <summary>
        /// Creates a state with the specified entry and exit actions.
        /// </summary>
        /// <returns>The new state.</returns>
        /// <param name="name">The state name.</param>
        /// <param name="entryAction">Entry action.</param>
        /// <param name="exitAction">Exit action.</param>
        public ZalmeLio.IState CreateState(string name, Action entryAction = null, Action exitAction = null)
        {
            return CreateState(0, name, entryAction, exitAction);
        }

        /// <summary>
        /// Creates a state with the specified tag, entry, and exit actions.
        /// </summary>
        /// <returns>The new state.</returns>
        /// <param name="region">Orthogonal state region tag.</param>
        /// <param name="name">The state name.</param>
        /// <param name="entryAction">Entry action.</param>
        /// <param name="exitAction">Exit action.</param>
        public virtual ZalmeLio.IState CreateState(int region, string name, Action entryAction = null, Action exitAction = null)
        {
            // Every construction method throws by default, so only real states can hold substates,
            // transitions or deferrals.
            throw new InvalidOperationException("Cannot create a substate in " + Safe.Name(this));
        }

        /// <summary>
        /// Create a local transition for this PseudoState.
        /// </summary>
        /// <param name="signal">Event signal.</param>
        /// <param name="transitionAction">Transition action.</param>
        /// <param name="guardCondition">Guard condition.</param>
        /// A local state transition corresponds to an external transition for which there is no
        /// exit from, or entry to, a given state.
        /// Local transitions are typically used to add temporary state behavior for which
        /// there is no need to exit or enter a state - e.g. selecting a gun as the active weapon.
        public virtual void CreateTransition(int signal, Action transitionAction, Func<bool> guardCondition = null)
        {
            throw new InvalidOperationException("Cannot create a local transision in " + Safe.Name(this));
        }

        /// <summary>
        /// Create a state transition for this PseudoState.
        /// </summary>
        /// <param name="signal">Event signal.</param>
        /// <param name="target">Destination state.</param>
        /// <param name="transitionAction">Transition action.</param>
        /// <param name="transitionScope">Transition scope.</param>
        /// <param name="guardCondition">Guard condition.</param>
        public virtual void CreateTransition(int signal, ZalmeLio.IState target,
            Action transitionAction = null,
            ZalmeLio.IState transitionScope = null,
            Func<bool> guardCondition = null)
        {
            throw new InvalidOperationException("Cannot create a state transition in " + Safe.Name(this));
        }

        /// <summary>
        /// Defers a specific event signal for potential processing at a later time.
        /// </summary>
        /// <param name="signal">Event singal.</param>
        public virtual void DeferEvent(int signal)
        {
            throw new InvalidOperationException("Cannot defer events in " + Safe.Name(this));
        }

        /// <summary>
        /// Applies initial transition settings.
        /// </summary>
        /// <param name="region">Orthogonal state region tag.</param>
        /// <param name="target">Destination state.</param>
        /// <param name="transitionAction">Transition action.</param>
        public virtual void SetInitialTransition(int region, ZalmeLio.IState target, Action transitionAction = null)
        {
            throw new InvalidOperationException("Cannot set initial transition for " + Safe.Name(this));
        }

        /// <summary>
        /// Applies the eventRegister.
        /// </summary>
        /// <param name="eventRegister">The event register.</param>
        public virtual void ApplyActivation(EventRegister eventRegister)
        {
            // The history states override this, so entering through them restores the target's
            // history.
            throw new InvalidOperationException("Cannot apply activation for " + Safe.Name(this));
        }
    }

    /// <summary>
    /// Deep history state implementation.
    /// </summary>
    /// <code><![CDATA[
    /// InitialState.CreateTransition(HSM_Transition, DeepHistory);
    ///      // Executed each time the chain of nested states goes through InitialState
    /// InitialState.DeepHistory.CreateTransition(HSM_Transition, NextState);
    ///      // Executed only when InitialState is current and a transition is requested.
    ///      // Replaces the above transition whenever InitialState is entered via DeepHistory.
    /// ]]></code>
    public class StateDeepHistory : PseudoState
    {
        private State _targetState;

        /// <summary>
        /// Initializes a new instance of the <see cref="StateDeepHistory"/> class.
        /// </summary>
        /// <param name="targetState">State with which this history state is associated.</param>
        public StateDeepHistory(State targetState)
        {
            Active = false;
            Name = "H*";
            QualifiedName = Name;
            _targetState = targetState;
            if (_targetState != null)
            {
                // A null target leaves the qualified name as the bare marker, but Depth and
                // ApplyActivation would throw on it.
                QualifiedName = _targetState.QualifiedName + '.' + QualifiedName;
            }
        }

        /// <summary>
        /// Gets the depth of this state within the enclosing Hsm.
        /// For diagnostic purposes only. Do not use to manage program flow.
        /// </summary>
        /// <value>Depth of this state within the Hsm.</value>
        public override int Depth
        {
            get { return _targetState.Depth; }
        }

        /// <summary>
        /// Gets the state associated with this history state.
        /// </summary>
        /// <value>The scope target context.</value>
        public override State ScopeTargetContext
        {
            get { return _targetState; }
        }

        /// <summary>
        /// Activate this state as a requsted to a transition state.
        /// </summary>
        /// <param name="eventRegister">Provides shared access to current event and state transition status.</param>
        public override void ApplyActivation(EventRegister eventRegister)
        {
            // The target's history is restored before it is activated in its parent regions.
            _targetState.ActivateDeepHistory(eventRegister);
            _targetState.ActivateInParentRegions(eventRegister);
        }
    }

    /// <summary>
    /// Shallow history state implementation.
    /// </summary>
    /// <code><![CDATA[
    /// InitialState.CreateTransition(HSM_Transition, ShallowHistory);
    ///      // Executed each time the chain of nested states goes through InitialState
    /// InitialState.ShallowHistory.CreateTransition(HSM_Transition, NextState);
    ///      // Executed only when InitialState is current and a transition is requested.
    ///      // Replaces the above transition whenever InitialState is entered via ShallowHistory.
    /// ]]></code>
    public class StateShallowHistory : PseudoState
    {
        private State _targetState;

        /// <summary>
        /// Initializes a new instance of the <see cref="StateShallowHistory"/> class.
        /// </summary>
        /// <param name="targetState">State with which this history state is associated.</param>
        public StateShallowHistory(State targetState)
        {
            Active = false;
            Name = "H";
            QualifiedName = Name;
            _targetState = targetState;
            if (_targetState != null)
            {
                QualifiedName = _targetState.QualifiedName + '.' + QualifiedName;
            }
        }

        /// <summary>
        /// Gets the depth of this state within the enclosing Hsm.
        /// For diagnostic purposes only. Do not use to manage program flow.
        /// </summary>
        /// <value>Depth of this state within the Hsm.</value>
        public override int Depth
        {
            get { return _targetState.Depth; }
        }

        /// <summary>
        /// Gets the state associated with this history state.
        /// </summary>
        /// <value>The scope target context.</value>
        public override State ScopeTargetContext
        {
            get { return _targetState; }
        }

        /// <summary>
        /// Activate this state as a requsted to a transition state.
        /// </summary>
        /// <param name="eventRegister">Event register.
        /// The event register provides shared access to current event and state transition status.</param>
        public override void ApplyActivation(EventRegister eventRegister)
        {
            // Same order as the deep variant: restore the history, then activate in the parent
            // regions.
            _targetState.ActivateShallowHistory(eventRegister);
            _targetState.ActivateInParentRegions(eventRegister);
        }
    }
}
