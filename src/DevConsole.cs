/*
 * In-game developer console: a key toggles a canvas holding an input field and a text log.
 * Commands live in a static dictionary keyed by lowercased, trimmed names. ExecuteCommand looks a
 * command up and runs it only if it is not flagged Cheat or cheats are on. The returned text goes
 * into a length-bounded buffer. Start registers the built-in commands, including toggles for the
 * static cheat flag and for mirroring Unity log messages into the console.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class DevConsole : MonoBehaviour
{
    /// <summary>
    /// The values are bits, so flags can be combined with OR and tested with ConsoleCommandSet.Is.
    /// </summary>
    public enum CommandFlags
    {
        None = 0,
        Cheat = 1 << 0,
    }

    [Serializable]
    public class ConsoleOpenCallback : UnityEvent<bool> { }

    /// <summary>
    /// Commands take no arguments; the string they return is written to the console.
    /// </summary>
    public delegate string ConsoleCommand();

    /// <summary>
    /// Static, so every console shares it; Start resets it to false.
    /// </summary>
    public static bool cheats { get { return _cheats; } }
    private static bool _cheats = false;

    [InspectorNote("References","")]
    [SerializeField] private Canvas _canvas;
    [SerializeField] private InputField _consoleInput;
    [SerializeField] private Text _consoleOutput;
    /// <summary>
    /// Past this many characters, the oldest lines are dropped from the buffer.
    /// </summary>
    [SerializeField] private int _maxConsoleBufferLength = 1024;
    [SerializeField] private KeyCode _consoleToggle = KeyCode.BackQuote;
    [InspectorNote("Color","")]
    [FormerlySerializedAs("_textFields")]
    [SerializeField] private List<Graphic> _foregrounds;
    [FormerlySerializedAs("_textColor")]
    [SerializeField] private Color _foregroundColor = Color.clear;
    [SerializeField] private List<Graphic> _backgrounds;
    [SerializeField] private Color _backgroundColor = Color.clear;
    [InspectorNote("Events","")]
    [SerializeField] private ConsoleOpenCallback consoleOpenCallback;

    private string _consoleBuffer = string.Empty;
    private bool _takeFocus = false;
    private bool _consoleLogging = false;

    #region Command Functions

    private string ActivateCheats()
    {
        _cheats = true;
        return "Cheats <color=red><b>on</b></color>";
    }

    private string DeactivateCheats()
    {
        _cheats = false;
        return "Cheats <color=red><b>off</b></color>";
    }

    /// <summary>
    /// Unlocks indices 0 to 59 and marks 0 to 58 completed, so the last level is unlocked but not
    /// completed.
    /// </summary>
    private string UnlockAllLevels()
    {
        if(!_cheats)
            return "Cheats disabled: Can't unlock levels";

        for(int i = 0; i < 60; ++i)
        {
            ProfileController<Profiles, Profile>.CurrentProfile.UnlockLevel(i);
            if(i < 59)
                ProfileController<Profiles, Profile>.CurrentProfile.LevelCompleted(i);
        }

        return "Everything unlocked";
    }

    private string UnlockAllStars()
    {
        if(!_cheats)
            return "Cheats disabled: Can't unlock everything";

        for(int i = 0; i < 60; ++i)
        {
            // Keys are two-digit strings, "00" to "59", each set to 3.
            ProfileController<Profiles, Profile>.CurrentProfile.stars.MetricSet( i.ToString("00"), 3 );
        }

        return "Everything unlocked";
    }

    #endregion

    #region Static

    /// <summary>
    /// Stays null until the first RegisterCommand, and ExecuteCommand does nothing while it is
    /// null. Being static, registrations outlive any one console.
    /// </summary>
    private static Dictionary<string, ConsoleCommandSet> consoleCommands = null;

    public static void RegisterCommand(string commandName, ConsoleCommand command, CommandFlags flags)
    {
        if(consoleCommands == null)
            consoleCommands = new Dictionary<string, ConsoleCommandSet>();

        // Names are normalised with ToLower().Trim(), so " List" and "list" share one key;
        // registering a name again replaces its entry.
        if(consoleCommands.ContainsKey(commandName.ToLower().Trim())) // Allow overwriting of keys if necessary
            consoleCommands[commandName.ToLower().Trim()] = new ConsoleCommandSet (command, flags);
        else
            consoleCommands.Add(commandName.ToLower().Trim(), new ConsoleCommandSet (command, flags));
    }

    public class ConsoleCommandSet {
        public ConsoleCommand command;
        public CommandFlags flags;

        public ConsoleCommandSet(ConsoleCommand command, CommandFlags flags) {
            this.flags = flags;
            this.command = command;
        }

        /// <summary>
        /// True when any bit of flag is set; testing CommandFlags.None always gives false.
        /// </summary>
        public bool Is(CommandFlags flag) {
            return (this.flags & flag) > 0;
        }
    }

    #endregion

    string ListCommands()
    {
        List<string> commands = new List<string>();

        foreach(KeyValuePair<string, ConsoleCommandSet> s in consoleCommands)
        {
            commands.Add(s.Key);
        }

        // Names are sorted with string.CompareTo and joined one per line.
        commands.Sort((a, b) => a.CompareTo(b));

        return string.Join("\n", commands.ToArray());
    }

    #region Getter/Setters

    public Color foregroundColor
    {
        get { return _foregroundColor; }
        set
        {
            _foregroundColor = value;
            _foregrounds.ForEach(t => t.color = _foregroundColor);
        }
    }

    public Color backgroundColor
    {
        get { return _backgroundColor; }
        set
        {
            _backgroundColor = value;
            _backgrounds.ForEach(b => b.color = _backgroundColor);
        }
    }

    /// <summary>
    /// Setting this also invokes consoleOpenCallback with the new state, and focuses the input when
    /// opening.
    /// </summary>
    private bool showConsole
    {
        get { return _canvas.enabled; }
        set
        {
            _canvas.enabled = value;

            if(consoleOpenCallback != null)
                consoleOpenCallback.Invoke(value);

            if(value) Focus();
        }
    }

    #endregion

    /// <summary>
    /// Adds or removes the log mirror and returns a status line.
    /// </summary>
    private string LogConsole()
    {
        if(_consoleLogging)
        {
            Application.logMessageReceived -= HandleLogMessageReceived;
            _consoleLogging = false;
            return "Console logging <b>disabled</b>";
        }
        else
        {
            Application.logMessageReceived += HandleLogMessageReceived;
            _consoleLogging = true;
            return "Console logging <b>enabled</b>";
        }
    }

    /// <summary>
    /// Format arguments: {0} is the upper-cased log type, {1} the message, {2} the stack trace and
    /// {3} the colour. A log type outside the five listed throws.
    /// </summary>
    void HandleLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        var color = string.Empty;
        var log = type.ToString().ToUpper();

        switch(type)
        {
            case LogType.Error:
                color = "red"; break;
            case LogType.Assert:
                color = "orange"; break;
            case LogType.Warning:
                color = "yellow"; break;
            case LogType.Log:
                color = "grey"; break;
            case LogType.Exception:
                color = "green"; break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        WriteToConsole("<color={3}><b>{0}</b>: {1}\n{2}</color>", log, condition, stackTrace, color);
    }

    /// <summary>
    /// Lookup uses the same lowercased, trimmed key as RegisterCommand. Cheat-flagged commands
    /// print a refusal while cheats are off, and unknown names are echoed back.
    /// </summary>
    public void ExecuteCommand(string command)
    {
        if(consoleCommands == null || string.IsNullOrEmpty(command))
            return;

        ConsoleCommandSet cmd = null;
        if(consoleCommands.ContainsKey(command.ToLower().Trim()))
            cmd = consoleCommands[command.ToLower().Trim()];

        if(cmd != null)
        {
            if(!cmd.Is(CommandFlags.Cheat) || _cheats)
                WriteToConsole(cmd.command());
            else
                WriteToConsole("Cheats are <color=red>disabled</color>", command);
        }
        else
            WriteToConsole("Incorrect console command: '{0}'", command);

        // Clearing and refocusing the input lets the next command be typed at once.
        _consoleInput.text = string.Empty;

        Focus();
    }

    /// <summary>
    /// LastIndexOf searches backward from Length − max. With max 1024 and a buffer of 1100, it
    /// finds the last newline at or before index 76 and keeps the text from that newline on. If
    /// there is no newline there, nothing is cut.
    /// </summary>
    private void WriteToConsole(string text)
    {
        _consoleBuffer += text + "\n";

        if(_consoleBuffer.Length > _maxConsoleBufferLength)
        {
            var index = _consoleBuffer.LastIndexOf("\n", _consoleBuffer.Length - _maxConsoleBufferLength);
            if(index >= 0)
                _consoleBuffer = _consoleBuffer.Substring(index);
        }

        _consoleOutput.text = _consoleBuffer;
    }

    /// <summary>
    /// Fills the {n} placeholders with string.Format, then appends the result like the
    /// single-argument overload.
    /// </summary>
    private void WriteToConsole(string text, params string[] args)
    {
        this.WriteToConsole(string.Format(text, args));
    }

    private void Start()
    {
        // Hiding the console here also fires consoleOpenCallback with false.
        _cheats = false;
        showConsole = false;

        // Register commands
        RegisterCommand("backstage", ActivateCheats, CommandFlags.None);
        RegisterCommand("frontstage", DeactivateCheats, CommandFlags.None);
        RegisterCommand("stars", UnlockAllStars, CommandFlags.Cheat);
        RegisterCommand("levels", UnlockAllLevels, CommandFlags.Cheat);
        RegisterCommand("list", ListCommands, CommandFlags.None);
        RegisterCommand("log", LogConsole, CommandFlags.None);

        WriteToConsole("Console initialized...");
    }

    private void Update()
    {
        // Both keys act on release, and Escape only closes the console.
        if(Input.GetKeyUp(_consoleToggle))
        {
            showConsole = !showConsole;
        }

        if(showConsole && Input.GetKeyUp(KeyCode.Escape))
        {
            showConsole = false;
        }
    }

    private void OnDestroy()
    {
        // The log event is static: release the mirror so it does not outlive the console.
        Application.logMessageReceived -= HandleLogMessageReceived;
    }

    private void Focus()
    {
        _consoleInput.ActivateInputField();
    }

    /// <summary>
    /// Re-running the setters pushes inspector-edited colours onto every listed graphic.
    /// </summary>
    private void OnValidate()
    {
        foregroundColor = _foregroundColor;
        backgroundColor = _backgroundColor;
    }
}
