/*
 * Drives the game end to end with scripted steps (clicks on named clips, key presses, waits and
 * sent messages) and then checks the screen text, the printed page calls, the loaded scene and
 * object state. FlowHarness adds two helpers: a Ui accessor and a Shoot that passes fixed second
 * and third arguments to the harness's three-argument Shoot and then waits. Each test depends on
 * the order of its steps, because later clicks only find buttons that earlier steps made visible.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Helpers shared by FlowTests and RulesTests.
/// </summary>
public abstract class FlowHarness : Harness
{
	/// <summary>
	/// Calls Find on every access instead of caching, so it always returns whatever object named
	/// Interface exists at that moment.
	/// </summary>
	protected BM3_Interface Ui { get { return Find<BM3_Interface>("Interface"); } }

	/// <summary>
	/// The default three-second wait is lengthened or shortened where a test needs the state at a
	/// particular moment: 8.0 to reach a level's end, or 2.0 and 0.6 to look while the shot is
	/// still in flight.
	/// </summary>
	protected void Shoot(int x, float after = 3.0f)
	{
		Shoot(x, 300, 0.44f);
		Run("wait " + after);
	}
}

public class FlowTests : FlowHarness
{
	[Fact]
	public void FinalPageAfterTheLastLevelShowsAverageAccuracyAndResetsProgress()
	{
		Restart(15, 50000, 0, 80);
		Run("click btContinueSP", "wait 3", "key Space");
		Assert.Equal("level_10", Application.loadedLevelName);
		Shoot(400);
		Shoot(551);
		Shoot(249, 8.0f);
		Assert.Contains("Level 16 completed!", Screen);
		// The total is read before Space so that the checks below can show that the final page
		// adds 810 to it, and sends that same sum to the page.
		int total = Ui.PlayerData.GetTotalScore();
		Run("key Space");
		// (15 * 80 + 100) / 16 = 81
		Assert.Contains("tfAccuracy: \"81%\"", Screen);
		Assert.Contains("tfTotalScore: \"" + (total + 810) + "\"", Screen);
		Assert.True(Printed("page: saveHighscore(" + (total + 810) + ")"));
		// Checked through a new PlayerPersistentData instead of Ui.PlayerData, so the reset has to
		// reach whatever a fresh instance reads.
		Assert.Equal(0, new BM3_Interface.PlayerPersistentData().GetCurrentLevel());
		Run("click btPlayAgain");
		// After the reset there is nothing to continue, so the menu shows btPlaySP without
		// btContinueSP.
		Assert.Contains("btPlaySP", Screen);
		Assert.DoesNotContain("btContinueSP", Screen);
	}

	[Fact]
	public void ContinueAfterARestartOpensTheSavedLevelWithTheSavedTotal()
	{
		// Progress saved at the last level's reward page leaves nothing to continue.
		Restart(16, 50000);
		Assert.DoesNotContain("btContinueSP", Screen);
		Restart(1, 50000);
		Run("click btContinueSP", "wait 3", "key Space");
		Assert.Equal("level_2", Application.loadedLevelName);
		Assert.Contains("tfScore: \"50000\"", Screen);
		Assert.Contains("tfLevel: \"2\"", Screen);
	}

	[Fact]
	public void PauseResumeAndQuitInGame()
	{
		Run("click btPlaySP", "wait 3", "click btPlayTutorial", "wait 0.5", "key P");
		Assert.Contains("tfPopup: \"Paused\"", Screen);
		float time = Find<BM3_GameManager>("Managers").GameplayTime;
		// While paused, GameplayTime has to stay exactly the same across a two-second wait; the
		// check allows no tolerance.
		Run("wait 2");
		Assert.Equal(time, Find<BM3_GameManager>("Managers").GameplayTime);
		Run("key P");
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);
		Run("click btPause");
		Assert.True(TimeManager.Instance.MasterSource.IsPaused);
		Run("click btPlay");
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);
		// Help pauses the game, so the btPlay click below resumes it before the quit dialog is
		// opened.
		Run("click btHelp");
		Assert.Contains("mcRollPaperIngame [help]", Screen);
		Assert.True(TimeManager.Instance.MasterSource.IsPaused);
		Run("click btPlay", "click btQuit");
		Assert.Contains("Quit the game?", Screen);
		Run("click btNo");
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);
		Assert.Contains("btPause", Screen);
		Run("click btQuit", "click btYes");
		Assert.Contains("btPlaySP", Screen);
		Assert.Equal(BM3_CameraManager.CamStates.slideshow, Find<BM3_CameraManager>("MainCamera").CamState);
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);
	}

	[Fact]
	public void HelpPagesSoundAndPageCallsOffGameOnly()
	{
		Run("click btHelp");
		Assert.Contains("mcPopupOffgameText [help]", Screen);
		Run("click btBack");
		Assert.DoesNotContain("[help]", Screen);
		Run("click btSoundOn");
		Assert.False(SoundsManager.Instance.MusicActive);
		Assert.Contains("btSoundOff", Screen);
		// Clearing printed means the following checks see only what the next click prints.
		printed.Clear();
		Run("click btSoundOff");
		Assert.True(SoundsManager.Instance.SoundsActive);
		Assert.True(Printed("sound: menu_music"));
		Run("click btMoreGames", "click mcNorronor");
		// Each of the two link buttons opens a window through the page, so exactly two window.open
		// calls are expected.
		Assert.Equal(2, printed.FindAll(line => line.Contains("page: window.open")).Count);
		Run("click btPlaySP", "wait 3", "click btPlayTutorial");
		printed.Clear();
		// In the game, the logo prints no page call, unlike the link buttons on the menu.
		Run("click mcNorronorLogo");
		Assert.False(Printed("page:"));
		// Closing help must return to the screen beneath it, which shows a clip at its negreward
		// label.
		Run("key 6", "wait 0.5", "click btHelp");
		Assert.Contains("mcPopupOffgameText [help]", Screen);
		Run("click btBack");
		Assert.DoesNotContain("[help]", Screen);
		Assert.Contains("[negreward]", Screen);
	}

	[Fact]
	public void SecondTargetViewAndTargetsThatReactOnHitAreResetWhenTheLevelEnds()
	{
		Restart(1, 50000);
		Run("click btContinueSP", "wait 3", "key Space");
		// References are taken before any shooting so that the same objects can be checked again
		// after the level resets.
		GameObject view = GameObject.Find("SecondView");
		Transform body1 = GameObject.Find("target_1").transform.FindChild("body");
		Transform body2 = GameObject.Find("target_2").transform.FindChild("body");
		Animation wave = GameObject.Find("Flag").GetComponent<Animation>();
		BM3_CameraManager camera = Find<BM3_CameraManager>("MainCamera");

		Shoot(400, 2.0f);
		Assert.Equal(BM3_CameraManager.CamStates.secondTargetCamera, camera.CamState);
		// The camera counts as being at the second view when it is within 0.01 world units of the
		// SecondView object.
		Assert.True((view.transform.position - camera.transform.position).magnitude < 0.01f);
		Assert.False(body1.gameObject.active);
		Run("wait 2");
		Assert.Equal(BM3_CameraManager.CamStates.idle, camera.CamState);

		Shoot(551);
		Assert.Null(body2.parent);
		Assert.True(body2.position.y < 1.0f);
		// A second hit on the fallen piece before the reset does not detach it again.
		RaycastHit hit = Physics.RaycastAll(new Ray(body2.position - Vector3.forward, Vector3.forward), 2.0f)[0];
		GameObject.Find("target_2").SendMessage("OnHit", hit);

		// The short 0.6-second wait lets the test see the rebound and the flag's wave animation
		// before the level ends.
		Shoot(249, 0.6f);
		Assert.True(Find<ArrowsManager>("Root").Rebounded);
		Assert.True(wave.IsPlaying("wave"));

		Run("wait 8");
		Assert.Contains("Level 2 completed!", Screen);
		Assert.True(body1.gameObject.active);
		Assert.Equal("target_2", body2.parent.name);
		// Exact equality requires the piece to be put back at its starting world position, not
		// left where it fell.
		Assert.Equal(new Vector3(4.0f, 1.6f, 15.0f), body2.position);
		Assert.False(wave.IsPlaying("wave"));
		Assert.True(GameObject.Find("target_3").GetComponent<Target>().IsActiveTarget);
	}

	[Fact]
	public void HighScoresButtonCallsThePage()
	{
		Run("click btHighscore");
		Assert.True(Printed("page: showHighscores(0, )"));
	}

	[Fact]
	public void TimedOutLevelHandsItsScoreToThePageThenTryAgainRestartsIt()
	{
		Run("click btPlaySP", "wait 3", "click btPlayTutorial");
		Shoot(400);
		// The score is read before the time runs out, because that value is what the page must
		// receive in saveHighscore.
		int score = Find<BM3_GameManager>("Managers").Score;
		for(int i = 0; i < 20; i++)
			Run("key T");
		Run("wait 6");
		Assert.Contains("Time's up!", Screen);
		Assert.True(Printed("page: saveHighscore(" + score + ")"));
		Assert.Contains("btTryAgain", Screen);
		Assert.Contains("btMenu", Screen);
		Run("click btTryAgain");
		Assert.Contains("mcPopupTutorial", Screen);
		Run("click btPlayTutorial");
		Assert.Contains("tfScore: \"0\"", Screen);
		// Both 1:40 and 1:39 are accepted, since the timer may already have ticked once by the
		// time the screen is read.
		Assert.Matches("tfTime: \"1:(40|39)\"", Screen);
	}

	[Fact]
	public void OnThePortalTheGameWaitsForThePageAndItsAnswers()
	{
		// PAGE_URL is set only for Program.Boot and cleared in finally, so later tests boot
		// without it even if Boot throws.
		System.Environment.SetEnvironmentVariable("PAGE_URL", "http://www.norronor.com/games/bow");
		// As in a new process: no interface has named its camera yet.
		pumpkin.swf.MovieClipOverlayCameraBehaviour.overlayCameraName = "";
		try
		{
			Program.Boot();
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("PAGE_URL", null);
		}
		Run("wait 1", "click btPlaySP");
		// Until PageReady is sent, nothing is shown and the click only prints that no visible
		// button was found.
		Assert.Equal("", Screen);
		Assert.True(Printed("no visible button btPlaySP"));
		Run("send Managers PageReady");
		Run("click btPlaySP", "wait 3", "click btPlayTutorial", "key 6", "wait 1");
		// saveHighscore(0) is printed at once, but the end buttons only appear after
		// HighscoreSaved is sent.
		Assert.True(Printed("page: saveHighscore(0)"));
		Assert.DoesNotContain("btTryAgain", Screen);
		Run("send Managers HighscoreSaved");
		Assert.Contains("btTryAgain", Screen);
		Assert.Contains("btMenu", Screen);
	}
}
