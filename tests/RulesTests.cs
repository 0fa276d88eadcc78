/*
 * Checks the game's own building blocks away from normal play. These are FiniteStateMachine, both
 * as a plain object and as a component, the master time source with pause and scaling, the sound
 * toggle, level chaining with its managers kept, time formatting, and text translation with the
 * language selectors. FsmProbe sits on the same object as the component machine and logs the Enter
 * handlers it receives.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using pumpkin.text;
using Xunit;

/// <summary>
/// Notes the state handlers that a component FiniteStateMachine calls on its object.
/// </summary>
public class FsmProbe : MonoBehaviour
{
	/// <summary>
	/// The component machine calls On&lt;state name&gt;Enter on its object. Each handler here logs
	/// its state name.
	/// </summary>
	public List<string> calls = new List<string>();
	void OnAEnter(float time) { calls.Add("A"); }
	void OnBEnter(float time) { calls.Add("B"); }
}

public class RulesTests : FlowHarness
{
	// Issue 5: the game's own classes

	[Fact]
	public void StateMachineEntersOnlyOnChangeAndExitsOnlyAStateItEntered()
	{
		List<string> log = new List<string>();
		FiniteStateMachine.FSMObject fsm = new FiniteStateMachine.FSMObject();
		for(int i = 0; i < 2; i++)
		{
			// The for loop shares one i across all its passes, so each lambda needs its own copy
			// to log its own state.
			int s = i;
			fsm.AddState(s, (o, t) => log.Add("enter" + s), (o, t) => log.Add("exec" + s), (o, t) => log.Add("exit" + s));
		}
		// Setting the same state twice enters it only once. State 5 has no handlers, so moving to
		// it exits 1 and enters nothing. Moving on to 0 then skips any exit for 5 and enters 0,
		// and PrevState still records 5.
		fsm.State = 1;
		fsm.State = 1;
		fsm.Update();
		fsm.State = 5;
		fsm.State = 0;
		Assert.Equal(new[] { "enter1", "exec1", "exit1", "enter0" }, log);
		Assert.Equal(5, fsm.PrevState);
	}

	[Fact]
	public void StateMachineComponentEntersItsStartStateInStart()
	{
		FsmProbe probe = null;
		Engine.Build(delegate
		{
			GameObject go = new GameObject("Probe");
			FiniteStateMachine fsm = go.AddComponent<FiniteStateMachine>();
			fsm.stateNames = new[] { "A", "B" };
			fsm.startState = 1;
			probe = go.AddComponent<FsmProbe>();
		});
		// Build has added the component but Start has not run, so nothing is entered until the
		// first frame.
		Assert.Empty(probe.calls);
		Engine.Frame();
		Assert.Equal(new[] { "B" }, probe.calls);
	}

	[Fact]
	public void PauseStopsGameTimeAndTheMultiplierScalesIt()
	{
		TimeManager.TimeSource time = TimeManager.Instance.MasterSource;
		Engine.Frame();
		float total = time.TotalTime;
		time.Pause();
		Engine.Wait(1.0f);
		Assert.Equal(0.0f, time.DeltaTime);
		Assert.Equal(total, time.TotalTime);
		time.Resume();
		// A 0.02 s step gives a delta of 0.001 after key 1, which is a scale of 0.05. After key 2
		// the delta is back to the full 0.02.
		Run("key 1", "wait 0.02");
		Assert.Equal(0.001f, time.DeltaTime, 5);
		Run("key 2", "wait 0.02");
		Assert.Equal(0.02f, time.DeltaTime, 5);
	}

	[Fact]
	public void SoundOffSilencesSoundsAndMusicUntilSoundOn()
	{
		// This click turns sound off. Clearing the printed lines drops any earlier sound lines,
		// and clicking btSoundOff turns sound back on and starts the in-game music at once.
		Run("click btSoundOn");
		printed.Clear();
		Run("click btPlaySP", "wait 3", "click btPlayTutorial", "press", "wait 1.2", "release");
		Assert.False(Printed("sound:"));
		Run("click btSoundOff");
		Assert.True(Printed("sound: ingame_music"));
		Assert.True(SoundsManager.Instance.SoundsActive);
	}

	[Fact]
	public void ContinueLoadsTheNextLevelInPlayOrderWithTheSameManagers()
	{
		Restart(3, 50000);
		GameObject managers = GameObject.Find("Managers");
		// LevelNames holds the play order, and it need not follow scene numbers: the step after
		// level_4 is level_12. The Managers object is the same instance throughout, parented to
		// LevelRoot, and tfLevel shows the step counted from 1.
		Run("click btContinueSP", "wait 3");
		Assert.Equal("level_4", Application.loadedLevelName);
		Run("key 7", "click btContinue", "wait 3", "key Space");
		Assert.Equal("level_12", Application.loadedLevelName);
		Assert.Same(managers, GameObject.Find("Managers"));
		Assert.Same(LevelRoot.Instance.transform, managers.transform.parent);
		Assert.Equal(BM3_Interface.IngamePage, Ui.State);
		Assert.Contains("tfLevel: \"5\"", Screen);
	}

	[Theory]
	[InlineData(100.0f, "1:40")]
	[InlineData(9.5f, "0:09")]
	[InlineData(-3.0f, "0:00")]
	public void TimeIsShownAsMinutesAndSeconds(float seconds, string text)
	{
		// Fractions of a second are dropped, so 9.5 gives 0:09, and negative times show as 0:00.
		Assert.Equal(text, SBS.Core.StringUtils.MillisecondsToTime(seconds, false));
	}

	// Issue 6: localization

	[Theory]
	[InlineData("{ingame_fast_shot}+500", "Fast shot!+500")]
	[InlineData("{hud_time} / {hud_score}", "Time / Score")]
	[InlineData("500", "500")]
	[InlineData("{no_such_key}", "{no_such_key}")]
	public void TextsHaveTheirKeysTranslated(string text, string shown)
	{
		TextField field = new TextField();
		Find<LocalizationUtils>("Managers").AddTranslationText(field, text);
		// Keys in braces are replaced, several in one text included. Plain text stays as it is,
		// and an unknown key stays in its braces.
		Assert.Equal(shown, field.text);
	}

	[Fact]
	public void ALanguageChangeRedrawsEveryVisibleText()
	{
		Run("click btPlaySP", "wait 3", "click btPlayTutorial", "key P", "wait 0.5");
		string before = Screen;
		Run("key A");
		// Every line holding quoted text with letters must change after key A. Key S must bring
		// back exactly the earlier screen.
		foreach(string line in before.Split('\n'))
			if(Regex.IsMatch(line, ": \".*[A-Za-z]"))
				Assert.DoesNotContain(line, Screen);
		Assert.Contains("tfPopup: \"Pausa\"", Screen);
		Run("key S");
		Assert.Equal(before, Screen);
	}

	[Theory]
	[InlineData(SystemLanguage.Italian, true)]
	[InlineData(SystemLanguage.French, false)]
	public void TheFlagSwapsEnglishAndASupportedPlayerLanguage(SystemLanguage language, bool flagShown)
	{
		Application.systemLanguage = language;
		// The finally block puts the language back to English even when Boot throws.
		try
		{
			Program.Boot();
		}
		finally
		{
			Application.systemLanguage = SystemLanguage.English;
		}
		Assert.Equal(flagShown, Screen.Contains("mcLangFlags"));
		if(!flagShown)
		{
			Assert.Contains("tfText: \"Play\"", Screen);
			return;
		}
		// The flag shows the other language: EN while the Italian texts are up, and each click
		// swaps the two.
		Assert.Contains("mcLangFlags [EN]", Screen);
		Assert.Contains("tfText: \"Gioca\"", Screen);
		Run("click mcLangFlags");
		Assert.Contains("mcLangFlags [IT]", Screen);
		Assert.Contains("tfText: \"Play\"", Screen);
		Run("click mcLangFlags");
		Assert.Contains("tfText: \"Gioca\"", Screen);
	}

	[Theory]
	[InlineData("menu", "mcFlagMenuAnim")]
	[InlineData("popup", "mcFlagPopup")]
	public void TheSelectorSetByThePageOpensOnTheNextStartPage(string selector, string opened)
	{
		Run("send Interface SetLangSelector " + selector);
		Assert.DoesNotContain("mcLangFlags", Screen);
		// The selector set by the message does not show on the page at hand. Quitting back to the
		// start page shows the flag, and only a click on it opens the chosen selector.
		Run("click btPlaySP", "wait 3", "click btQuit", "click btYes");
		Assert.DoesNotContain(opened, Screen);
		Run("click mcLangFlags");
		Assert.Contains(opened, Screen);
		Assert.Contains("mcLang13", Screen);
	}
}
