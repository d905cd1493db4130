/*
 * Shows Arena.TotalStars in both text meshes on enable. UpdateAllCounters refreshes every active
 * counter in the loaded scenes.
 */
using UnityEngine;

public class StarCounter : MonoBehaviour
{
	public TextMesh stars;
	public TextMesh starsShadow;


	public static void UpdateAllCounters()
	{
		var counters = FindObjectsOfType(typeof(StarCounter)) as StarCounter[];
		foreach (var counter in counters)
		{
			counter.UpdateValue();
		}
	}


	void OnEnable()
	{
		UpdateValue();
	}

	void UpdateValue()
	{
		stars.text = starsShadow.text = Arena.TotalStars.ToString();
	}
}
