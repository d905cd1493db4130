/// <summary>
/// The type of a prespawned object.
/// </summary>
public enum ObjectFactoryPrespawnType
{
    /// <summary>
    /// A pooled prespawned object. It will be registered as a ready-to-use/pooled object.
    /// </summary>
    Pool,

    /// <summary>
    /// A live prespawned object. It will be registered as a currently spawned object.
    /// </summary>
    Live,

    /// <summary>
    /// An initialized prespawned object. Use this object type only for setting up certain values of the prespawned object.
    /// </summary>
    Initialize
}
