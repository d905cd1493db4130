/// <summary>
/// Enum for specifying an action to perform when a CameraFader awakes for the first time
/// </summary>
public enum CameraFadeAction
{
    /// <summary>
    /// No action will be done on Awake.
    /// </summary>
    None,

    /// <summary>
    /// On Awake, say "Fade in with Fade color".
    /// </summary>
    FadeInOnAwake,
    
    /// <summary>
    /// On Awake, say "Fade out to Fade color".
    /// </summary>
    FadeOutOnAwake,
    
    /// <summary>
    /// On Awake say "Fade in with full color"
    /// </summary>
    BlockOnAwake,

    /// <summary>
    /// Control comes from within code. (Fading doesn't happen via OnGUI(). See OnGUI)
    /// </summary>
    Managed
}
