using UnityEngine;

/// <summary>
/// Interface for classes that need to filter a gesture on the screen.
/// </summary>
public interface IGestureFilter
{
    /// <summary>
    /// Filter the given screen position
    /// </summary>
    /// <param name="screenPosition">The screen position to filter</param>
    /// <returns>True if the point is valid, false otherwise</returns>
    bool Filter(Vector3 screenPosition);
}
