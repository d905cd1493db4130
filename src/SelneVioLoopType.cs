/// <summary>
/// Enum describing the loop behaviour of a SelneVioAnimation.
/// </summary>
public enum SelneVioLoopType
{
    /// <summary>
    /// Plays the SelneVioAnimation once
    /// </summary>
    RunOnce,

    /// <summary>
    /// Loops the animation from start to end and from end to start
    /// </summary>
    Loop,

    /// <summary>
    /// Loops the animation from start to end and plays it in reverse from end to start
    /// </summary>
    PingPong
}
