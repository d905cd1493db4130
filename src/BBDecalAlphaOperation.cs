/// <summary>
/// Enum: The different ways to output 
/// to alpha channel of the decal channel.
/// </summary>
public enum BBDecalAlphaOperation
{
    /// <summary>
    /// Values are implicit ordinals 0 to 3, so inserting a member shifts those after it.
    /// </summary>
    None,
    UseDepth,
    UseNormal,
    UseDepthAndNormal
}
