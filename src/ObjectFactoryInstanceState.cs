/// <summary>
/// The enum describing different states in which instances of an ObjectFactory could be in.
/// </summary>
public enum ObjectFactoryInstanceState
{
    /// <summary>
    /// Unmanaged is 0, so an unset state reads as Unmanaged.
    /// </summary>
    Unmanaged,
    Pooled,
    Spawned,
    Fetched
}
