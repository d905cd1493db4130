using System;
using System.Collections.Generic;
using ZalmeLio;

namespace EvlaVex
{
    /// <summary>
    /// A state of an Hsm: substates in orthogonal regions, transitions, deferred signals and history.
    /// </summary>
    public class State : IState
    {
        /// <summary>
        /// One orthogonal region: at most one of its substates is active at a time.
        /// </summary>
        private class Region
        {
            public int tag;
            public State active;
            // Last active substate, recorded on exit.
            public State history;
            // Set from history by a history entry and used by the next start of this region.
            public State resume;
            // The first created substate unless SetInitialTransition says otherwise.
            public IState initialTarget;
            public Action initialAction;
        }

        /// <summary>
        /// A transition; without a target it is local and only runs its action.
        /// </summary>
        private class Transition : IStateTransition
        {
            public Transition(int signal, IState target, Action action, IState scope, Func<bool> guard)
            {
                Signal = signal;
                this.target = target;
                this.action = action;
                this.scope = scope;
                _guard = guard;
            }

            public int Signal { get; private set; }

            public readonly IState target;
            public readonly Action action;
            public readonly IState scope;
            private readonly Func<bool> _guard;

            /// <summary>
            /// Matches the current event's signal and passes the guard.
            /// </summary>
            public bool Validate(EventRegister handle)
            {
                return handle.Event.Signal == Signal && (_guard == null || _guard());
            }
        }

        private State _parent;
        private int _region;
        private Action _entryAction;
        private Action _exitAction;
        private List<Region> _regions = new List<Region>();
        private List<Transition> _transitions = new List<Transition>();
        private List<int> _deferred = new List<int>();
        private StateDeepHistory _deepHistory;
        private StateShallowHistory _shallowHistory;

        /// <summary>
        /// Initializes a new top-level state.
        /// </summary>
        /// <param name="name">The state name.</param>
        public State(string name) : this(null, 0, name, null, null)
        {
        }

        private State(State parent, int region, string name, Action entryAction, Action exitAction)
        {
            _parent = parent;
            _region = region;
            _entryAction = entryAction;
            _exitAction = exitAction;
            Name = name;
            QualifiedName = parent == null ? name : parent.QualifiedName + '.' + name;
            Depth = parent == null ? 0 : parent.Depth + 1;
        }

        public bool Active { get; private set; }
        public int Depth { get; private set; }
        public string Name { get; private set; }
        public string QualifiedName { get; private set; }

        public IState DeepHistory
        {
            get { return _deepHistory ?? (_deepHistory = new StateDeepHistory(this)); }
        }

        public IState ShallowHistory
        {
            get { return _shallowHistory ?? (_shallowHistory = new StateShallowHistory(this)); }
        }

        public IState CreateState(string name, Action entryAction = null, Action exitAction = null)
        {
            return CreateState(0, name, entryAction, exitAction);
        }

        public IState CreateState(int region, string name, Action entryAction = null, Action exitAction = null)
        {
            State state = new State(this, region, name, entryAction, exitAction);
            Region r = GetRegion(region);
            if (r.initialTarget == null)
            {
                r.initialTarget = state;
            }
            return state;
        }

        public void CreateTransition(int signal, Action transitionAction, Func<bool> guardCondition = null)
        {
            _transitions.Add(new Transition(signal, null, transitionAction, null, guardCondition));
        }

        /// <summary>
        /// An external transition: exits up to the scope (by default the least common ancestor of
        /// this state and the target, so a self transition exits and re-enters) and enters down to
        /// the target.
        /// </summary>
        public void CreateTransition(int signal, IState target, Action transitionAction = null,
            IState transitionScope = null, Func<bool> guardCondition = null)
        {
            _transitions.Add(new Transition(signal, target, transitionAction, transitionScope, guardCondition));
        }

        public void DeferEvent(int signal)
        {
            _deferred.Add(signal);
        }

        public void SetInitialTransition(int region, IState target, Action transitionAction = null)
        {
            Region r = GetRegion(region);
            r.initialTarget = target;
            r.initialAction = transitionAction;
        }

