/*
 * Intro screen: any key fires the Skip trigger, and EndIntro loads the next scene.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
	public Animator animator = null;

	void Update()
	{
		if (Input.anyKeyDown)
		{
			animator.SetTrigger("Skip"); 
		}
	}

	public void EndIntro()
	{
		// The language picker shows only when localization exists and the preference is unset or
		// 0.
		if (GameLocalization.LocalizationAvailable() && PlayerPrefs.GetInt("DontShowLanguagePicker", 0) == 0)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("languagePicker");
		}
		else
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("mainLevelLoad");
		}
	}
}
