/*
 * Contract for a finite state machine state. It reports whether it is active, its depth, its names
 * and its history states. It creates child states in numbered regions, defines signal-triggered
 * transitions with optional actions and guards, defers signals, and sets each region's initial
 * transition.
 */
using System;

namespace ZalmeLio
{
    // A representation of a FSM state.
    public interface IState
    {
        bool Active { get; }
        int Depth { get; }
        string Name { get; }
        string QualifiedName { get; }
        IState DeepHistory { get; }
        IState ShallowHistory { get; }

        IState CreateState( string name, System.Action entryAction = null, System.Action exitAction = null );
        IState CreateState( int region, string name, System.Action entryAction = null,
                                        System.Action exitAction = null );

        /// <summary>
        /// This overload takes no target state, only an action and an optional guard.
        /// </summary>
        void CreateTransition( int signal, System.Action transitionAction, System.Func<bool> guardCondition = null );

        void CreateTransition( int signal, IState target, System.Action transitionAction = null,
                                                IState transitionScope = null, System.Func<bool> guardCondition = null );

        void DeferEvent( int signal );
        void SetInitialTransition( int region, IState target, System.Action transitionAction = null );
    }
}
