/// <summary>
/// Describes a method in which a bbComponent could be destroyed.
/// </summary>
public enum bbDestructMode
{
    /// <summary>
    /// Destroy this bbComponent.
    /// </summary>
    DestroyBehaviour,

    /// <summary>
    /// Destroy the bbComponent's gameObject.
    /// </summary>
    DestroyGameObject,

    /// <summary>
    /// Disable this bbComponent.
    /// </summary>
    DisableBehaviour,

    /// <summary>
    /// Disable this bbComponent's gameObject.
    /// </summary>
    DisableGameObject,

    /// <summary>
    /// Disable this bbComponent's gameObject and all of the gameObject's children recursively.
    /// </summary>
    DisableGameObjectRecursive,

    /// <summary>
    /// Take no action.
    /// </summary>
    None
}
