/*
 * Shows one object of the array at a time. Start makes every rigidbody under each object
 * kinematic, sends StartTile, hides all objects and shows the first. Each Space release shows the
 * next object, wrapping around, and sends it IdleAnimations.
 */
using UnityEngine;


public class CycleObjects : MonoBehaviour {
	public GameObject[] objects;
	
	void Start () {
		foreach(GameObject obj in objects) {
			Rigidbody[] bodies = obj.GetComponentsInChildren<Rigidbody>();
			foreach (Rigidbody bod in bodies)
			{
				bod.isKinematic = true;
			}
			obj.SendMessage( "StartTile", SendMessageOptions.DontRequireReceiver );
			obj.SetActive( false );
		}

		objects[0].SetActive( true );
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyUp( KeyCode.Space ) ) {
			int current = 0;
			for( int i = 0; i < objects.Length; ++i ) {
				if( objects[i].activeInHierarchy )
					current = i;
				objects[i].SetActive( false );
			}
			
			current = (current + 1) % ( objects.Length );
			objects[current].SetActive( true );
			objects[current].SendMessage("IdleAnimations", SendMessageOptions.DontRequireReceiver);
		}
	}
}
