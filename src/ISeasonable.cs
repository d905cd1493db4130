/*
 * Contract for objects that adjust themselves to a given arena season.
 */
using UnityEngine;

public interface ISeasonable
{
    void SetSeason(Arena.Season season);
}
