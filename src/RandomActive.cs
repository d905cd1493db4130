/*
 * Shows a random subset of the listed objects each time the component is enabled or a
 * MessageSetSeason arrives. Reset fills the list from direct children and sets maxActive to their
 * count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RandomActive : MonoBehaviour {
	public List<GameObject> gameObjects;
	public int minActive;
	public int maxActive;

	void Reset()
	{
		gameObjects = new List<GameObject>();
		foreach(Transform c in transform)
		{
			gameObjects.Add(c.gameObject);
		}
		maxActive = gameObjects.Count;
	}

	void OnEnable () {
        Messenger.AddListener<MessageSetSeason>(HandleSeason);

		ApplyRandomActive ();
	}

	void OnDisable()
	{
		Messenger.RemoveListener<MessageSetSeason> (HandleSeason);
	}

	void HandleSeason(MessageSetSeason message)
	{
		ApplyRandomActive ();
	}

	void ApplyRandomActive()
	{
		foreach(GameObject g in gameObjects)
		{
			g.SetActive(false);
		}

		List<GameObject> sortedList = new List<GameObject>(gameObjects.ToArray());
		sortedList = sortedList.OrderBy(x => Random.value).ToList();

		// The integer Random.Range excludes its upper bound, so +1 makes maxActive reachable; e.g.
		// min 1 and max 3 gives 1, 2 or 3.
		int activeCount = Random.Range (minActive, maxActive + 1);
		if (activeCount == 0)
			return;

		for(int i = 0; i < activeCount; ++i)
		{
			sortedList[i].SetActive(true);
		}
	}
}
