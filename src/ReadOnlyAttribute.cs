using UnityEngine;

/// <summary>
/// Shows a field in the inspector without letting it be edited. Editor display only.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
