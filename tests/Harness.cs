using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as the example does, with its own progress file, and keeps what it prints.
/// </summary>
public abstract class Harness
{
	protected List<string> printed = new List<string>();

	protected Harness()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "tests-" + GetType().Name + ".prefs");
		File.Delete(prefs);
		System.Environment.SetEnvironmentVariable("PREFS_FILE", prefs);
		TimeManager.Instance.MasterSource.Resume();
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		UnityEngine.Random.seed = 1;
		Application.systemLanguage = SystemLanguage.English;
		Engine.Print = printed.Add;
		Program.Boot();
	}

	protected void Run(params string[] commands)
	{
		foreach(string command in commands)
			Program.Execute(command);
	}

	// Aims at (x, y), draws (full after 0.7 s), holds `hold` s more, lets go.
	protected void Shoot(int x, int y, float hold = 0.2f)
	{
		Run("mouse " + x + " " + y, "press", "wait " + (0.76f + hold), "release");
	}

	// A restart of the program with this saved progress (step in LevelNames, total, best, and
	// the accuracy of each level played).
	protected void Restart(int level, int total = 0, int best = 0, int accuracy = 0)
	{
		PlayerPrefs.SetInt("cl", level);
		PlayerPrefs.SetInt("ts", total);
		PlayerPrefs.SetInt("bs", best);
		for(int i = 0; i < level; i++)
			PlayerPrefs.SetInt("ac" + i, accuracy);
		PlayerPrefs.Save();
		Program.Boot();
	}

	protected string Screen
	{
		get { return Program.ScreenText(); }
	}

	protected bool Printed(string text)
	{
		return printed.Exists(line => line.Contains(text));
	}

	protected static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}
}
