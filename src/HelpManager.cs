/*
 * Shows speech bubbles for a list of help entries at fixed world positions. Each frame it hides
 * every manager's bubbles while there is no arena, help is visible, or a replay runs. Otherwise,
 * when the arena's move count changes, it closes its own bubbles and opens those due now. An entry
 * is due when its move equals the count, or, for proximity entries, when a tile of its type lies
 * near its position.
 */
using UnityEngine;

using System;

public class HelpManager : MonoBehaviour
{
    [Serializable]
    public class HelpString
    {
        public Vector3      position;
        public bool         showTail = true;
        [NonSerialized]
        public GameObject   gameObject;
        public bool         useProximity;
        /// <summary>
        /// Move count at which the bubble opens. It is ignored when useProximity is set.
        /// </summary>
        public int          move;

        /// <summary>
        /// ProximateTo compares this with each arena tile's tileType.
        /// </summary>
        public string       tileType;
        public string       textStringId;

        public Color        bubbleColor;
        public bool         topTail;

        public float        justifyTail;

        /// <summary>
        /// Live bubble. SpawnBubble's close callback resets it to null, and a non-null value blocks
        /// a second spawn.
        /// </summary>
        public Bubble       bubble;

        public HelpString()
        {
            bubbleColor = Color.white;
            showTail = true;
        }

        public string    text { get { return GameLocalization.GetString(textStringId); } }
    }

    public HelpString[]     helpStrings;

    int                     lastMove;
    HelpString              down;

    static public void HideAll()
    {
        HelpManager[] managers = (HelpManager[])FindObjectsOfType(typeof(HelpManager));

        foreach (HelpManager manager in managers)
        {
            manager.BubbleHide();
        }
    }

    static public void ShowAll()
    {
        HelpManager[] managers = (HelpManager[])FindObjectsOfType(typeof(HelpManager));

        foreach (HelpManager manager in managers)
        {
            manager.BubbleShow();
        }
    }

    void DestroySigns(GameObject sign)
    {
        Destroy(sign);
    }

    void OnDrawGizmos()
    {
        if (helpStrings == null)
            return;

        Gizmos.color = Color.yellow;
        for (int i = 0; i < helpStrings.Length; i++)
        {
            Gizmos.DrawRay(helpStrings[i].position, Vector3.up);
        }
    }

    // Use this for initialization
    void Start()
    {
        // -1 matches no move count, so the first Update with a visible arena shows the bubbles for
        // the current move.
        lastMove = -1;
    }

    // Update is called once per frame
    void Update()
    {
        if (Arena.Instance == null || GameController.Instance.HelpVisible > 0 || Arena.Instance.Replaying)
        {
            // Hides the bubbles of every manager in the scene, not just this one.
            HideAll();
            return;
        }

        int move = Arena.Instance.Moves;
        if (move != lastMove)
        {
            BubbleHide();
            BubbleShow();
            lastMove = move;
        }
    }

    void BubbleHide()
    {
        if (helpStrings == null)
            return;

        for (int i = 0; i < helpStrings.Length; i++)
        {
            if(helpStrings[i].bubble != null)
            {
                helpStrings[i].bubble.Close();
            }
        }
    }

    void BubbleShow()
    {
        if (helpStrings == null)
            return;

        int move        = Arena.Instance.Moves;
        for(int i = 0; i < helpStrings.Length; i++)
        {
            if (helpStrings[i].move == move && !helpStrings[i].useProximity)
            {
                SpawnBubble(i);
            }
            else if(helpStrings[i].useProximity && ProximateTo(i))
            {
                SpawnBubble(i);
            }
        }
    }

    bool ProximateTo(int index)
    {
        HelpString help = helpStrings[index];
        float blockDistanceSq;
        Vector3 flattedVec = new Vector3(1, 0, 1);

        foreach (HexTile block in Arena.Instance.Tiles)
        {
            if (block != null && block.tileType == help.tileType)
            {
                // Scaling by (1,0,1) drops height. Example: a tile at (1,5,1) and an entry at the
                // origin give 1 + 1 = 2, which is under 2.5, so it counts. The limit is about 1.58
                // units.
                blockDistanceSq = Vector3.Scale(block.transform.position - help.position, flattedVec).sqrMagnitude;
                if(blockDistanceSq < 2.5f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    void SpawnBubble(int index)
    {
        if (helpStrings[index].bubble == null)
        {
            // The tail mode passed is 0 without a tail, 2 for a top tail and 1 otherwise.
            helpStrings[index].bubble = BubbleController.Instance.ShowBubble(GameLocalization.GetString(
                    helpStrings[index].textStringId),
                    helpStrings[index].position,
                    helpStrings[index].bubbleColor,
                    helpStrings[index].showTail? (helpStrings[index].topTail? 2 : 1) : 0,
                    helpStrings[index].justifyTail,
                    () =>
                    {
                        helpStrings[index].bubble = null;
                    });

            helpStrings[index].bubble.clickToClose = true;
        }
    }
}
