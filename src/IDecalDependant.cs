using UnityEngine;

/// <summary>
/// Interface for classes that need to update if the parent BBDecal is stale
/// </summary>
public interface IDecalDependant
{
    /// <summary>
    /// Called when OnUpdate() is called on the parent BBDecal
    /// </summary>
    void OnDecalUpdated();
}
