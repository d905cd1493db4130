/*
 * Message with a level number; constructing it logs a warning, then sends it.
 */
using UnityEngine;

public class MessageStartLevel : Message
{
	public int level;
	
	public MessageStartLevel(int level){ this.level = level; Debug.LogWarning("Start Level");	SendMessage();	}
	
	public static MessageStartLevel Send(int level)	{ return new MessageStartLevel(level); }
}
