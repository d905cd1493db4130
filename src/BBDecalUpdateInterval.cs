/// <summary>
/// Enum describing when a decal's mesh will be generated
/// </summary>
public enum BBDecalUpdateInterval
{
    /// <summary>
    /// Generate on start
    /// </summary>
    OnStart,
    /// <summary>
    /// Generate whenever stale
    /// </summary>
    OnUpdate,
    /// <summary>
    /// Generate whenever GeneratedMesh is called
    /// </summary>
    OnSpawn = 255
}
