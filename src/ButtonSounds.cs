/*
 * Plays a named sound for pointer enter, exit, down, up and click on a UI Selectable, with one
 * string field per event. Each handler skips a null or empty name; otherwise it fetches the sound
 * through SoundFactory.Prefetch and plays it at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unity adds a Selectable to the object if none is there when this component is added.
/// </summary>
[RequireComponent(typeof(Selectable))]
public class ButtonSounds : MonoBehaviour, IPointerUpHandler,IPointerDownHandler,IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {

    [SoundPrototype]
    public string overSound = "sfxButtonOver";
    [SoundPrototype]
    public string outSound = string.Empty;
    [SoundPrototype]
    public string clickSound = "sfxButtonDown";
    [SoundPrototype]
    public string pressSound = string.Empty;
    [SoundPrototype]
    public string releaseSound = string.Empty;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(clickSound))
            SoundFactory.Prefetch(clickSound).Play();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(overSound))
            SoundFactory.Prefetch(overSound).Play();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(outSound))
            SoundFactory.Prefetch(outSound).Play();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(releaseSound))
            SoundFactory.Prefetch(releaseSound).Play();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(pressSound))
            SoundFactory.Prefetch(pressSound).Play();
    }
}
