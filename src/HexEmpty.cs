/*
 * Makes an empty tile the wisp's target: StartTile points the wisp at its graphic in game mode,
 * and Snap moves the wisp there at once. Recycled returns the wisp to menu mode only if it was
 * still aiming at this tile. TestAdjacentEmpty checks argTile against every neighbour except
 * argTile itself.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Empty")]
public class HexEmpty : HexTile {
    public override void StartTile()
    {
        base.StartTile();
        Wisp.instance.tileTarget = graphic.transform;
        Wisp.instance.SetState(WispSignals.gameSignal);
    }

    public bool TestAdjacentEmpty(HexTile argTile)
    {
        bool valid = true;
        foreach (HexTile t in _adjacent)
        {
            if (t == argTile)
                continue;

            // Any failing pair makes the result false; with no other neighbours it stays true.
            if (!HexTile.TestAdjacentTiles(t, argTile))
                valid = false;
        }

        return valid;
    }

    public void Snap()
    {
        Wisp.instance.SnapToTarget();
    }

    public override void Recycled()
    {
        if (Wisp.instance != null && Wisp.instance.target != null && graphic != null)
        {
            if (Wisp.instance.target == graphic.transform)
            {
                Wisp.instance.SetState(WispSignals.menuSignal);
            }
        }

    }
}
