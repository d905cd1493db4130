using UnityEngine;


[AddComponentMenu("A Day in the Woods/GameLogic")]
[RequireComponent(typeof(Camera))]
public class GameLogic : MonoBehaviour
{
    /// <summary>
    /// Default camera angles in degrees: bearing 270 and declination 60.
    /// </summary>
    public float bearingAngle = 270f;
    public float declinationAngle = 60f;

	// Use this for initialization
    void Start()
    {
	}

    // Update is called once per frame
    void Update()
    {
    }
}
