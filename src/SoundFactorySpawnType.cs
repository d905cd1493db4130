/// <summary>
/// The SpawnType an sound can be spawned.
/// </summary>
public enum SoundFactorySpawnType
{
    /// <summary>
    /// None is 0, so an unset spawn type field holds None.
    /// </summary>
    None,
    OnEnable,
    OnAwake,
    OnStart,
    OnSpawn
}
