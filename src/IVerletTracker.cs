/// <summary>
/// Contract for objects updated from a VerletStructure that report whether to be removed after
/// baking.
/// </summary>
public interface IVerletTracker
{
    void UpdateVerlet(VerletStructure verlet);

    bool RemoveAfterBake();
}
