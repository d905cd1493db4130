/*
 * Payload-free message sent on construction; Send creates and returns it.
 */
using UnityEngine;

public class MessageInputUnlocked : Message 
{
	public MessageInputUnlocked() { SendMessage(); }

	public static MessageInputUnlocked Send()	{ return new MessageInputUnlocked();	}
}
