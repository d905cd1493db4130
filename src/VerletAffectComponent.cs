/// <summary>
/// Enum defining components of a Verlet simulation
/// </summary>
public enum VerletAffectComponent
{
    /// <summary>
    /// Bit-flag values: Both (3) equals Points (1) | Joints (2).
    /// </summary>
    Points = 1,
    Joints = 2,
    Both = 3,
}
