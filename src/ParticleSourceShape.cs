/// <summary>
/// The shape types of a particle source.
/// </summary>
public enum ParticleSourceShape
{
    /// <summary>
    /// Sphere is 0, so an unset shape field means Sphere.
    /// </summary>
    Sphere,
    Hemisphere,
    Cone,
    Box
}
