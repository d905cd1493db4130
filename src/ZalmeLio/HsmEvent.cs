using EvlaVex;

namespace ZalmeLio
{
	/// <summary>
	/// Event to be dispatched to an Hsm. 
	/// Should be sent via Post(), PostFiFo(), PostLiFo(), or Broadcast().
	/// </summary>
    public class HsmEvent
    {
        /// <summary>
        /// Prevent construction of an HsmEvent without specifying a signal value.
        /// </summary>
        protected HsmEvent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HsmEvent"/> class.
        /// </summary>
        /// <param name="signal">Signal associated with the event.</param>
        public HsmEvent(int signal)
        {
            // The signal is fixed at creation and its setter is private.
            Signal = signal;
        }

        /// <summary>
        /// Gets the signal associated with this HsmEvent.
        /// </summary>
        /// <value>The signal.</value>
        public int Signal { get; private set; }

        /// <summary>
        /// Gets a string representing the signal name.
        /// </summary>
        /// <value>The name of the signal.</value>
        public string SignalName
        {
            // Unknown signals give a placeholder name and never throw.
            get { return EventSignal.Name(Signal); }
        }
    }

    /// <summary>
    /// Event with argument to be dispatched to an Hsm. 
    /// Should be sent via Post(), PostFiFo(), PostLiFo(), or Broadcast().
    /// </summary>
    public class HsmEvent<TEventArg> : HsmEvent
    {
        /// <summary>
        /// Prevent construction of an HsmEvent without specifying a type for the event argument.
        /// </summary>
        protected HsmEvent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HsmEvent"/> class.
        /// </summary>
        /// <param name="signal">Signal associated with the event.</param>
        /// <param name="arg">Event argument.</param>
        public HsmEvent(int signal, TEventArg arg) : base(signal)
        {
            // Handlers must cast to the matching generic type to read the argument.
            Arg = arg;
        }

        /// <summary>
        /// Gets the event argument.
        /// </summary>
        /// <value>Event argument.</value>
        public TEventArg Arg { get; protected set; }
    }
}
