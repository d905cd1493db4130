/// <summary>
/// The different possible types of controlling a SoundFactorySource's volume or pitch.
/// </summary>
public enum SoundFactoryControlType
{
    Constant,
    RandomBetweenConstants,
    Curve,
    RandomBetweenCurves,
    /// <summary>
    /// None is last (4), not 0, so an unset field means Constant.
    /// </summary>
    None
}
