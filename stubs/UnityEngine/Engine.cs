// Stand-in for the Unity engine (legacy Unity 3/4 API): the frame loop and the host's hooks,
// Time, Input, Screen, Application, PlayerPrefs, Debug, Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	// Stand-in only: what the host calls.
	public static class Engine
	{
		public static Action<string> Print = Console.WriteLine;
		public static Dictionary<string, Action> Levels = new Dictionary<string, Action>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static int building;
		internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<Coroutine> routines = new List<Coroutine>();

		// Builds a scene as a load does: the objects made inside get their Awake only once all of
		// them exist (with the fields the builder set), in the order they were made.
		public static void Build(Action build)
		{
			building++;
			try
			{
				build();
			}
			finally
			{
				building--;
			}
			if(building > 0)
				return;
			foreach(GameObject go in objects.ToArray())
				foreach(Component c in go.components.ToArray())
					if(!c.awoken && !c.destroyed && go.Running)
						AwakeComponent(c);
		}

		// One frame of Time.deltaTime (one fixed step).
		public static void Frame()
		{
			// Destroys asked for between frames (the host's clicks, which uniSWF dispatches in an
			// Update) are done first, as Unity does them at the end of that frame, before physics.
			DestroyDue();
			Time.frameCount++;
			Time.now += Time.deltaTime;
			Input.BeginFrame();
			foreach(GameObject go in objects.ToArray())
				foreach(Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if(!go.Running || c.started || !c.awoken || c.destroyed || (!ReferenceEquals(b, null) && !b.enabled))
						continue;
					c.started = true;
					if(c is MonoBehaviour)
						Messages.Call((MonoBehaviour)c, "Start", null, false);
					else
						c.EngineStart();
				}
			Each("FixedUpdate");
			// Exactly one physics step runs per frame here; Unity runs as many fixed steps as the
			// elapsed time calls for, possibly none.
			Physics.Step(Time.fixedDeltaTime);
			Each("Update");
			RunRoutines(false);
			Each("LateUpdate");
			foreach(GameObject go in objects.ToArray())
				foreach(Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if(go.Running && (ReferenceEquals(b, null) || b.enabled))
						c.Tick(Time.deltaTime);
				}
			RunRoutines(true);
			DestroyDue();
			Input.EndFrame();
		}

		static void DestroyDue()
		{
			foreach(KeyValuePair<Object, double> d in destroys.ToArray())
				if(d.Value <= Time.now + 1e-6)
				{
					destroys.Remove(d);
					DestroyNow(d.Key);
				}
		}

		// Runs frames until that much time has passed (at least one).
		public static void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4));
			for(int i = 0; i < frames; i++)
				Frame();
		}

		// Everything gone at once, no callbacks; Print and PlayerPrefs.Path stay.
		public static void Reset()
		{
			foreach(GameObject go in objects)
			{
				go.destroyed = true;
				foreach(Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			destroys.Clear();
			routines.Clear();
			Physics.contacts.Clear();
			Levels.Clear();
			Time.now = 0;
			Time.frameCount = 0;
			Input.Clear();
			Application.loadedLevelName = "";
			Application.absoluteURL = "";
			PlayerPrefs.Forget();
		}

		static void Each(string method)
		{
			foreach(GameObject go in objects.ToArray())
				foreach(Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if(!ReferenceEquals(mb, null) && mb.started && mb.enabled && !mb.destroyed && go.Running)
						Messages.Call(mb, method, null, false);
				}
		}

		internal static void AwakeComponent(Component c)
		{
			c.awoken = true;
			if(c is MonoBehaviour)
				Messages.Call((MonoBehaviour)c, "Awake", null, false);
		}

		// Awake for every component of this hierarchy that is now live and active and has none yet.
		internal static void AwakeTree(GameObject go)
		{
			if(building > 0 || !go.Running)
				return;
			foreach(Component c in go.components.ToArray())
				if(!c.awoken && !c.destroyed)
					AwakeComponent(c);
			foreach(Transform child in go.transform.children.ToArray())
				AwakeTree(child.gameObject);
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if(!ReferenceEquals(go, null))
			{
				go.transform.SetParentRaw(null);
				DestroyTree(go);
			}
			else if(!(obj is Transform))
			{
				Component c = (Component)obj;
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach(Transform child in go.transform.children)
				DestroyTree(child.gameObject);
			go.destroyed = true;
			foreach(Component c in go.components)
				c.destroyed = true;
			objects.Remove(go);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator body)
		{
			Coroutine r = new Coroutine();
			r.owner = owner;
			r.body = body;
			Step(r);
			if(!r.done)
				routines.Add(r);
			return r;
		}

		static void Step(Coroutine r)
		{
			r.done = true;
			if(!r.body.MoveNext())
				return;
			r.done = false;
			r.wait = r.body.Current;
			r.frame = Time.frameCount;
			WaitForSeconds w = r.wait as WaitForSeconds;
			if(w != null)
				w.until = Time.now + w.seconds;
		}

		// yield null: next frame after Update; WaitForSeconds: after Update once the time has come;
		// WaitForEndOfFrame: at the end of the frame; a Coroutine or AsyncOperation: once done.
		static void RunRoutines(bool endOfFrame)
		{
			foreach(Coroutine r in routines.ToArray())
			{
				if(r.done)
					continue;
				if(r.owner.destroyed || !r.owner.gameObject.Running)
				{
					r.done = true;
					continue;
				}
				object w = r.wait;
				bool ready;
				if(w is WaitForEndOfFrame)
					ready = endOfFrame;
				else if(endOfFrame)
					ready = false;
				else if(w is WaitForSeconds)
					ready = Time.now + 1e-6 >= ((WaitForSeconds)w).until;
				else if(w is Coroutine)
					ready = ((Coroutine)w).done;
				else if(w is AsyncOperation)
					ready = ((AsyncOperation)w).isDone;
				else
					ready = r.frame < Time.frameCount;
				if(ready)
					Step(r);
			}
			routines.RemoveAll(r => r.done);
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		internal double until;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Time
	{
		internal static double now;

		public static float deltaTime
		{
			// A fixed 0.02 seconds every frame, unlike Unity, where deltaTime is the measured time
			// of the last frame.
			get { return 0.02f; }
		}

		public static float fixedDeltaTime
		{
			get { return 0.02f; }
		}

		public static float time
		{
			get { return (float)now; }
		}

		public static int frameCount { get; internal set; }
	}

	/// <summary>
	/// Only a handful of key codes exist, with the values Unity gives them; Unity's KeyCode has
	/// many more, so Enum.Parse of any other name fails here.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	// The host sets the input; presses and button edges count during the next frame only.
	public static class Input
	{
		static readonly bool[] held = new bool[3];
		static HashSet<int> downNext = new HashSet<int>(), upNext = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
		static HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }

		public static void SetMousePosition(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0.0f);
		}

		public static void SetMouseButton(int button, bool isDown)
		{
			if(held[button] == isDown)
				return;
			held[button] = isDown;
			(isDown ? downNext : upNext).Add(button);
		}

		public static void PressKey(KeyCode key)
		{
			keysNext.Add(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return down.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return up.Contains(button);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key);
		}

		// Unity's key names: "1", "a", "space", "return"...
		public static bool GetKeyDown(string name)
		{
			foreach(KeyCode k in keys)
			{
				string n = k.ToString();
				if((n.StartsWith("Alpha") ? n.Substring(5) : n.ToLowerInvariant()) == name)
					return true;
			}
			// An unknown name gives false here, unlike Unity, which throws an ArgumentException.
			return false;
		}

		internal static void BeginFrame()
		{
			down = downNext;
			up = upNext;
			keys = keysNext;
			downNext = new HashSet<int>();
			upNext = new HashSet<int>();
			keysNext = new HashSet<KeyCode>();
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			keys.Clear();
		}

		internal static void Clear()
		{
			BeginFrame();
			EndFrame();
			Array.Clear(held, 0, held.Length);
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Settable here; in Unity Screen.width and Screen.height are read-only and report the real
		/// window size.
		/// </summary>
		public static int width { get; set; } = 800;
		public static int height { get; set; } = 600;
		public static bool showCursor { get; set; } = true;
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public sealed class AsyncOperation
	{
		readonly int startFrame;

		internal AsyncOperation()
		{
			startFrame = Time.frameCount;
		}

		public float progress
		{
			get { return Math.Min(1.0f, (Time.frameCount - startFrame) * 0.5f); }
		}

		public bool isDone
		{
			// Done two frames after creation whatever was loaded, unlike Unity, where isDone
			// follows the actual load.
			get { return Time.frameCount - startFrame >= 2; }
		}
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		// The page's address; "" when not on the portal.
		public static string absoluteURL { get; set; } = "";
		/// <summary>
		/// Settable here, and taken from the current UI culture's English name, or Unknown when
		/// that name is not in the enum; in Unity it is read-only.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = PlatformLanguage();

		static SystemLanguage PlatformLanguage()
		{
			string n = CultureInfo.CurrentUICulture.EnglishName;
			int cut = n.IndexOf(" (");
			SystemLanguage lang;
			return Enum.TryParse(cut < 0 ? n : n.Substring(0, cut), out lang) ? lang : SystemLanguage.Unknown;
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return Engine.Levels.ContainsKey(levelName);
		}

		public static float GetStreamProgressForLevel(string levelName)
		{
			return CanStreamedLevelBeLoaded(levelName) ? 1.0f : 0.0f;
		}

		// Switches at once: every root not kept by DontDestroyOnLoad goes (kept children are
		// unparented first), then the host's builder makes the new level through Engine.Build;
		// isDone comes two frames later.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			Action build;
			if(!Engine.Levels.TryGetValue(levelName, out build))
			{
				Engine.Print("error: level '" + levelName + "' could not be loaded");
				return new AsyncOperation();
			}
			foreach(GameObject go in Engine.objects.ToArray())
				if(!go.destroyed && go.transform.parent == null && !go.isTemplate && !go.keepOnLoad)
				{
					KeepChildren(go.transform);
					Engine.DestroyNow(go);
				}
			loadedLevelName = levelName;
			Engine.Build(build);
			return new AsyncOperation();
		}

		static void KeepChildren(Transform t)
		{
			foreach(Transform child in t.children.ToArray())
				if(child.gameObject.keepOnLoad)
					child.parent = null;
				else
					KeepChildren(child);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			// Only prints the call, unlike Unity's web player, which calls the page's JavaScript
			// function.
			Engine.Print("page: " + functionName + "(" + string.Join(", ", args) + ")");
		}

		public static void ExternalEval(string script)
		{
			Engine.Print("page: " + script);
		}
	}

	// Kept as "key=value" lines in the file at Path; read when first used, written by Save.
	public static class PlayerPrefs
	{
		static string path = "playerprefs.txt";
		static Dictionary<string, string> values;

		public static string Path
		{
			get { return path; }
			set
			{
				path = value;
				values = null;
			}
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if(values == null)
				{
					values = new Dictionary<string, string>();
					if(File.Exists(path))
						foreach(string line in File.ReadAllLines(path))
						{
							int eq = line.IndexOf('=');
							if(eq > 0)
								values[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			string s;
			int v;
			return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> kv in Values)
				lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(path, lines);
		}

		internal static void Forget()
		{
			values = null;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Print(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Engine.Print("error: " + message);
		}
	}

	public sealed class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		// Reads Resources/<path>.txt beside the program.
		public static TextAsset Load(string path)
		{
			string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if(!File.Exists(file))
				return null;
			TextAsset asset = new TextAsset();
			asset.name = System.IO.Path.GetFileName(path);
			asset.text = File.ReadAllText(file);
			return asset;
		}
	}
}
