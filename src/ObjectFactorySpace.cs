/// <summary>
/// The space to use for a spawned object instance.
/// </summary>
public enum ObjectFactorySpace
{
    /// <summary>
    /// None is 0, the value of a zero-initialized field.
    /// </summary>
    None = 0,
    World = 1,
    Local = 2
}
