/// <summary>
/// Interface for classes whose meshes can be baked.
/// </summary>
public interface IMeshBakable
{
    /// <summary>
    /// Called when a bake is requested; returns the handles of the meshes to bake.
    /// </summary>
    BBMeshBakeHandle[] OnBake();

    /// <summary>
    /// Called with the baked meshes once baking has completed.
    /// </summary>
    void OnBaked(BBMeshBakeHandle[] bakedMeshes);

    /// <summary>
    /// Called when the baked meshes are released.
    /// </summary>
    void OnRelease();
}