        /// <summary>
        /// Offers the current event to the active substate of every region first; only when none of
        /// them takes it does this state try its transitions, then its deferred signals.
        /// </summary>
        /// <returns><c>true</c> if the event was handled or deferred here or below.</returns>
        /// <param name="eventRegister">Event register.</param>
        public bool ProcessEvent(EventRegister eventRegister)
        {
            bool handled = false;
            // A copy, because a transition in one region changes the active states.
            foreach (State state in _regions.ConvertAll(r => r.active))
            {
                if (state != null && state.Active && state.ProcessEvent(eventRegister))
                {
                    handled = true;
                }
            }
            if (handled)
            {
                return true;
            }

            foreach (Transition transition in _transitions)
            {
                if (transition.Validate(eventRegister))
                {
                    Fire(transition, eventRegister);
                    return true;
                }
            }

            int signal = eventRegister.Event.Signal;
            if (_deferred.Contains(signal))
            {
                eventRegister.DeferMax = EventSignal.DeferMax(signal);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enters this state if needed, then in each region the history set by a history entry, or
        /// else the initial target, all the way down.
        /// </summary>
        /// <param name="eventRegister">Event register.</param>
        public void StartInactiveSubstates(EventRegister eventRegister)
        {
            ActivateInParentRegions(eventRegister);
            for (int i = 0; i < _regions.Count; i++)
            {
                Region r = _regions[i];
                State resume = r.resume;
                r.resume = null;
                if (r.active == null)
                {
                    if (resume != null)
                    {
                        resume.ActivateInParentRegions(eventRegister);
                    }
                    else if (r.initialTarget != null)
                    {
                        if (r.initialAction != null)
                        {
                            r.initialAction();
                        }
                        Activate(r.initialTarget, eventRegister);
                    }
                }
                if (r.active != null)
                {
                    r.active.StartInactiveSubstates(eventRegister);
                }
            }
        }

        /// <summary>
        /// Exits the active substates, deepest first, then this state, and records it as the history
        /// of its region.
        /// </summary>
        /// <param name="eventRegister">Event register.</param>
        public void Deactivate(EventRegister eventRegister)
        {
            if (!Active)
            {
                return;
            }
            foreach (Region r in _regions)
            {
                if (r.active != null)
                {
                    r.active.Deactivate(eventRegister);
                }
            }
            Active = false;
            if (_exitAction != null)
            {
                _exitAction();
            }
            if (eventRegister.stateExitDelegate != null)
            {
                eventRegister.stateExitDelegate(this);
            }
            if (_parent != null)
            {
                Region r = _parent.GetRegion(_region);
                r.history = this;
                r.active = null;
            }
        }

        /// <summary>
        /// Makes every region resume its last active substate on the next start, all the way down.
        /// </summary>
        /// <param name="eventRegister">Event register.</param>
        public void ActivateDeepHistory(EventRegister eventRegister)
        {
            foreach (Region r in _regions)
            {
                r.resume = r.history;
                if (r.history != null)
                {
                    r.history.ActivateDeepHistory(eventRegister);
                }
            }
        }

        /// <summary>
        /// Makes every region resume its last active substate on the next start; deeper states take
        /// their initial targets.
        /// </summary>
        /// <param name="eventRegister">Event register.</param>
        public void ActivateShallowHistory(EventRegister eventRegister)
        {
            foreach (Region r in _regions)
            {
                r.resume = r.history;
            }
        }

        /// <summary>
        /// Enters the inactive ancestors, outermost first, then this state.
        /// </summary>
        /// <param name="eventRegister">Event register.</param>
        public void ActivateInParentRegions(EventRegister eventRegister)
        {
            if (Active)
            {
                return;
            }
            if (_parent != null)
            {
                _parent.ActivateInParentRegions(eventRegister);
            }
            Active = true;
            if (_parent != null)
            {
                _parent.GetRegion(_region).active = this;
            }
            if (_entryAction != null)
            {
                _entryAction();
            }
            if (eventRegister.stateEnterDelegate != null)
            {
                eventRegister.stateEnterDelegate(this);
            }
        }

        private Region GetRegion(int tag)
        {
            Region region = _regions.Find(r => r.tag == tag);
            if (region == null)
            {
                region = new Region { tag = tag };
                _regions.Add(region);
            }
            return region;
        }

        private void Fire(Transition transition, EventRegister eventRegister)
        {
            if (transition.target == null)
            {
                if (transition.action != null)
                {
                    transition.action();
                }
                return;
            }

            State target = AsState(transition.target);
            State scope = transition.scope != null ? AsState(transition.scope) : CommonAncestor(this, target);
            scope.ExitRegionOf(this, eventRegister);
            scope.ExitRegionOf(target, eventRegister);
            if (eventRegister.stateTransitionDelegate != null)
            {
                eventRegister.stateTransitionDelegate(this, transition.target);
            }
            if (transition.action != null)
            {
                transition.action();
            }
            Activate(transition.target, eventRegister);
            scope.StartInactiveSubstates(eventRegister);
            // A change of state recalls the deferred events.
            eventRegister.RecallEvents = true;
        }

        /// <summary>
        /// Exits the active substate of the region of this state that holds the given descendant.
        /// </summary>
        private void ExitRegionOf(State descendant, EventRegister eventRegister)
        {
            while (descendant != null && descendant._parent != this)
            {
                descendant = descendant._parent;
            }
            if (descendant != null)
            {
                State active = GetRegion(descendant._region).active;
                if (active != null)
                {
                    active.Deactivate(eventRegister);
                }
            }
        }

        /// <summary>
        /// The lowest state that is a proper ancestor of both, or the top state if there is none.
        /// </summary>
        private static State CommonAncestor(State a, State b)
        {
            State top = a;
            for (State s = a._parent; s != null; s = s._parent)
            {
                for (State d = b._parent; d != null; d = d._parent)
                {
                    if (d == s)
                    {
                        return s;
                    }
                }
                top = s;
            }
            return top;
        }

        private static State AsState(IState state)
        {
            return state as State ?? ((PseudoState)state).ScopeTargetContext;
        }

        private static void Activate(IState target, EventRegister eventRegister)
        {
            PseudoState pseudo = target as PseudoState;
            if (pseudo != null)
            {
                pseudo.ApplyActivation(eventRegister);
            }
            else
            {
                ((State)target).ActivateInParentRegions(eventRegister);
            }
        }
    }
}
