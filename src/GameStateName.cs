/// <summary>
/// The names of game states.
/// </summary>
public enum GameStateName
{
    /// <summary>
    /// None is -1, so a zero-initialized field holds Start, not None.
    /// </summary>
    None = -1,
    Start = 0,
    MainMenu = 1,
    LevelSelect = 2,
    Play = 3,
    Debrief = 4,
    Options = 5,
    Customize = 6,
    Language = 7
}
