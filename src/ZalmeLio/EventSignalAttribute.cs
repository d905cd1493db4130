using System;
using UnityEngine;

namespace ZalmeLio
{
    /// <summary>
    /// Attribute used to create a pop up menu for EventSignal values
    /// </summary>
    public class EventSignalAttribute : PropertyAttribute
    {
        /// <summary>
        /// Marker only; all the behaviour lives in whatever drawer reads it.
        /// </summary>
        public EventSignalAttribute()
        {
        }
    }
}
