/// <summary>
/// The way to generate a segment's normal.
/// </summary>
public enum SegmentNormal
{
    /// <summary>
    /// The normal is generated such that the quad will face the camera.
    /// </summary>
    CameraDirection,
    /// <summary>
    /// The normal is generated as the transform's forward direction.
    /// </summary>
    Local,
    /// <summary>
    /// The normal is generated as the world's forward direction.
    /// </summary>
    World
}
