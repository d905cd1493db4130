/*
 * Resets the Light on this object to defaultValue, then applies only the first entry whose seasons
 * list contains the season. A season that is in no list keeps the default.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SeasonValueLight
{
	public List<Arena.Season> seasons;
	public Color color;
	public float intensity;

	public void Execute(Light light)
	{
		light.color     = color;
		light.intensity = intensity;
	}

}

public class SeasonLight : MonoBehaviour, ISeasonable
{
	public SeasonValueLight   defaultValue;
	public List<SeasonValueLight> seasonValues;


	public void SetSeason(Arena.Season season)
	{
		defaultValue.Execute(GetComponent<Light>());
		foreach (var seasonValue in seasonValues)
		{
			if (seasonValue.seasons.Contains(season))
			{
				seasonValue.Execute(GetComponent<Light>());
				break;
			}
		}
	}
}
