/*
 * Stores a widescreen flag in PlayerPrefs, where any positive value reads as true, and keeps a
 * static list of enabled instances. Setting Wide saves 1 or 0 and calls Validate on every listed
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Widescreen : MonoBehaviour
{
	/// <summary>
	/// Registry of live instances; entries are added on enable and removed on destroy.
	/// </summary>
	public static List<Widescreen> widescreens { get; protected set; } = new List<Widescreen>();

	public static bool Wide
	{
		get
		{
			return PlayerPrefs.GetInt("widescreen", 0) > 0;
		}
		set
		{
			PlayerPrefs.SetInt("widescreen", value ? 1 : 0);
			foreach (Widescreen widescreen in widescreens)
			{
				widescreen.Validate();
			}
		}
	}

	private void OnEnable()
	{
		if (widescreens == null)
		{
			widescreens = new List<Widescreen>();
		}
		// Contains prevents duplicates when an instance is enabled again.
		if (!widescreens.Contains(this))
		{
			widescreens.Add(this);
		}
		Validate();
	}

	private void OnDestroy()
	{
		widescreens.Remove(this);
	}

	private void Validate()
	{
	}
}
