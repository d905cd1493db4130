/*
 * Gives each listed MeshFilter a randomly chosen shared mesh whenever the component is enabled or
 * a MessageSetSeason arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomMesh : MonoBehaviour {
	public List<MeshFilter> filters;
	public List<Mesh> sharedMeshes;

	void Reset()
	{
		filters = new List<MeshFilter> (GetComponentsInChildren<MeshFilter> (true));
	}

	void OnEnable () {
        Messenger.AddListener<MessageSetSeason>(HandleSeason);

		ApplyRandomMesh ();
	}

	void OnDisable()
	{
		Messenger.RemoveListener<MessageSetSeason> (HandleSeason);
	}

	void HandleSeason(MessageSetSeason message)
	{
		ApplyRandomMesh ();
	}

	void ApplyRandomMesh()
	{
		foreach (MeshFilter f in filters)
		{
			// The integer Random.Range excludes the upper bound, so every index from 0 to Count -
			// 1 can be picked.
			f.sharedMesh = sharedMeshes[Random.Range(0, sharedMeshes.Count)];
		}
	}
}
