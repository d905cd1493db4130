using UnityEngine;

/// <summary>
/// Shows a bool field as a toggle with one label for true and one for false. Editor display only.
/// </summary>
public class NamedToggleAttribute : PropertyAttribute
{
	public readonly string trueLabel;
	public readonly string falseLabel;

	public NamedToggleAttribute(string trueLabel, string falseLabel)
	{
		this.trueLabel = trueLabel;
		this.falseLabel = falseLabel;
	}
}
