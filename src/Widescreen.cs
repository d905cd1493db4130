using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Widescreen : MonoBehaviour
{
	/// <summary>
	/// Registry of live instances; entries are added on enable and never removed.
	/// </summary>
	public static List<Widescreen> widescreens { get; protected set; }

	public static bool Wide
	{
		get
		{
			return PlayerPrefs.GetInt("widescreen", 0) > 0;
		}
		set
		{
			// Stored as 1 or 0; any positive stored value reads as wide.
			PlayerPrefs.SetInt("widescreen", value ? 1 : 0);
			// Throws if set before any Widescreen has been enabled, since the list is still null.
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
		if (!widescreens.Contains(this))
		{
			widescreens.Add(this);
		}
		Validate();
	}

	private void Validate()
	{
	}
}
