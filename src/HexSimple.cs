/*
 * Plain tile that applies the Summer ground texture as soon as it wakes.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Simple")]
public class HexSimple : HexTile
{
	public override void Awake()
	{
		base.Awake();

		SetSeason( Arena.Season.Summer );
	}
}
