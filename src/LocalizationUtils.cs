using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

/// <summary>
/// Fills text fields with texts whose {key} parts are replaced by the current language's strings,
/// and fills them again when the language changes.
/// </summary>
public class LocalizationUtils : MonoBehaviour
{
	protected Dictionary<TextField, string> fields = new Dictionary<TextField, string>();

	public void AddTranslationText(TextField field, string text)
	{
		fields[field] = text;
		field.text = Translate(text);
	}

	/// <summary>
	/// Labels the button (its "tfText" child) and sends its mouse down, enter and leave to the
	/// interface's OnTranslationBtnsClick, OnTranslationBtnsEnter and OnTranslationBtnsLeave.
	/// </summary>
	public void AddTranslationButton(MovieClip mc, string text, LocalizedButton.ButtonType type, LocalizedButton.Alignment align, bool fitToText)
	{
		AddTranslationText(mc.getChildByName<TextField>("tfText"), text);
		
		LocalizedButton button = new LocalizedButton(mc);
		if(!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
			mc.addEventListener(MouseEvent.MOUSE_DOWN, delegate(CEvent evt) { SendToInterface("OnTranslationBtnsClick", button); });
		if(!mc.hasEventListener(MouseEvent.MOUSE_ENTER))
			mc.addEventListener(MouseEvent.MOUSE_ENTER, delegate(CEvent evt) { SendToInterface("OnTranslationBtnsEnter", button); });
		if(!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, delegate(CEvent evt) { SendToInterface("OnTranslationBtnsLeave", button); });
	}

	private void OnLanguageChanged()
	{
		foreach(KeyValuePair<TextField, string> entry in fields)
			entry.Key.text = Translate(entry.Value);
	}

	private void SendToInterface(string message, LocalizedButton button)
	{
		GameObject.FindGameObjectWithTag("Interface").SendMessage(message, button);
	}

	private static string Translate(string text)
	{
		return Regex.Replace(text, @"\{(\w+)\}", delegate(Match match) { return Localizations.Instance.getText(match.Groups[1].Value); });
	}
}
