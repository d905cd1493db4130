/*
 * Message with a lost flag; constructing it logs a warning, then sends it.
 */
using UnityEngine;

public class MessageLostBerry : Message
{
	public bool lost;
	
	public MessageLostBerry(bool lost){	this.lost = lost;	Debug.LogWarning("Berry Lost");	SendMessage();	}
	
	public static MessageLostBerry Send(bool lost)	{ return new MessageLostBerry(lost);	}
}
