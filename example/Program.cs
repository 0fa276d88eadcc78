// The host's part: sets up the stand-ins, builds the boot scene, then reads commands from standard
// input, runs frames and prints what happened (log lines, sounds, page calls) and the screen.
using System;
using System.Globalization;
using UnityEngine;
using pumpkin.swf;

public static class Program
{
	static string lastScreen = "";

	/// <summary>
	/// Sets up the stand-ins and the boot scene and runs the first frames (the start page).
	/// </summary>
	public static void Boot()
	{
		Engine.Reset();
		Screen.width = 800;
		Screen.height = 600;
		PlayerPrefs.Path = Environment.GetEnvironmentVariable("PREFS_FILE") ?? "player.prefs";
		Application.absoluteURL = Environment.GetEnvironmentVariable("PAGE_URL") ?? "";
		foreach(string level in BM3_Interface.LevelNames)
		{
			string name = level;
			Engine.Levels[name] = delegate { Scenes.BuildLevel(name); };
		}
		Input.SetMousePosition(Screen.width * 0.5f, Screen.height * 0.5f);
		Engine.Build(Scenes.BuildBoot);
		Engine.Wait(0.1f);
		lastScreen = "";
	}

	public static string ScreenText()
	{
		MovieClipOverlayCameraBehaviour ui = MovieClipOverlayCameraBehaviour.instance;
		return ui == null ? "" : ui.stage.Dump();
	}

	/// <summary>
	/// Runs one command; returns false on quit.
	/// </summary>
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0)
			return true;
		switch(words[0])
		{
			case "quit": return false;
			case "screen": lastScreen = ""; break;
			case "click":
				// No interface yet (on the portal it starts after the page's PageReady): no button either.
				MovieClipOverlayCameraBehaviour ui = MovieClipOverlayCameraBehaviour.instance;
				if(ui == null || !ui.stage.Click(words[1]))
					Engine.Print("no visible button " + words[1]);
				Engine.Frame();
				break;
			case "mouse":
				Input.SetMousePosition(Number(words[1]), Number(words[2]));
				Engine.Frame();
				break;
			case "press": Input.SetMouseButton(0, true); Engine.Frame(); break;
			case "release": Input.SetMouseButton(0, false); Engine.Frame(); break;
			case "key": Input.PressKey(Key(words[1])); Engine.Frame(); break;
			case "wait": Engine.Wait(Number(words[1])); break;
			case "send":
				GameObject target = GameObject.Find(words[1]);
				if(target == null)
					Engine.Print("no object " + words[1]);
				else if(words.Length < 4)
					target.SendMessage(words[2]);
				else
					target.SendMessage(words[2], Argument(words[3]));
				Engine.Frame();
				break;
			default: Engine.Print("commands: click NAME, mouse X Y, press, release, key K, wait SECONDS, send OBJECT METHOD [ARG], screen, quit"); break;
		}
		string screen = ScreenText();
		if(screen != lastScreen)
		{
			Engine.Print("--- screen ---\n" + screen + "\n--------------");
			lastScreen = screen;
		}
		return true;
	}

	static KeyCode Key(string name)
	{
		if(name.Length == 1 && char.IsDigit(name[0]))
			return (KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + name);
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static object Argument(string word)
	{
		int number;
		if(int.TryParse(word, out number))
			return number;
		return word;
	}

	public static void Main(string[] args)
	{
		Boot();
		Execute("screen");
		string line;
		while((line = Console.ReadLine()) != null && Execute(line))
		{
		}
	}
}
