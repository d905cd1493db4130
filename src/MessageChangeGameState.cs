/*
 * Message carrying a requested game state; constructing it sends it immediately.
 */
using UnityEngine;

public class MessageChangeGameState : Message
{
	public GameStateName state;

	public MessageChangeGameState(GameStateName state){	this.state = state;	SendMessage();	}
	
	public static MessageChangeGameState Send(GameStateName state)	{ return new MessageChangeGameState(state);	}
}
