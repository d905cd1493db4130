using UnityEngine;
using UnityEngine.EventSystems;

namespace ZalmeLio
{
		/// <summary>
		/// Convenience class to send an EventSignal when the attached GameObject is clicked
		/// </summary>
	public class EventSignalBroadcast : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// Signal to be broadcast.
		/// </summary>
		[EventSignal]
		[SerializeField] private int _signal;

		/// <summary>
		/// The argument which is sent as an event arg.
		/// </summary>
		[SerializeField] private string _eventArg = string.Empty;

		/// <summary>
		/// Exposed access to the event argument.
		/// </summary>
		public string eventArg 
		{ 
			get { return _eventArg; }
			set { _eventArg = value; }
		}

		/// <summary>
		/// Start the MonoBehaviour.
		/// </summary>
		void Start ()
		{
		}

		/// <summary>
		/// Broadcast the local signal.
		/// </summary>
		public void Broadcast()
		{
			// A disabled component still receives method calls, so the check stops it
			// broadcasting.
			if(enabled)
			{
				// Signal 0 is the reserved None, so an unset field logs an error instead of
				// posting.
				if(_signal == 0)
				{
					Debug.LogError(string.Format("{0} attempted to post an undefined signal.", name));
				}
				else
				{
					// Goes to every started Hsm, not to one in particular.
					Hsm.Broadcast(_signal, _eventArg);
				}
			}
		}

		//
		// The following event trappers are additional to the IPointerClickHandler interface - 
		// Declaring OnPointerClick provides a bridge between uGUI and the added legacy Unity implementation.
		//

		/// <summary>
		/// Raises the OnClick event.
		/// </summary>
		void OnClick()
		{
			Broadcast();
		}

		//
		// Here for compatibility with both uGUI and original Unity input handlers
		//

		/// <summary>
		/// Raises the pointer click event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerClick(PointerEventData eventData)
		{
			// The pointer handler, the legacy click and the mouse-up can all fire for one click
			// when several input systems are in use.
			Broadcast();
		}

		/// <summary>
		/// Raises the mouse up as button event.
		/// </summary>
		void OnMouseUpAsButton()
		{
			Broadcast();
		}
	}
}
