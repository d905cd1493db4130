/*
 * Message carrying a game state, sent as soon as it is constructed.
 */
using UnityEngine;

public class MessageGameState : Message
{
	public GameStateName state;

	public MessageGameState(GameStateName state){	this.state = state;	SendMessage();	}
	
	public static MessageGameState Send(GameStateName state)	{ return new MessageGameState(state);	}
}
