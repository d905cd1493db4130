/// <summary>
/// The number control types of the Particle Source.
/// </summary>
public enum ParticleSourceNumberControlType
{
    /// <summary>
    /// Mirrors ParticleSourceColorControlType, with Curve in place of Gradient.
    /// </summary>
    Constant,
    RandomBetweenConstants,
    Curve,
    RandomBetweenCurves
}
