/*
 * At Start, each configured channel pushes its saved volume to its mixer parameter, seeding
 * PlayerPrefs with the default on first run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
	[System.Serializable]
	public class AudioChannel
	{
		public AudioMixer audioMixer;
		public string parameter = string.Empty;
		public float defaultValue;

		public void Update()
		{
			if(!PlayerPrefs.HasKey(parameter))
			{
				PlayerPrefs.SetFloat(parameter, defaultValue);
			}

			// The mixer parameter name doubles as the PlayerPrefs key, and the stored value is
			// linear volume, converted to decibels before it reaches the mixer.
			SetLinearVolume(PlayerPrefs.GetFloat(parameter, defaultValue));
		}

		void SetLinearVolume(float volume)
		{
			audioMixer.SetFloat(parameter, RetroMath.VolumeToDB(volume));
		}
	}

	[SerializeField]
	List<AudioChannel> channels = new List<AudioChannel>();

	void Start()
	{
		channels.ForEach(c => c.Update());
	}
}
