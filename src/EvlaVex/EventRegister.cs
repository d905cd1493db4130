using System;
using ZalmeLio;

namespace EvlaVex
{
    /// <summary>
    /// Shared access to the current event and to what its handling asked of the Hsm: recall the
    /// deferred events, or defer this one.
    /// </summary>
    public class EventRegister
    {
        public Action<IState> stateEnterDelegate;
        public Action<IState> stateExitDelegate;
        public Action<IState, IState> stateTransitionDelegate;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventRegister"/> class.
        /// </summary>
        /// <param name="hsm">The machine this register serves; each Hsm builds its own.</param>
        public EventRegister(Hsm hsm)
        {
        }

        /// <summary>
        /// Gets the event being handled, or null while the machine is idle.
        /// </summary>
        /// <value>The current event.</value>
        public HsmEvent Event { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the handling changed state, so the deferred
        /// events are to be recalled.
        /// </summary>
        /// <value><c>true</c> to recall deferred events.</value>
        public bool RecallEvents { get; set; }

        /// <summary>
        /// Gets or sets how many copies of the current signal may be held deferred; 0 means the
        /// event is not deferred.
        /// </summary>
        /// <value>The defer max.</value>
        public int DeferMax { get; set; }

        /// <summary>
        /// Makes an event current and clears the results of the previous one.
        /// </summary>
        /// <param name="hsmEvent">The event, or null when handling is over.</param>
        public void Set(HsmEvent hsmEvent)
        {
            Event = hsmEvent;
            RecallEvents = false;
            DeferMax = 0;
        }
    }
}
