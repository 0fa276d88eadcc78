using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts in each language (Resources/texts), the player's language and the language
/// shown. Objects in listeners get OnLanguageChanged when the language shown changes.
/// </summary>
public class Localizations
{
	private static Localizations instance;
	public static Localizations Instance
	{
		get
		{
			if(instance == null)
				instance = new Localizations();
			return instance;
		}
	}

	public List<GameObject> listeners = new List<GameObject>();
	public string mcLanguage = "en";
	public string currentLanguage = "en";

	// language code -> key -> text
	private Dictionary<string, Dictionary<string, string>> texts;

	// SystemLanguage names as the engine spells them ("Hugarian" too) -> language code
	private static Dictionary<string, string> languageCodes = new Dictionary<string, string>()
	{
		{ "English", "en" }, { "Italian", "it" }, { "French", "fr" }, { "German", "de" }, { "Spanish", "es" },
		{ "Portuguese", "pt" }, { "Dutch", "nl" }, { "Swedish", "sv" }, { "Norwegian", "no" }, { "Danish", "da" },
		{ "Finnish", "fi" }, { "Polish", "pl" }, { "Czech", "cs" }, { "Slovak", "sk" }, { "Hugarian", "hu" },
		{ "Romanian", "ro" }, { "Greek", "el" }, { "Turkish", "tr" }, { "Russian", "ru" }, { "Ukrainian", "uk" },
		{ "Japanese", "ja" }, { "Korean", "ko" }, { "Chinese", "zh" }, { "Arabic", "ar" }, { "Hebrew", "he" }
	};

	/// <summary>
	/// Loads the texts (once) and takes the player's language from the platform; the language
	/// shown is the player's one when it has texts, else English.
	/// </summary>
	public void initialize()
	{
		Load();
		string code;
		if(!languageCodes.TryGetValue(Application.systemLanguage.ToString(), out code))
			code = "en";
		mcLanguage = code;
		currentLanguage = CheckValidLanguage(mcLanguage);
	}

	/// <summary>
	/// The given language when it has texts, else "en".
	/// </summary>
	public string CheckValidLanguage(string code)
	{
		Load();
		return texts.ContainsKey(code) ? code : "en";
	}

	public void changeLanguage(string code)
	{
		currentLanguage = code;
		listeners.RemoveAll(delegate(GameObject listener) { return listener == null; });
		foreach(GameObject listener in listeners.ToArray())
			listener.SendMessage("OnLanguageChanged", code, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The text of a key in the language shown, else in English, else the key in braces.
	/// </summary>
	public string getText(string key)
	{
		Load();
		Dictionary<string, string> language;
		string text;
		if(texts.TryGetValue(currentLanguage, out language) && language.TryGetValue(key, out text))
			return text;
		if(texts.TryGetValue("en", out language) && language.TryGetValue(key, out text))
			return text;
		return "{" + key + "}";
	}

	/// <summary>
	/// Reads the texts file: a "[code]" line starts a language, then one "key = text" line per
	/// text ("\n" in a text is a line break); empty lines and lines starting with # are skipped.
	/// </summary>
	private void Load()
	{
		if(texts != null)
			return;
		texts = new Dictionary<string, Dictionary<string, string>>();
		TextAsset asset = Resources.Load("texts") as TextAsset;
		if(asset == null)
		{
			Debug.LogError("texts not found");
			return;
		}
		Dictionary<string, string> language = null;
		foreach(string rawLine in asset.text.Split('\n'))
		{
			string line = rawLine.Trim();
			if(line.Length == 0 || line.StartsWith("#"))
				continue;
			if(line.StartsWith("[") && line.EndsWith("]"))
			{
				language = new Dictionary<string, string>();
				texts[line.Substring(1, line.Length - 2).Trim()] = language;
				continue;
			}
			int equals = line.IndexOf('=');
			if(equals < 0 || language == null)
				continue;
			language[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim().Replace("\\n", "\n");
		}
	}
}
