using UnityEngine;

/// <summary>
/// Wrapper for message sent based on changed season.  Default target is the object that contains this script
/// </summary>

public class SeasonMessenger : MonoBehaviour 
{
	public GameObject target;
	public string function = "OnSetSeason";

	void OnDisable()
	{
		Messenger.RemoveListener<MessageSetSeason>(HandleSetSeason);
	}

	void OnEnable()
	{
		Messenger.AddListener<MessageSetSeason>(HandleSetSeason);
	}

	/// <summary>
	/// Target falls back to this object on the first message and keeps that value afterwards. The
	/// season is passed as the message argument.
	/// </summary>
	void HandleSetSeason(MessageSetSeason message)
	{
		if (target == null) 
		{
			target = gameObject;
		}

		if (!string.IsNullOrEmpty(function)) 
		{
			target.SendMessage(function, message.arenaSeason);
		}
	}
}
