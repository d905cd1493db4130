/// <summary>
/// Types of colours for decals
/// </summary>
public enum BBDecalColourOperation
{
    /// <summary>
    /// UserColour is 0, so a zero-initialized field means UserColour.
    /// </summary>
    UserColour,
    ReceiverColour,
    UserColourXReceiverColour
}
