/// <summary>
/// Interface to describe classes that can use information gathered by a VerletStaticRope
/// </summary>
public interface IVerletDependant
{
    /// <summary>
    /// Update the implementing class with information from the given VerletStaticRope
    /// </summary>
    /// <param name="rope">Rope to get informmtion from</param>
    void UpdateVerlet(VerletStaticRope rope);

    /// <summary>
    /// Called after all required bakes have completed. 
    /// </summary>
    /// <returns>Is this instance to be removed after bakes have completed</returns>
    bool RemoveAfterBake();
}
