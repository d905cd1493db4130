/*
 * Captures Unity log messages into a capped list and draws them as an on-screen GUI overlay.
 * OnEnable subscribes HandleLog to Application.logMessageReceived, optionally only in debug
 * builds. HandleLog stores each message. OnGUI draws a toolbar and a filtered list with the newest
 * entry first. Update shows or hides the whole overlay on a five-finger touch or the backquote
 * key. A shared skin and two 1x1 textures are built on first use and style the buttons, slider and
 * scrollbar.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class Console : MonoBehaviour

{
	#region Methods
	#region NameValue
	/// <summary>
	/// Entries in arrival order, oldest first; the list is created on the first message, so it may
	/// be null until then.
	/// </summary>
	public List<Log> logs;

	/// <summary>
	/// One captured message holding the text, stack trace and log type exactly as the log callback
	/// delivered them.
	/// </summary>
	public class Log
	{
		public Log (string logString, string stackTrace, LogType type)
		{
			this.logString = logString;
			this.stackTrace = stackTrace;
			this.type = type;
		}

		public string logString;
		public string stackTrace;
		public LogType type;
	}
	#endregion

	/// <summary>
	/// When true, OnEnable turns the component off in builds that are not debug builds.
	/// </summary>
	public bool debugModeOnly = true;
	/// <summary>
	/// Decides whether anything is drawn at all; showConsole only decides whether the filter
	/// buttons and the list appear next to and below the toggle button.
	/// </summary>
	public bool showConsoleButton = false;
	public bool showConsole = false;
	public bool verboseLogs = true;
	public bool showLogs = true;
	public bool showWarnings = true;
	public bool showErrors = true;
	/// <summary>
	/// Upper bound on logs.Count, enforced after each add.
	/// </summary>
	public int maxLogs = 100;
	Vector2 scroll;
	public float alpha = 0.5f;
	public int fontSize = 20;
	float lastTime;

	static Texture2D _flatTexture;
	static Texture2D _flatTextureNormal;
	/// <summary>
	/// White 1x1 texture for the active and hover button states; it is created on first access and
	/// reused while it exists, shared by every instance.
	/// </summary>
	static Texture2D flatTexture {
		get {
			if( _flatTexture == null ) {
				_flatTexture = new Texture2D( 1, 1 );
				_flatTexture.SetPixel( 0, 0, Color.white );
				_flatTexture.Apply();
			}
			
			return _flatTexture;
		}
	}
	/// <summary>
	/// Light grey 1x1 texture used for the normal and focused states of buttons and slider thumbs.
	/// </summary>
	static Texture2D flatTextureNormal {
		get {
			if( _flatTextureNormal == null ) {
				_flatTextureNormal = new Texture2D( 1, 1 );
				_flatTextureNormal.SetPixel( 0, 0, new Color(0.9f, 0.9f, 0.9f, 1f) );
				_flatTextureNormal.Apply();
			}
			
			return _flatTextureNormal;
		}
	}

	static GUISkin _skin;
	/// <summary>
	/// Built from a copy of whatever GUI.skin is current on first access, so the default skin is
	/// left unchanged. The slider and scrollbar parts are enlarged to 40 pixels.
	/// </summary>
	static GUISkin skin {
		get {
			if( _skin == null )
			{
				_skin = Instantiate( GUI.skin );
				_skin.button.active.background = flatTexture;
				_skin.button.active.textColor = Color.black;
				_skin.button.hover.background = flatTexture;
				_skin.button.hover.textColor = Color.black;
				
				_skin.button.focused.background = flatTextureNormal;
				_skin.button.focused.textColor = Color.black;
				_skin.button.normal.background = flatTextureNormal;
				_skin.button.normal.textColor = Color.black;

				_skin.horizontalSlider.fixedHeight = 40f;
				_skin.horizontalSliderThumb.fixedHeight = 40f;
				_skin.horizontalSliderThumb.fixedWidth = 40f;
				_skin.horizontalSliderThumb.active.background = flatTextureNormal;
				_skin.horizontalSliderThumb.active.textColor = Color.black;
				_skin.horizontalSliderThumb.hover.background = flatTextureNormal;
				_skin.horizontalSliderThumb.hover.textColor = Color.black;
				_skin.horizontalSliderThumb.focused.background = flatTextureNormal;
				_skin.horizontalSliderThumb.focused.textColor = Color.black;
				_skin.horizontalSliderThumb.normal.background = flatTextureNormal;

				_skin.verticalScrollbar.fixedWidth = 40f;
				_skin.verticalScrollbarThumb.fixedWidth = 40f;
				_skin.verticalScrollbarDownButton.fixedWidth = 40f;
				_skin.verticalScrollbarUpButton.fixedWidth = 40f;
			}
			return _skin;
		}
	}

	void OnEnable()
	{
		// In a build that is not a debug build this turns the component off, and the check below
		// then skips the subscription.
		if (debugModeOnly)
		{
			enabled = Debug.isDebugBuild;
		}

		if (enabled)
		{
			Application.logMessageReceived += HandleLog;
		}
	}

	void OnDisable()
	{
		// Removing a handler that was never added leaves a C# event unchanged, so this is harmless
		// when OnEnable skipped the subscription.
		Application.logMessageReceived -= HandleLog;
	}

	void HandleLog (string logString, string stackTrace, LogType type)
	{
		if (!enabled) return;

		if (logs == null)
		{
			logs = new List<Log>();
		}

		// Messages containing this phrase in any letter case are dropped before they are stored.
		if (logString.ToLower().Contains("skipping profile frame."))
			return;
		Log log = new Log(logString, stackTrace, type);
				
		logs.Add(log);

		// The cap keeps the newest maxLogs entries and discards the oldest. With maxLogs 100 and
		// 101 entries, index 0 is removed.
		if (logs.Count > maxLogs)
		{
			logs.RemoveRange(0, logs.Count - maxLogs);
		}
	}

	void OnGUI()
	{
		if (!enabled || !showConsoleButton)
		{
			return;
		}

		// Font size applies only to labels; button sizes are derived from fontSize below.
		skin.label.fontSize = fontSize;
		GUI.skin = skin;

		// The toolbar spans the full screen width, and the toggle button expands to fill whatever
		// the filter buttons leave free.
		GUILayout.BeginHorizontal(string.Empty, GUILayout.Width(Screen.width));
		{
			// With fontSize 20, each filter button is 40 by 40 pixels and Clear is fontSize wider,
			// so it is 60 pixels wide.
			float width = fontSize + 20f;
			float height = fontSize + 20f;
			if (GUILayout.Button ("Show Console", GUILayout.ExpandWidth(true), GUILayout.Height(height)))
			{
				showConsole = !showConsole;
			}
			if (showConsole)
			{
				// Each filter button is tinted with its category colour when it is on and grey
				// when it is off; the background goes back to white before Clear.
				GUI.backgroundColor = showLogs ? Color.white : Color.grey;
				if (GUILayout.Button ("L", GUILayout.Width(width), GUILayout.Height(height)))
				{
					showLogs = !showLogs;
				}
				GUI.backgroundColor = showWarnings ? Color.yellow : Color.grey;
				if (GUILayout.Button ("W", GUILayout.Width(width), GUILayout.Height(height)))
				{
					showWarnings = !showWarnings;
				}
				GUI.backgroundColor = showErrors ? Color.red : Color.grey;
				if (GUILayout.Button ("E", GUILayout.Width(width), GUILayout.Height(height)))
				{
					showErrors = !showErrors;
				}
				GUI.backgroundColor = verboseLogs ? Color.white : Color.grey;
				if (GUILayout.Button ("Trc", GUILayout.Width(width), GUILayout.Height(height)))
				{
					verboseLogs = !verboseLogs;
				}
				GUI.backgroundColor = Color.white;
				if (GUILayout.Button ("Clear", GUILayout.Width(width + fontSize), GUILayout.Height(height)))
				{
					if (logs != null)
						logs.Clear();
				}
			}
		}
		GUILayout.EndHorizontal();

		// The slider and panel are drawn only when entries exist, so after Clear they stay hidden
		// until a new message arrives.
		if (logs != null && logs.Count > 0 && showConsole)
		{
			alpha = GUILayout.HorizontalSlider(alpha, 0f, 1f);

			// The slider value becomes the alpha of the black panel background.
			GUI.backgroundColor = new Color(0f, 0f, 0f, alpha);

			GUILayout.BeginVertical("button");
			scroll = GUILayout.BeginScrollView(scroll);
			// Walks from the last index down so the newest message is at the top.
			for (int i = logs.Count - 1; i >= 0; i--)
			{
				// Error and Exception share red and the E filter, Warning and Assert share yellow
				// and the W filter, and all other types use white and the L filter. Hidden entries
				// are skipped with continue.
				if (logs[i].type == LogType.Error || logs[i].type == LogType.Exception)
				{
					if (showErrors)
					{
						GUI.color = Color.red;
					}
					else
					{
						continue;
					}
				}
				else if (logs[i].type == LogType.Warning || logs[i].type == LogType.Assert)
				{
					if (showWarnings)
					{
						GUI.color = Color.yellow;
					}
					else
					{
						continue;
					}
				}
				else
				{
					if (showLogs)
					{
						GUI.color = Color.white;
					}
					else
					{
						continue;
					}
				}

				// Trc adds the stack trace on a second, italic line; bold and italic come from
				// rich-text tags in the label.
				if (verboseLogs)
				{
					GUILayout.Label(string.Format("<b>{0}</b> : {1}\n<i>{2}</i>", logs[i].type.ToString().ToUpper(), logs[i].logString, logs[i].stackTrace));
				}
				else
				{
					GUILayout.Label(string.Format("<b>{0}</b> : {1}", logs[i].type.ToString().ToUpper(), logs[i].logString));
				}
				GUILayout.Space(0f);
			}
			GUILayout.EndScrollView();
			GUILayout.EndVertical();
		}
	}

	/// <summary>
	/// True only when exactly count touches are on screen and at least one of them began this
	/// frame. Holding five fingers therefore toggles once, not on every frame.
	/// </summary>
	bool AnyTouchesDown( int count ) {
		if( Input.touchCount != count )
			return false;

		for( int i = 0; i < Input.touchCount; ++i )
			if( Input.GetTouch(i).phase == TouchPhase.Began )
				return true;

		return false;
	}
	void CloseConsole() {
		showConsoleButton = false;
	}
	void OpenConsole() {
		showConsoleButton = true;
	}
	#endregion
	#region Update
	void Update()
	{
		// Flips only showConsoleButton; showConsole keeps its value, so the list reappears as it
		// was left.
		if( AnyTouchesDown(5) || Input.GetKeyDown( KeyCode.BackQuote ) ) {
			showConsoleButton = !showConsoleButton;

		}
	}
	#endregion
}
