/// <summary>
/// Gesture Types detectable by the input system
/// </summary>
public enum BBGestureType
{
    /// <summary>
    /// None comes first, so it is the default value, 0.
    /// </summary>
    None, Down, Up, Swipe, DragStart, DragUpdate, DragHold, DragEnd, Hold, Move, Tap
}
