/*
 * Holds a serialized stage; the setter clamps, so assigning 5 stores 3.
 */
using UnityEngine;

public class BatterySaver : MonoBehaviour 
{

    [Range(0, 3)]
    [SerializeField]
    private int _stage = 1;

    public int Stage {
        get
        {
            return _stage;
        }
        set
        {
            _stage = Mathf.Clamp(value, 0, 3);
        }
    }
}
