// Shared ground for the tests: a fresh data folder and engine for each test, the game's statics
// cleared, and frames played on game time at a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected const float Step = 0.02f;
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "merge-test-" + Guid.NewGuid().ToString("N"));
	protected readonly List<string> logs = new List<string>();

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
		Engine.Reset();
		foreach (var (type, name) in new[] { (typeof(VSound), "clips"), (typeof(VSoundOld), "clips"), (typeof(VSoundOld), "clipsName"), (typeof(VSoundOld), "audioL") })
			((IEnumerable)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).GetType().GetMethod("Clear").Invoke(type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), null);
		typeof(UniRx.MainThreadDispatcher).GetField("isQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string message, string stack, LogType type) => logs.Add(message);

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Engine.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}

	/// <summary>Plays frames of Step seconds until that much game time has passed.</summary>
	protected static void Run(float seconds)
	{
		float end = Time.time + seconds;
		while (Time.time < end - 1e-4f) Engine.Step(Step);
	}

	/// <summary>Plays frames in real time until the condition holds; UniRx's Delay counts real time.</summary>
	protected static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0; t < seconds && !condition(); t += Step)
		{
			Engine.Step(Step);
			Thread.Sleep(20);
		}
		return condition();
	}

	protected static void Do(params string[] commands)
	{
		foreach (var c in commands) Run(Commands.Execute(c));
	}
}
