using System;
using UnityEngine;

/// <summary>
/// Trigger ancestors.
/// Embed in a child with Collider.isTrigger = true; forwards trigger events as messages to the parent.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/GameObject/Trigger Ancestors")]
public class TriggerAncestors : MonoBehaviour
{
	/// <summary>
	/// When set, this object's own collider is sent instead of the other collider.
	/// </summary>
	public bool sendThis;
	public GameObject parent;

	public String triggerEnter = "OnDecendantTriggerEnter";
	public String triggerExit = "OnDecendantTriggerExit";
	public String triggerStay = "OnDecendantTriggerStay";

	/// <summary>
	/// Start this instance.
	/// Called by Unity.
	/// </summary>
	private void Start()
	{
		// With no parent there is nothing to forward to, so the component turns itself off.
		if(transform.parent == null)
		{
			enabled = false;
			return;
		}

		// An explicitly assigned receiver is kept; otherwise the direct parent is used.
		if(parent == null)
		{
			parent = transform.parent.gameObject;
		}
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerEnter(Collider other)
	{
		// An empty name turns off forwarding for this event. A missing receiver method is ignored.
		if(!String.IsNullOrEmpty(triggerEnter))
		{
			parent.SendMessage(triggerEnter, sendThis ? GetComponent<Collider>() : other, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerExit(Collider other)
	{
		if(!String.IsNullOrEmpty(triggerExit))
		{
			parent.SendMessage(triggerExit, sendThis ? GetComponent<Collider>() : other, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Raises the trigger stay event.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerStay(Collider other)
	{
		if(!String.IsNullOrEmpty(triggerStay))
		{
			parent.SendMessage(triggerStay, sendThis ? GetComponent<Collider>() : other, SendMessageOptions.DontRequireReceiver);
		}
	}
}
