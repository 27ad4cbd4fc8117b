// The start: builds the scene, runs frames in real time and takes one command a line from
// standard input (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
	public static void Main()
	{
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		SceneBuilder.Build();
		var clock = Stopwatch.StartNew();
		double last = 0;
		float resumeAt = 0;
		while (!Engine.HasQuit)
		{
			Thread.Sleep(15);
			double now = clock.Elapsed.TotalSeconds;
			Engine.Step((float)(now - last));
			last = now;
			while (Time.time >= resumeAt && !Engine.HasQuit)
			{
				if (lines.IsCompleted) { Application.Quit(); break; }
				if (!lines.TryTake(out var line)) break;
				resumeAt = Time.time + Commands.Execute(line);
			}
		}
	}
}

/// <summary>The host's commands; tests drive the game through them too.</summary>
public static class Commands
{
	/// <summary>Runs one command line; returns the seconds to wait before the next one.</summary>
	public static float Execute(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return 0;
		float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
		try
		{
			switch (words[0])
			{
				case "click" when words.Length == 2: Pointer(words[1], PointerAction.Click, Vector2.zero); return 0;
				case "press" when words.Length == 4: Pointer(words[1], PointerAction.Down, new Vector2(Number(2), Number(3))); return 0;
				case "drag" when words.Length == 4: Pointer(words[1], PointerAction.Drag, new Vector2(Number(2), Number(3))); return 0;
				case "release" when words.Length == 4: Pointer(words[1], PointerAction.Up, new Vector2(Number(2), Number(3))); return 0;
				case "key" when words.Length == 2 && words[1] == "escape": Input.PressKey(KeyCode.Escape); return 0;
				case "wait" when words.Length == 2: return Number(1);
				case "screen" when words.Length == 1: Console.Write(Engine.Render()); return 0;
				case "quit" when words.Length == 1: Application.Quit(); return 0;
			}
		}
		catch (FormatException) { }
		Console.WriteLine("unknown command: " + line);
		return 0;
	}

	/// <summary>NAME is the first active object of that name; NAME#k the k-th, in screen order.</summary>
	static void Pointer(string name, PointerAction action, Vector2 position)
	{
		var parts = name.Split('#');
		int index = parts.Length == 2 && int.TryParse(parts[1], out var k) ? k : 1;
		var target = Engine.ActiveObjects().Where(o => o.name == parts[0]).Skip(index - 1).FirstOrDefault();
		// A click lands on the object's centre.
		if (target != null && action == PointerAction.Click) position = Camera.main.WorldToScreenPoint(target.transform.position);
		if (target == null)
			Console.WriteLine("no active object named " + name);
		else if (!EventSystem.Pointer(target, action, position))
			Console.WriteLine(name + " does not take the pointer there");
	}
}
