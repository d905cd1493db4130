/*
 * Runs a splash sequence as one coroutine. It fades the fader from black to clear, then holds for
 * holdTime while an optional animation plays stretched to fit. It then fades back to black and
 * loads either the next build index or nextLevel by name.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour 
{

	public float fadeInTime  = 1f;
	public float holdTime    = 4f;
	public float fadeOutTime = 1f;

	public bool  canSkipHold;
	public bool  incrementLevel;
	public string nextLevel = string.Empty;

	public Animation animationObject;
	public string    animationName;

	public Renderer fader;

	bool skip;

	System.Collections.IEnumerator Start()
	{
		if (animationObject != null)
		{
			// The clip is held on its first frame until the hold begins.
			animationObject[animationName].speed = 0;
			animationObject[animationName].enabled = true;
			animationObject[animationName].time = 0;
			animationObject[animationName].weight = 1;
		}

		fader.enabled = true;

		float phase = 0;
		while (phase < 1)
		{
			fader.material.color = Color.Lerp(Color.black, Color.clear, phase);
			phase += Time.deltaTime / fadeInTime;
			yield return null;
		}
		fader.enabled = false;
		
		phase = holdTime;

		if (animationObject != null)
			animationObject[animationName].speed = animationObject[animationName].length / holdTime;
		
		while (phase > 0)
		{
			phase -= Time.deltaTime;

			yield return null;

			// The skip flag is read after the yield. Update sets it only while a key is held and
			// canSkipHold is true.
			if (skip)	
				break;
		}

		phase = 0;
		fader.enabled = true;
		while (phase < 1)
		{
			fader.material.color = Color.Lerp(Color.clear, Color.black, phase);
			phase += Time.deltaTime / fadeOutTime;
			yield return null;
		}
		// Forced to black because the last lerp inside the loop used a phase just below 1.
		fader.material.color = Color.black;
		
		
		if (incrementLevel)
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + 1);
		else
			UnityEngine.SceneManagement.SceneManager.LoadScene(nextLevel);
	}

	void Update()
	{
		skip = Input.anyKey && canSkipHold;
	}

}
