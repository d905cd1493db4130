/// <summary>
/// How to map a segment.
/// </summary>
public enum SegmentUVMapping
{
    /// <summary>
    /// Each extruded face is mapped the same (the original face is stretched over the whole surface).
    /// </summary>
    FollowMapping,
    /// <summary>
    /// All faces are mapped relative to the world origin.
    /// </summary>
    AbsolutePlanarMapping,
    /// <summary>
    /// All faces are mapped relative to the original face origin.
    /// </summary>
    RelativePlanarMapping
}
