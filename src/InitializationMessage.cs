using System;
using UnityEngine;

/// <summary>
/// Initialization message.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/GameObject/InitializationMessage")]
public class InitializationMessage : MonoBehaviour
{
	/// <summary>
	/// Chooses which Unity callback posts the message. The component then destroys itself, so the
	/// message is posted at most once.
	/// </summary>
	public bbInitializationEvent initialization = bbInitializationEvent.Start;
	public bbMessageDelivery delivery;
	public string message;
	public string messageParameter;

	/// <summary>
	/// Add a new component of type InitializationMessage to gameObject and configure it.
	/// </summary>
	/// <param name='argGameObject'>
	/// gameObject to add component to.
	/// </param>
	/// <param name='argInitialization'>
	/// Initialization.
	/// Use Awake, Start, or Enabled.
	/// </param>
	/// <param name='argDelivery'>
	/// Delivery.
	/// Send message by SendMessage, BroadcastMessage, or SendMessageUpwards.
	/// </param>
	/// <param name='argMessage'>
	/// Message.
	/// </param>
	public static void Add(GameObject argGameObject, bbInitializationEvent argInitialization, bbMessageDelivery argDelivery, string argMessage)
	{
		// Call the other version of Add() with null for messageParameter.
		Add( argGameObject, argInitialization, argDelivery, argMessage, null );
	}

	/// <summary>
	/// Add a new component of type InitializationMessage to gameObject and configure it.
	/// </summary>
	/// <param name='argGameObject'>
	/// gameObject to add component to.
	/// </param>
	/// <param name='argInitialization'>
	/// Initialization.
	/// Use Awake, Start, or Enabled.
	/// </param>
	/// <param name='argDelivery'>
	/// Delivery.
	/// Send message by SendMessage, BroadcastMessage, or SendMessageUpwards.
	/// </param>
	/// <param name='argMessage'>
	/// Message.
	/// </param>
	/// <param name='argMessageParameter'>
	/// Message parameter.
	/// </param>
	public static void Add(GameObject argGameObject, bbInitializationEvent argInitialization, bbMessageDelivery argDelivery, string argMessage, string argMessageParameter)
	{
		// The fields are set only after AddComponent returns. On an active object Awake and
		// OnEnable have already run by then, so an Awake or OnEnable choice posts here.
		InitializationMessage component ;
		
		component = argGameObject.AddComponent<InitializationMessage>();
		component.initialization = argInitialization;
		component.delivery = argDelivery;
		component.message = argMessage;
		component.messageParameter = argMessageParameter;
		if( (argInitialization == bbInitializationEvent.Awake || argInitialization == bbInitializationEvent.OnEnable) && argGameObject.activeInHierarchy )
		{
			component.PostMessage();
		}
	}

	/// <summary>
	/// Posts the message.
	/// </summary>
	public void PostMessage()
	{
		// Throws when the message is null. An empty message or a delivery of None posts nothing
		// but still removes the component.
		if( delivery != bbMessageDelivery.None && message.Length > 0 )
		{
			// A parameter is passed only when it is non-empty, so an empty string calls the
			// receiver with no argument.
			if( !String.IsNullOrEmpty(messageParameter) )
			{
				bbGameObjectUtility.PostMessage(gameObject, delivery, message, messageParameter);
			}
			else
			{
				bbGameObjectUtility.PostMessage(gameObject, delivery, message);
			}
		}
		
		// Destroy removes the component at the end of the frame, so one post per instance is the
		// rule.
		Destroy(this);
	}

	/// <summary>
	/// Awake this instance.
	/// Called by Unity.
	/// </summary>
	private void Awake()
	{
		if( initialization == bbInitializationEvent.Awake )
		{
			PostMessage();
		}
	}

	/// <summary>
	/// Start this instance.
	/// Called by Unity.
	/// </summary>
	private void Start()
	{
		if( initialization == bbInitializationEvent.Start )
		{
			PostMessage();
		}
	}

	/// <summary>
	/// Raises the enable event.
	/// Called by Unity.
	/// </summary>
	private void OnEnable()
	{
		if( initialization == bbInitializationEvent.OnEnable )
		{
			PostMessage();
		}
	}
}
