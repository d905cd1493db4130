using UnityEngine;

/// <summary>
///     Script used for animating the basket game ending sequence.
/// </summary>
public class BasketAnimator : MonoBehaviour
{
    /// <summary>
    ///     The basket's up close camera.
    /// </summary>
    public Camera basketCamera;
    
    /// <summary>
    ///     The basket camera's game animator.
    /// </summary>
    public Animator cameraAnimator;

    /// <summary>
    ///     ReceiverEvent that is triggered when fade event is faded out.
    /// </summary>
    public OnFadedEvent onFadedEvent;

    /// <summary>
    ///     Change the camera position to up close camera and play the zoom clip.
    /// </summary>
    public void GoCloseUp()
    {
        // Without an animator the level-end sound is skipped too, so sound and camera move either
        // both play or neither does.
        if (cameraAnimator)
        {
            SoundFactory.Prefetch("sfxLevelEnd").Play();
            // The animator must define a "MoveCamera" trigger; an unknown name only logs a warning
            // and the camera stays put.
            cameraAnimator.SetTrigger("MoveCamera");
        }
    }

    public void FadeOut()
    {
    }

    /// <summary>
    /// Serializable so listeners can be wired to this event in the inspector.
    /// </summary>
    [System.Serializable]
    public class OnFadedEvent : UnityEngine.Events.UnityEvent
    {
    }
}
