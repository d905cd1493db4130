using UnityEngine;

/// <summary>
/// Inspector heading with an optional note shown above a field. Editor display only.
/// </summary>
public class InspectorNoteAttribute : PropertyAttribute
{
	public readonly string header;
	public readonly string note;

	public InspectorNoteAttribute(string header)
	{
		this.header = header;
	}

	public InspectorNoteAttribute(string header, string note)
	{
		this.header = header;
		this.note = note;
	}
}
