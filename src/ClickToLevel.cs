/*
 * Fades the screen to black and loads the named scene after a key press. Key presses count only
 * once delay seconds have passed, and only when autoTransition is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class ClickToLevel : MonoBehaviour {

	public Texture2D	fadeTex;		// Black texture used for level transition fading
	public bool			autoTransition;	

	private bool allowSkip;
	private float fadeOpacity;
	
	public float delay = 2f;
	public string levelName = string.Empty;


	
	/// <summary>
	/// Unity runs this as a coroutine; keys are ignored until the delay ends.
	/// </summary>
	private IEnumerator Start()
	{
		allowSkip = false;
		yield return new WaitForSeconds(delay);
		allowSkip = true;
	}
	
	
	private IEnumerator StartLevelTransition()
	{

		if(!allowSkip)
		{
			yield break;
		}

		// Cleared so that further key presses don't start a second transition.
		allowSkip = false;

		fadeOpacity = 0f;

		while(true)
		{
			// Rises by deltaTime/1.5 each frame, so a full fade takes about 1.5 seconds.
			fadeOpacity = Mathf.MoveTowards(fadeOpacity, 1, Time.deltaTime / 1.5f);
			
			yield return null;
			if(Mathf.Approximately(fadeOpacity, 1f))
			{
				break;
			}
			
		}
		
		// Waits until the scene can be loaded before switching to it.
		while(!Application.CanStreamedLevelBeLoaded(levelName))
			yield return null;

		SceneManager.LoadScene(levelName);
	}

	void OnGUI()
	{
		// Black times the opacity keeps the RGB at zero and sets alpha to fadeOpacity.
		GUI.color = Color.black * fadeOpacity;
		GUI.DrawTexture(new Rect(-10,-10,Screen.width+20,Screen.height+20), fadeTex, ScaleMode.StretchToFill);
	}


	void Update()
	{
		if(allowSkip && Input.anyKeyDown)
        {
			if(autoTransition)
            {
				StartCoroutine(StartLevelTransition());
			}       
        }
    }
}
