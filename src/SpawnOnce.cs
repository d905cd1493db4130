using UnityEngine;
using System.Collections;

/// <summary>
/// Spawn a GameObject.
/// Original is a prefab but any GameObject can be used. Even a GameObject in the scene.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/GameObject/SpawnOnce")]
public class SpawnOnce : MonoBehaviour
{
	/// <summary>
	/// Any GameObject can be spawned, including one in the scene.
	/// </summary>
	public GameObject	origional;			// gameObject to spawn
	public float		delay;				// how long to wait before spawn
	public float		delayVarience;		// random delay variation
	
	private bool spawned = false;
	
	#region Public Interface
	
	/// <summary>
	/// What to do post spawn.
	/// </summary>
	public bbDestructMode destructMode = bbDestructMode.DestroyGameObject;
	
	#endregion Public Interface
	
	/// <summary>
	/// Spawn once, directly or from coroutine WaitAndSpawn
	/// </summary>
	public void Spawn()
	{
		// Every call after the first is ignored, including calls made while the delayed spawn is
		// still waiting.
		if(spawned)
			return;
		
		if(origional == null)
			return;
		
		
		// if no delay, do instance, destruct and return from here
		if(delay == 0 && delayVarience == 0)
		{
			spawned = true;
			Instantiate(origional, transform.position, transform.rotation);
			
			bbGameObjectUtility.Destruct(this,destructMode);
			
			return;
		}
		
		// The delay is drawn from delay ± variance. It can be zero or negative, and then the spawn
		// happens on the next frame. Position and rotation are taken now, not when the spawn
		// happens.
		StartCoroutine(WaitAndSpawn(delay + Random.Range(-delayVarience, delayVarience), transform.position, transform.rotation));
		
		spawned = true;
	}
	
	/// <summary>
	/// Waits and spawns
	/// </summary>
	/// <returns>
	/// The and spawn.
	/// </returns>
	/// <param name='argDelay'>
	/// Arg delay.
	/// </param>
	/// <param name='argPosition'>
	/// Arg position.
	/// </param>
	/// <param name='argRotation'>
	/// Arg rotation.
	/// </param>
	private IEnumerator WaitAndSpawn(float argDelay, Vector3 argPosition, Quaternion argRotation)
	{
		// wait for delay
		yield return new WaitForSeconds(argDelay);
		
		// instance it
		Instantiate(origional, argPosition, argRotation);
		
		// destroy this object or just the SpawOnce component
		bbGameObjectUtility.Destruct(this,destructMode);
	}
	
	/// <summary>
	/// Unity Event
	/// Gizmos will be drawn only at design time and not at run time.
	/// </summary>
	private void OnDrawGizmos()
	{
		// draw an icon at spawn location
		Gizmos.color = Color.red;
		// The matrix is set first so the shapes below follow the object's position, rotation and
		// scale.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube( Vector3.up * 0.5f, Vector3.one );

		// draw a visual clue for the direction of spawn location
		Gizmos.color = new Color(0.5f, 0.0f, 0.0f );
		Gizmos.DrawRay( Vector3.up * 0.5f, Vector3.forward );
		// The two short rays form an arrow head at the tip of the forward ray.
		Gizmos.DrawRay( Vector3.up * 0.5f + Vector3.forward, (Vector3.back + Vector3.right*0.5f)*0.25f );
		Gizmos.DrawRay( Vector3.up * 0.5f + Vector3.forward, (Vector3.back + Vector3.left*0.5f)*0.25f );
		Gizmos.DrawSphere( Vector3.zero, 0.125f );
	}

	/// <summary>
	/// Unity Event
	/// Gizmos will be drawn only at design time and not at run time.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		// draw an icon at spawn location
		Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube( Vector3.up * 0.5f, Vector3.one );
	}

}
