/*
 * Test keys: T plays the assigned clip at the main camera, and Y plays the button-down sound
 * through SoundFactory.
 */
using UnityEngine;

public class audioTest : MonoBehaviour 
{
	public AudioClip clip;

	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyUp(KeyCode.T))
		{
			AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
		}

		if(Input.GetKeyUp(KeyCode.Y))
		{
			SoundFactory.Prefetch("sfxButtonDown").Play();
		}
	}
}
