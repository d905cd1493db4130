/*
 * KnockEnd forwards the call to the assigned cottage's EndKnock method.
 */
using UnityEngine;

public class DoorKnockEnd : MonoBehaviour 
{
	[SerializeField]
	private HexCottage _cottage;
	[SerializeField]
	private Transform _axis;
	
	public void KnockEnd()
	{
		_cottage.EndKnock();
	}
}
