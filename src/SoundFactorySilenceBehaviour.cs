/// <summary>
/// The silence behaviour to use when a listener is out of distance to of the sound.
/// </summary>
public enum SoundFactorySilenceBehaviour
{
    /// <summary>
    /// None is 0, the default value for an unset field.
    /// </summary>
    None,
    Pause,
    Stop,
    Destroy
}
