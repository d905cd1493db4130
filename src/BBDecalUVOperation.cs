/// <summary>
/// Types of UV map for decals
/// </summary>
public enum BBDecalUVOperation
{
    /// <summary>
    /// Generated is 0, the default value for an unset field.
    /// </summary>
    Generated,
    UseReceiverUV1,
    UseReceiverUV2
}
