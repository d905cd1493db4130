// Stand-in for Unity's Gradient, GradientColorKey and GradientAlphaKey (UnityEngine), for running the game headless.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color color, float time)
		{
			this.color = color;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	// A new gradient is opaque white, as in Unity; keys are expected in time order.
	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		/// <summary>
		/// Keeps the given arrays themselves, so later changes to them alter this gradient; Unity
		/// copies the keys when they are set and hands out copies when they are read.
		/// </summary>
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = colorKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n - 1 && time > colorKeys[i + 1].time)
				{
					i++;
				}
				GradientColorKey a = colorKeys[i];
				GradientColorKey b = colorKeys[Math.Min(i + 1, n - 1)];
				c = Color.Lerp(a.color, b.color, b.time > a.time ? (time - a.time) / (b.time - a.time) : 0f);
			}
			n = alphaKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n - 1 && time > alphaKeys[i + 1].time)
				{
					i++;
				}
				GradientAlphaKey a = alphaKeys[i];
				GradientAlphaKey b = alphaKeys[Math.Min(i + 1, n - 1)];
				c.a = Mathf.Lerp(a.alpha, b.alpha, b.time > a.time ? (time - a.time) / (b.time - a.time) : 0f);
			}
			return c;
		}
	}
}
