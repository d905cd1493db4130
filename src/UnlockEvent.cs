/// <summary>
/// InitiallyUnlocked is 0, so an unset event means unlocked from the start.
/// </summary>
public enum UnlockEvent
{
    /// <summary>
    /// This was initially unlocked, no event needed
    /// </summary>
    InitiallyUnlocked,
    /// <summary>
    /// Unlocked when a specified number of stars has been achieved
    /// </summary>
    StarCount,
    /// <summary>
    /// Unlock on a specific date
    /// </summary>
    Date,
    /// <summary>
    /// Unlocked upon in-app purchase
    /// </summary>
    IAP,
}
