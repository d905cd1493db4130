using UnityEngine;

/// <summary>
/// Holds an origin transform and a sound name chosen in the Inspector.
/// </summary>
public class SoundTest : MonoBehaviour
{
	public Transform origin;

	[SoundPrototype]
	public string   sound;

	// Use this for initialization
	void Start ()
	{

	}

	
	// Update is called once per frame
	void Update ()
	{

	}
}
