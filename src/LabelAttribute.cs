using UnityEngine;

/// <summary>
/// Replaces a field's inspector label and tooltip. Editor display only.
/// </summary>
public class LabelAttribute : PropertyAttribute
{
	public readonly string label;
	public readonly string tooltip;

	public LabelAttribute(string label, string tooltip)
	{
		this.label = label;
		this.tooltip = tooltip;
	}
}
