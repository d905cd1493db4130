/// <summary>
/// The enum describing different states in which instances of a SoundFactory could be in.
/// </summary>
public enum SoundFactoryInstanceState
{
    /// <summary>
    /// Unknown is -1, so a zero-initialized state reads as Stopped.
    /// </summary>
    Unknown = -1,
    Stopped = 0,
    Playing = 1,
    Paused = 2
}
