// Shared ground for the tests: a fresh data folder and engine for each test, the game's statics
// cleared, and frames played on game time at a fixed step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
	protected Game game;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		NewRun();
		Application.logMessageReceived += OnLog;
	}

	/// <summary>A new start of the program: the engine and the game's static state as at launch.</summary>
	protected static void NewRun()
	{
		Engine.Reset();
		foreach (var (type, name) in new[] { (typeof(VSound), "clips"), (typeof(VSoundOld), "clips"), (typeof(VSoundOld), "clipsName") })
		{
			var collection = Static(type, name);
			collection.GetType().GetMethod("Clear").Invoke(collection, null);
		}
		typeof(UniRx.MainThreadDispatcher).GetField("isQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	static object Static(Type type, string name) => type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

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

	/// <summary>Builds the scene as the start does and plays its first frame.</summary>
	protected Game Start()
	{
		game = SceneBuilder.Build();
		Run(Step);
		return game;
	}

	/// <summary>Quits (PlayerPrefs are written) and starts the program again.</summary>
	protected Game Restart()
	{
		Application.Quit();
		Engine.Step(Step);
		NewRun();
		return Start();
	}

	/// <summary>From the main screen to the play screen of item type `type`.</summary>
	protected GameMode Play(int type)
	{
		Do("click btnPlay", "wait 0.5", "click choose" + type, "wait 0.5");
		return game.gameMode;
	}

	/// <summary>The open popup's rewarded ad comes back skipped.</summary>
	protected void SkipAd() => game.rxPopup.getResult.OnNext(UnityEngine.Advertisements.ShowResult.Skipped);
	protected DataSave.TypeData Data(int type) => game.dataSave.typeData[type];
	protected static DataSave Saved() => (DataSave)PlayerPrefsSerializer.Load("data");
	protected static GameObject Obj(string name) => Engine.ActiveObjects().FirstOrDefault(o => o.name == name);
	protected static string TextOf(string name) => Obj(name).GetComponent<UnityEngine.UI.Text>().text;
	protected bool[] Screens() => game.screenCanvasGroup.Select(g => g.gameObject.activeSelf).ToArray();
	protected static ItemEvolution[] Creatures(int level) => UnityEngine.Object.FindObjectsOfType<ItemEvolution>().Where(e => e.level.Value == level).ToArray();

	/// <summary>A pointer action on the play field one unit above the item, where the game looks for it.</summary>
	protected static void Touch(string action, Component item, Vector3 offset = default)
	{
		var p = Camera.main.WorldToScreenPoint(item.transform.position + Vector3.up + offset);
		Commands.Execute($"{action} playField {(int)p.x} {(int)p.y}");
	}
}
