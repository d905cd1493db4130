using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of every test: a fresh engine, a data folder of its own, and the errors the game logged.</summary>
public abstract class EngineTest : IDisposable
{
	/// <summary>The game's static fields as a fresh process has them; each test starts from them again.</summary>
	static readonly List<(FieldInfo field, object value)> _statics = Snapshot();

	protected readonly List<string> errors = new List<string>();
	protected readonly List<string> log = new List<string>();
	readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		Application.persistentDataPath = _dataFolder;
		EngineLoop.Reset();
		foreach (var entry in _statics)
			entry.field.SetValue(null, Copy(entry.value));
		Application.logMessageReceived += OnLog;
	}

	static List<(FieldInfo, object)> Snapshot()
	{
		var statics = new List<(FieldInfo, object)>();
		foreach (var type in typeof(GameController).Assembly.GetTypes())
			if (!type.ContainsGenericParameters)
				foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!field.IsLiteral && !field.IsInitOnly)
						statics.Add((field, Copy(field.GetValue(null))));
		return statics;
	}

	static object Copy(object value)
	{
		if (value is Array array)
			return array.Clone();
		if (value is IList || value is IDictionary)
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	void OnLog(string condition, string stackTrace, LogType type)
	{
		log.Add(condition);
		if (type == LogType.Error || type == LogType.Exception)
			errors.Add(condition + "\n" + stackTrace);
	}

	/// <summary>Registers the host's scenes and boots build index 0, as the start command does.</summary>
	protected void Boot()
	{
		Scenes.Register();
		EngineLoop.Boot();
	}

	protected static void Run(params string[] commands)
	{
		foreach (var command in commands)
			Program.Execute(command);
	}

	/// <summary>Boots from the game's initial statics, replaces level 0 with a board of the given cells, and opens the main level.</summary>
	protected static void MainMenu(params (int cell, string type)[] board)
	{
		foreach (var entry in _statics)
			entry.field.SetValue(null, Copy(entry.value));
		PlayerPrefs.SetString("Language", "en-GB");
		Scenes.Register();
		EngineLoop.Boot();
		if (board.Length > 0)
		{
			var tiles = Enumerable.Range(0, 64).Select(i => "{\"tileType\":\"" + board.Where(b => b.cell == i).Select(b => b.type).DefaultIfEmpty("Null").First() + "\"}");
			JsonUtility.FromJsonOverwrite("{\"par\":1,\"tiles\":[" + string.Join(",", tiles) + "]}", Assets.Levels[0]);
		}
		Wait(0.1f);
		SceneManager.LoadScene("mainLevel");
		Wait(3f);
	}

	protected static HexTile Tile(string type)
	{
		return Arena.Instance.Tiles.First(t => t.tileType == type);
	}

	protected static int Cell(HexTile tile)
	{
		return Arena.Instance.ClosestGrid(tile.transform.position);
	}

	protected static void Wait(float seconds)
	{
		EngineLoop.Run(seconds, Program.FrameTime);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		EngineLoop.Reset();
		if (Directory.Exists(_dataFolder))
			Directory.Delete(_dataFolder, true);
	}
}
