/*
 * Turns its GameObject on or off for a season. It first applies defaultEnabled, then any matching
 * entry in seasonValues overrides it; when a season appears more than once, the last match wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeasonClient : MonoBehaviour, ISeasonable {

    public List<SeasonHandler.SeasonValueBoolean> seasonValues;

    public bool defaultEnabled = false;

    public void SetSeason(Arena.Season season) {
        this.gameObject.SetActive(this.defaultEnabled);
        
        if (this.seasonValues !=null) 
        {
            foreach (SeasonHandler.SeasonValueBoolean current in this.seasonValues)
            {
                if (current.season == season)
                {
                    this.gameObject.SetActive(current.enabled);
                }
            }
        }
    }
}
