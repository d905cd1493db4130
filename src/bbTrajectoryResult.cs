/// <summary>
/// Describes the result of a trajectory calculation.
/// </summary>
public enum bbTrajectoryResult
{
    /// <summary>
    /// The arc did not make it to the target.
    /// </summary>
    TooClose = -1,

    /// <summary>
    /// The arc hit its target.
    /// </summary>
    Hit = 0,

    /// <summary>
    /// The arc overshot the target.
    /// </summary>
    TooFar = 1
}
