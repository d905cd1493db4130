/*
 * Woodcutter tile that rejects BlockWoodcutter neighbours and removes adjacent removable obstacles
 * after jumping.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Woodcutter")]
public class HexWoodCutter : HexTile
{
	/// <summary>
	/// Sends RemoveObstacle by name to neighbours flagged both Fixed and RemovableObstacle.
	/// </summary>
	public override void ResolveTileAdjacencies()
	{
		foreach( HexTile tile in _adjacent )
		{
			if( ( tile.flags & Fixed ) > 0u && ( tile.flags & RemovableObstacle ) > 0u )
			{
				tile.SendMessage( "RemoveObstacle", SendMessageOptions.DontRequireReceiver );		
			}
		}
	}

	public override bool ValidTileAdjacency( HexTile argTile )
	{
		// Disabled tiles never block; a blocking one nudges both tiles.
		if( ( argTile.flags & HexTile.BlockWoodcutter ) == 0u || argTile.disabled )
		{
			return true;
		}

		Nudge();
		argTile.Nudge();

		return false;
	}
}
