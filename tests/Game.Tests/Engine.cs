using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of every test: a fresh engine, a data folder of its own, and the errors the game logged.</summary>
public abstract class EngineTest : IDisposable
{
	protected readonly List<string> errors = new List<string>();
	readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		Application.persistentDataPath = _dataFolder;
		EngineLoop.Reset();
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
			errors.Add(condition + "\n" + stackTrace);
	}

	/// <summary>Registers the host's scenes and boots build index 0, as the start command does.</summary>
	protected void Boot()
	{
		Scenes.Register();
		EngineLoop.Boot();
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
