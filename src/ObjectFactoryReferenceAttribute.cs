using UnityEngine;

/// <summary>
/// Marks a string field as the name of an ObjectFactory prototype.
/// </summary>
public class ObjectFactoryReferenceAttribute : PropertyAttribute
{
}
