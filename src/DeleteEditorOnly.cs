/*
 * At Start, destroys every object tagged EditorOnly that is active at that moment.
 */
using UnityEngine;





public class DeleteEditorOnly : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("EditorOnly");
		for (int i = 0, imax = gameObjects.Length; i < imax; ++i)
		{
			Destroy(gameObjects[i]);
		}
	}
}
