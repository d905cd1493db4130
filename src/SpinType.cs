/// <summary>
/// The SpinType spin behaviour
/// </summary>
public enum SpinType
{
    /// <summary>
    /// Spin in a relative direction to the quad normal
    /// </summary>
    Accumulative,

    /// <summary>
    /// Spin around a fixed axis
    /// </summary>
    Absolute
}
