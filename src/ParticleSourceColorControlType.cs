/// <summary>
/// The color control types of the ParticleSource.
/// </summary>
public enum ParticleSourceColorControlType
{
    /// <summary>
    /// Constant is 0, so it is the default for an unset field.
    /// </summary>
    Constant,
    RandomBetweenConstants,
    Gradient,
    RandomBetweenGradients
}
