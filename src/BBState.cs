/*
 * Base class for the states that BBStateMachineBehaviour runs. Every hook is an empty virtual, so
 * a subclass overrides only the events it needs. ToString gives the concrete type name, which
 * shows up in the machine's debug logs.
 */
using UnityEngine;


[System.Serializable]
public class BBState
{
	public override string ToString ()
	{
		return GetType().Name;
	}

	public virtual void Enter()
	{} 

	public virtual void Exit()
	{} 

	public virtual void FixedUpdate()
	{} 

	public virtual void Update()
	{} 

	public virtual void OnAnimatorIK(int layer)
	{}

	
	#region Trigger Events

	public virtual void OnTriggerEnter(Collider other)
	{}
	
	public virtual void OnTriggerExit(Collider other)
	{}
	
	public virtual void OnTriggerStay(Collider other)
	{}
	

	#endregion

	#region Collision Events

	public virtual void OnCollisionEnter(Collision collision)
	{}
	
	public virtual void OnCollisionExit(Collision collision)
	{}
	
	public virtual void OnCollisionStay(Collision collision)
	{}
	
	#endregion
}
