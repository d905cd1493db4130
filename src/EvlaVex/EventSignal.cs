using System.Collections.Generic;
using UnityEngine;

namespace EvlaVex
{
    public abstract class EventSignal
    {
        public class SignalData
        {
            public SignalData(string name, int deferMax, int signal)
            {
                Name = name;
                // A negative defer max is clamped to 0, which means never defer.
                DeferMax = deferMax < 0 ? 0 : deferMax;
                Signal = signal;
            }

            /// <summary>
            /// Gets the name of the event signal.
            /// </summary>
            /// <value>The name of the event signal.</value>
            public string Name { get; private set; }

            /// <summary>
            /// Gets the defer max.
            /// Number of instances of such a signal that may be deferred (queued) for later processing.
            /// </summary>
            /// <value>The defer max.</value>
            public int DeferMax { get; private set; }

            /// <summary>
            /// Gets the signal.
            /// </summary>
            /// <value>The signal.</value>
            public int Signal { get; private set; }
        }

        //
        // Static Members
        //

        public const int DefaultDeferMax = 1;
        private static Dictionary<int, SignalData> _signalData;

        /// <summary>
        /// Initializes all static members of the class EventSignal.
        /// </summary>
        static EventSignal()
        {
            _signalData = new Dictionary<int, SignalData>();
            // Signal 0 is reserved for None and is never produced by Define for other names.
            _signalData.Add(0, new SignalData("None", 0, 0));
        }

        protected EventSignal()
        {
        }

        /// <summary>
        /// Gets the data associated with an event signal.
        /// </summary>
        /// <returns>Event signal data.</returns>
        /// <param name="signal">The event signal.</param>
        public static SignalData Data(int signal)
        {
            SignalData data;
            if (_signalData.TryGetValue(signal, out data))
            {
                return data;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the maximum number of instances of such a signal that may be deferred.
        /// Deferral allows the instance to be queued for later processing.
        /// </summary>
        /// <returns>Defer max.</returns>
        /// <param name="signal">Signal.</param>
        public static int DeferMax(int signal)
        {
            SignalData data;
            if (_signalData.TryGetValue(signal, out data))
            {
                return data.DeferMax;
            }
            else
            {
                // Undefined signals fall back to the default of 1.
                return DefaultDeferMax;
            }
        }

        /// <summary>
        /// Adds a new signal definition.
        /// </summary>
        /// <returns>The value for this instance of the signal name.</returns>
        /// <param name="name">The name of the signal.</param>
        /// <param name="deferMax">Maximum number of instances of such a signal that may be deferred.</param>
        public static int Define(string name, int deferMax = DefaultDeferMax)
        {
            // The id is the string hash of the name followed by the defer max, so "Update" with 0
            // and with 1 are separate signals. String hashes may differ between runtimes, so do
            // not persist ids across them. A hash collision makes the later name reuse the first
            // name's data.
            int value = (name + deferMax.ToString()).GetHashCode();
            if (!_signalData.ContainsKey(value))
            {
                _signalData[value] = new SignalData(name, deferMax, value);
            }
            return value;
        }

        /// <summary>
        /// Gets the names of all defined event signals.
        /// </summary>
        /// <param name="optionNames">Option names.</param>
        /// <param name="optionValues">Option values.</param>
        public static void GetNames(out string[] optionNames, out int[] optionValues)
        {
            // The arrays are sized to the dictionary, and the loop fills them in dictionary order,
            // which is not guaranteed to be definition order.
            int count = _signalData.Count;

            optionNames = new string[count];
            optionValues = new int[count];
            count = 0;

            foreach (var item in _signalData)
            {
                optionNames[count] = item.Value.Name;
                optionValues[count] = item.Key;
                ++count;
            }
        }

        /// <summary>
        /// Gets the name of a signal.
        /// </summary>
        /// <returns>Signal name if defined; otherwise a string representing an unknown signal.</returns>
        /// <param name="signal">Signal.</param>
        public static string Name(int signal)
        {
            // Zero is checked before the lookup, so it is always named None.
            if(signal == 0)
            {
                return "None";
            }

            SignalData data;
            if (_signalData.TryGetValue(signal, out data))
            {
                return data.Name;
            }
            else
            {
                return "Unknown signal (" + signal + ")";
            }
        }
    }
}
