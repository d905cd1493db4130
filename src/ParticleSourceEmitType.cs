/// <summary>
/// The emission type of an object shape.
/// </summary>
public enum ParticleSourceEmitType
{
    /// <summary>
    /// Base is 0, the value an unset field takes.
    /// </summary>
    Base,
    BaseShell,
    Volume,
    VolumeShell
}
