/*
 * Payload-free message sent on construction; Send creates and returns it.
 */
using UnityEngine;

public class MessageInputLocked : Message 
{
	public MessageInputLocked() { SendMessage(); }

	public static MessageInputLocked Send()	{ return new MessageInputLocked();	}
}
