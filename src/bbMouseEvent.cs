/// <summary>
/// The different handling events for Unity's mouse event functions. 
/// To use these events the bbObject needs to be attached to a Collider. (OnMouseDown, OnMouseDrag, OnMouseEnter, OnMouseExit, OnMouseOver, OnMouseUp).
/// </summary>
/// <description>
/// OnMouseDown	---> Called when the mouse is pressed over the Collider and raycasted ray intersects the Collider.
/// OnMouseDrag	---> As the mouse is moved over a Collider it raycasts along the ray position where the mouse is moved and calls OnMouseDrag.
/// OnMouseEnter ---> Called when the mouse enters the Collider.
/// OnMouseExit ---> Called when the mouse is not any longer over the Collider.
/// OnMouseOver	---> Called every frame while the mouse is over the Collider.
/// OnMouseUp --->	Called when the user has released the mouse button.
/// </description>
public enum bbMouseEvent
{
    /// <summary>
    /// Called when the mouse is pressed over the Collider and raycasted ray intersects the Collider.
    /// </summary>
    OnMouseDown,

    /// <summary>
    /// As the mouse is moved over a Collider it raycasts along the ray position where the mouse is moved and calls OnMouseDrag.
    /// </summary>
    OnMouseDrag,

    /// <summary>
    /// Called when the mouse enters the Collider.
    /// </summary>
    OnMouseEnter,

    /// <summary>
    /// Called when the mouse is not any longer over the Collider.
    /// </summary>
    OnMouseExit,

    /// <summary>
    /// Called every frame while the mouse is over the Collider.
    /// </summary>
    OnMouseOver,

    /// <summary>
    /// Called when the user has released the mouse button.
    /// </summary>
    OnMouseUp,

    /// <summary>
    /// Ignore the mouse events.
    /// </summary>
    None
}
