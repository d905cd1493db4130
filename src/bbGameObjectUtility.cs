using UnityEngine;

/// <summary>
/// GameObject helpers: message posting and the bbDestructMode actions.
/// </summary>
public static class bbGameObjectUtility
{
	/// <summary>
	/// Sends message with no argument the way delivery names. None sends nothing.
	/// </summary>
	public static void PostMessage(GameObject gameObject, bbMessageDelivery delivery, string message)
	{
		switch (delivery)
		{
		case bbMessageDelivery.BroadcastMessage:
			gameObject.BroadcastMessage(message);
			break;
		case bbMessageDelivery.SendMessage:
			gameObject.SendMessage(message);
			break;
		case bbMessageDelivery.SendMessageUpwards:
			gameObject.SendMessageUpwards(message);
			break;
		}
	}

	/// <summary>
	/// Sends message with parameter as its argument the way delivery names. None sends nothing.
	/// </summary>
	public static void PostMessage(GameObject gameObject, bbMessageDelivery delivery, string message, object parameter)
	{
		switch (delivery)
		{
		case bbMessageDelivery.BroadcastMessage:
			gameObject.BroadcastMessage(message, parameter);
			break;
		case bbMessageDelivery.SendMessage:
			gameObject.SendMessage(message, parameter);
			break;
		case bbMessageDelivery.SendMessageUpwards:
			gameObject.SendMessageUpwards(message, parameter);
			break;
		}
	}

	/// <summary>
	/// Destroys or disables the component or its gameObject as mode says.
	/// </summary>
	public static void Destruct(Component component, bbDestructMode mode)
	{
		switch (mode)
		{
		case bbDestructMode.DestroyBehaviour:
			Object.Destroy(component);
			break;
		case bbDestructMode.DestroyGameObject:
			Object.Destroy(component.gameObject);
			break;
		case bbDestructMode.DisableBehaviour:
			if (component is Behaviour)
			{
				((Behaviour)component).enabled = false;
			}
			break;
		case bbDestructMode.DisableGameObject:
			component.gameObject.SetActive(false);
			break;
		case bbDestructMode.DisableGameObjectRecursive:
			foreach (Transform child in component.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.SetActive(false);
			}
			break;
		}
	}

	/// <summary>
	/// Calls every method named message on the gameObject's scripts with argument; a missing
	/// receiver is not an error.
	/// </summary>
	public static void Send(this GameObject gameObject, string message, object argument)
	{
		gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
	}
}
