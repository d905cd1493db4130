/// <summary>
/// Options for which meshes can be target decals on Start()
/// </summary>
public enum BBDecalFindTargetMeshes
{
    /// <summary>
    /// Target meshes cannot be changed. Only used when retrieved as enum from BBDecal
    /// </summary>
    Locked = -1,
    /// <summary>
    /// Do not find target meshes on Start() (Required: Manually call FindTargetMeshes())
    /// </summary>
    Off,
    /// <summary>
    /// Add target meshes in addition to manually added meshes
    /// </summary>
    FindOnStartAdditive,
    /// <summary>
    /// Override manually added meshes with automatically found meshes
    /// </summary>
    FindOnStartReplace
}
