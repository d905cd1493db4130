/*
 * Generates random noise samples shaped by a power and a gain.
 */
using UnityEngine;

public class AudioGenerator : MonoBehaviour
{
	System.Random random;

	[SerializeField]
	float _gain = 5;

	[SerializeField]
	double _power = 2;
	
	// Use this for initialization
	void Awake()
	{
		random = new System.Random();
	}
	
	void OnAudioFilterRead(float[] data, int channels)
	{
		for(int i = 0; i < data.Length; i++)
		{
			double val = random.NextDouble() * 2 - 1;
			// With the default power of 2, -0.5 becomes 0.25, so every output lands in [0, gain].
			val = System.Math.Pow(val, _power);
			data[i] = (float)val * _gain;
		}	
	}
}
