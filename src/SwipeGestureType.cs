/// <summary>
/// Swipe outcomes, with negative values for raw touch down and up.
/// </summary>
public enum SwipeGestureType
{
    TouchDown = -2,
    TouchUp = -1,

    Tap = 0,
    SwipeUp,
    SwipeDown,
    SwipeLeft,
    SwipeRight
}
