using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named sound: its clips, played in turn, and its volume and pitch controls.
/// </summary>
[Serializable]
public class SoundFactoryPrototype
{
	[Serializable]
	public class Control
	{
		public SoundFactoryControlType controlType;
		public AnimationCurve minCurve;
		public AnimationCurve maxCurve;
		public float minValue = 1f;
		public float maxValue = 1f;

		/// <summary>
		/// time is the clip's progress from 0 to 1; random is picked once per play, so a random
		/// value holds for the whole sound. None leaves the value at 1.
		/// </summary>
		public float Evaluate(float time, float random)
		{
			switch (controlType)
			{
				case SoundFactoryControlType.Constant: return minValue;
				case SoundFactoryControlType.RandomBetweenConstants: return Mathf.Lerp(minValue, maxValue, random);
				case SoundFactoryControlType.Curve: return minCurve.Evaluate(time);
				case SoundFactoryControlType.RandomBetweenCurves: return Mathf.Lerp(minCurve.Evaluate(time), maxCurve.Evaluate(time), random);
				default: return 1f;
			}
		}
	}

	public string name;
	public List<AudioClip> clips = new List<AudioClip>();
	public Control volume = new Control();
	public Control pitch = new Control();

	private int _cycle;

	/// <summary>
	/// Each play takes the next clip, wrapping at the end; null when there are none.
	/// </summary>
	public AudioClip NextClip()
	{
		if (clips.Count == 0)
		{
			return null;
		}
		return clips[_cycle++ % clips.Count];
	}

	public void ResetCycle()
	{
		_cycle = 0;
	}
}
