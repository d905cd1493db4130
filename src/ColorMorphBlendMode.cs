/// <summary>
/// The blend mode to use for the changed colours
/// </summary>
public enum ColorMorphBlendMode
{
    /// <summary>
    /// Add is 0, so a zero-initialized field means Add, not Multiply.
    /// </summary>
    Add = 0,
    Multiply = 100
}
