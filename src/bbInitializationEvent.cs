/// <summary>
/// Defines an event that can be responded to upon initialization.
/// </summary>
public enum bbInitializationEvent
{
    /// <summary>
    /// Respond to a call Awake().
    /// </summary>
    Awake,

    /// <summary>
    /// Respond to a call to Start().
    /// </summary>
    Start,

    /// <summary>
    /// Respond to a call to OnEnable().
    /// </summary>
    OnEnable,

    /// <summary>
    /// Ignore the initialization call (only trigger manually).
    /// </summary>
    None
}
