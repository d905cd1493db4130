/*
 * Runs the girl tile. Each resolve collects adjacent Collectable tiles by message and checks every
 * neighbour with ValidTileAdjacency. Only when she was the last tile moved does the cottage logic
 * run. If she reaches the cottage with every flower collected, the knock and game over start once.
 * Otherwise she plays the no-flowers sound when she arrives and shows the reminder only once per
 * level.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Girl")]
public class HexGirl : HexTile {
	bool _nearCottage;
	bool flowerMessageShown;
	bool levelEnd;

	bool nearCottage {
		get {return _nearCottage; }
		set { _nearCottage = value;}
	}	

	public override void ResolveTileAdjacencies()
	{
        HexCottage cottage = null;
        bool success = true;
		bool wasNearCottage = nearCottage;
		
		foreach(HexTile tile in _adjacent)
		{
			// Collecting happens before the validity check and whatever tile moved last.
			if((tile.flags & Collectable) > 0)
				tile.SendMessage("Collect", SendMessageOptions.DontRequireReceiver);
		}
		
		foreach(HexTile tile in _adjacent)
		{			
			success = success && ValidTileAdjacency(tile);
			if(tile.type == "Cottage")
				cottage = (HexCottage)tile;
		}

        if (HexTile.lastMovedTile == this)
        {
            if (cottage == null) {
                nearCottage = false;
            } else {				
				nearCottage = true;
			}
	
            if (cottage != null && success)
            {
				// levelEnd stops GameOverStart from repeating on later resolves until StartTile
				// resets it.
				if(Arena.Instance.Flowers == Arena.Instance.FlowersCollectedCount && !levelEnd) {
					levelEnd = true;
					cottage.StartKnock(this);
					Arena.Instance.GameOverStart();
				} else if (nearCottage && !wasNearCottage) {
					SoundFactory.Prefetch("sfxGirlAtHouseNoFlowers").Play();

					if(!flowerMessageShown) {
						GameController.Instance.statePlay.ShowMustCollectFlowers(true);
						flowerMessageShown = true;
					}
				}
            }

        }
	}
	
    public override void StartTile()
    {		
        base.StartTile();
		flowerMessageShown = false;
		nearCottage = false;
		levelEnd = false;
    }
	
	public override bool ValidTileAdjacency(HexTile argTile) {
		// A BlockGirl tile is allowed once it is disabled, for example a distracted beast.
		if((argTile.flags & BlockGirl) == 0 || argTile.disabled) {
			return true;
		}
		return false;
	}
	
}
