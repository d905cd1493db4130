// The start: does Unity's part for the game's scripts. It registers the scenes, boots build index 0,
// and turns one command a line from standard input into game time and input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public const float FrameTime = 1f / 60f;

	public static int Main(string[] args)
	{
		Scenes.Register();
		Messenger.AddListener<MessageGameState>(m => Debug.Log("[state] " + m.state
			+ (GameController.Instance != null && GameController.Instance.state != null ? " (" + GameController.Instance.state.GetType().Name + ")" : "")));
		EngineLoop.Boot();
		string line;
		while (!EngineLoop.QuitRequested && (line = System.Console.ReadLine()) != null)
		{
			if (!Execute(line.Trim()))
				break;
		}
		EngineLoop.Shutdown();
		return 0;
	}

	/// <summary>Runs one command; false when the command ends the program.</summary>
	public static bool Execute(string line)
	{
		if (line.Length == 0 || line.StartsWith("#"))
			return true;
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
		System.Console.WriteLine("> " + line);
		switch (command)
		{
			case "wait":
				EngineLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture), FrameTime);
				return true;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(argument, true, out key))
				{
					System.Console.WriteLine("unknown key: " + argument);
					return true;
				}
				Press(key);
				return true;
			case "click":
				var target = UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(go => go.name == argument);
				if (target == null)
				{
					System.Console.WriteLine("no active element named " + argument);
					return true;
				}
				EventSystem.Click(target);
				EngineLoop.Step(FrameTime);
				return true;
			case "type":
				var field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.isFocused);
				if (field == null)
				{
					System.Console.WriteLine("no focused input field");
					return true;
				}
				field.Submit(argument);
				EngineLoop.Step(FrameTime);
				return true;
			case "tile":
				if (Arena.Instance == null || Camera.main == null)
				{
					System.Console.WriteLine("no board");
					return true;
				}
				var cell = Arena.Instance.transform.TransformPoint(LevelData.GetTilePosition(int.Parse(argument, CultureInfo.InvariantCulture)));
				Input.SetMousePosition(Camera.main.WorldToScreenPoint(cell));
				Press(KeyCode.Mouse0);
				return true;
			case "swipe":
				// A quick drag from the screen's centre across half its width, to the left or the right.
				var centre = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
				Input.SetMousePosition(centre);
				Input.SetKey(KeyCode.Mouse0, true);
				EngineLoop.Step(FrameTime);
				Input.SetMousePosition(centre + new Vector3(argument == "left" ? -centre.x : centre.x, 0f, 0f));
				EngineLoop.Step(FrameTime);
				Input.SetKey(KeyCode.Mouse0, false);
				EngineLoop.Step(FrameTime);
				return true;
			case "quit":
				return false;
		}
		System.Console.WriteLine("unknown command: " + command);
		return true;
	}

	/// <summary>Holds a key for one frame, then releases it for one frame.</summary>
	public static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineLoop.Step(FrameTime);
		Input.SetKey(key, false);
		EngineLoop.Step(FrameTime);
	}
}
