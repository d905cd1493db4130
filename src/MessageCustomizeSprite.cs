/*
 * Payload-free message that is sent as soon as it is constructed.
 */
using UnityEngine;

public class MessageCustomizeSprite : Message 
{
	public MessageCustomizeSprite() { SendMessage(); }

	public static MessageCustomizeSprite Send()	{ return new MessageCustomizeSprite();	}
}
