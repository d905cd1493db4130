/*
 * Profiles is the ProfileController for Profile, reached through Profiles.Instance, supplying the
 * LevelSet and removing its object when the application quits.
 */
#pragma warning disable 219, 414
using UnityEngine;


public class Profiles : ProfileController<Profiles, Profile>
{
	[SerializeField]
	private LevelSet _levelSet;

    public LevelSet levels { get { return _levelSet; } }

    protected override void Awake()
    {
        base.Awake();

        gameObject.hideFlags = HideFlags.DontSaveInEditor;       
    }

    private void OnApplicationQuit()
    {
        Destroy(gameObject); 
    }
}
