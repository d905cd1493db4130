using System;
using UnityEngine;

/// <summary>
/// Interpolation helpers that do not clamp t, so eased values past 0..1 (back, elastic, curves)
/// overshoot as the tween intends.
/// </summary>
public static class RetroMath
{
	public static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}

	public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
	{
		return a + (b - a) * t;
	}

	public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return a + (b - a) * t;
	}

	public static Color Lerp(Color a, Color b, float t)
	{
		return a + (b - a) * t;
	}

	/// <summary>
	/// Blends along the shorter arc and renormalises.
	/// </summary>
	public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
	{
		float s = Quaternion.Dot(a, b) < 0f ? -t : t;
		Quaternion q = new Quaternion(a.x * (1f - t) + b.x * s, a.y * (1f - t) + b.y * s, a.z * (1f - t) + b.z * s, a.w * (1f - t) + b.w * s);
		float m = Mathf.Sqrt(Quaternion.Dot(q, q));
		return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
	}

	/// <summary>
	/// Each Euler component turns the short way round, e.g. 350 to 10 goes through 0.
	/// </summary>
	public static Vector3 LerpAngle(Vector3 a, Vector3 b, float t)
	{
		return a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z)) * t;
	}

	/// <summary>
	/// Wraps an index into 0..length-1, negative values included (-1 gives length-1).
	/// </summary>
	public static int Repeat(int value, int length)
	{
		return (value % length + length) % length;
	}

	/// <summary>
	/// Linear volume 0..1 to decibels, floored at the mixer's -80 dB (silence).
	/// </summary>
	public static float VolumeToDB(float volume)
	{
		return Mathf.Max(-80f, 20f * (float)Math.Log10(Mathf.Max(volume, 0f)));
	}
}
