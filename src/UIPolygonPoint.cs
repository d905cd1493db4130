using UnityEngine;

/// <summary>
/// ui polygon modification class that can be set on a specific vertex.
/// </summary>
[System.Serializable]
public struct UIPolygonPoint
{
    /// <summary>
    /// Being a struct, editing a copy leaves the stored point unchanged.
    /// </summary>
    public Vector2 position;
    public Vector2 offset;
}
