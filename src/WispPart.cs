/// <summary>
/// Wisp part choices, with None as the zero value.
/// </summary>
public enum WispPart
{
    None,
    WispWing,
    WispFlare,
    WispTrail
}
