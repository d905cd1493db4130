/// <summary>
/// Categories an unlock can apply to, spaced by hundreds, with None as -1.
/// </summary>
public enum Unlockable
{
    None = -1,

    Sprite = 0,

    Theme = 100,
}
