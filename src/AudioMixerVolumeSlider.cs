/*
 * Binds a UI slider to an audio mixer parameter: on enable it restores the saved value, applies
 * it, then sends each change to both the mixer and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class AudioMixerVolumeSlider : MonoBehaviour 
{
	[SerializeField]
	Slider _slider;

	[SerializeField]
	float _minRange = -80;

	[SerializeField]
	float _maxRange;

	[SerializeField]
	float _default;

	[SerializeField]
	AudioMixer _audioMixer;

	[SerializeField]
	string _parameter = string.Empty;

	void OnEnable () 
	{
		// Validate runs first so the slider is found and its range is set before the saved value
		// is assigned, since a Slider clamps its value to min and max.
		Validate();
		_slider.value = PlayerPrefs.GetFloat(_parameter, _default);
		SetLinearVolume(_slider.value);
		_slider.onValueChanged.AddListener(SlideVolume);
	}

	void OnDisable()
	{
		_slider.onValueChanged.RemoveListener(SlideVolume);
	}
	
	void SlideVolume(float value)
	{
		SetLinearVolume(value);
		PlayerPrefs.SetFloat(_parameter, value);
	}

	void Validate()
	{
		if(_slider == null)
			_slider = GetComponent<Slider>();

		_slider.minValue = _minRange;
		_slider.maxValue = _maxRange;
	}

	void SetLinearVolume(float volume)
	{
		_audioMixer.SetFloat(_parameter, RetroMath.VolumeToDB(volume));
	}
}
