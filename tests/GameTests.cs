/*
 * Drives the whole game through Harness text commands (clicks, mouse moves, key presses and
 * waits), then checks the screen text, the printed sound lines, the camera state, the game state
 * and the saved PlayerPrefs. Each test starts from the boot done by the Harness constructor, with
 * an empty progress file. The helpers here look up the game and camera managers and bundle common
 * command sequences. Watch gathers the screens frame by frame, because a flyer text can appear and
 * vanish between two checks.
 */
using System.Text;
using UnityEngine;
using Xunit;
using Cam = BM3_CameraManager.CamStates;

/// <summary>
/// Jobs 1-5 of the game (new game; aim, draw, shoot; hits; timer; level complete) and their rules.
/// </summary>
public class GameTests : Harness
{
	/// <summary>
	/// Looked up on every read, so it always returns the object in the currently loaded scene.
	/// </summary>
	protected BM3_GameManager Game
	{
		get { return Find<BM3_GameManager>("Managers"); }
	}

	protected Cam Camera
	{
		get { return Find<BM3_CameraManager>("MainCamera").CamState; }
	}

	// Opens the level at that progress index from the start page (Play or Continue).
	protected void Open(int level)
	{
		// Restart saves "cl" as this index and boots again. Level 0 uses Play, and every other
		// level uses Continue, because Play resets "cl" and "ts" to 0, as the first test shows.
		Restart(level);
		Run(level == 0 ? "click btPlaySP" : "click btContinueSP", "wait 1");
	}

	protected void Play()
	{
		// Starts a new game, waits for level_1 to load, then closes the tutorial popup so that
		// play begins.
		Run("click btPlaySP", "wait 1", "click btPlayTutorial", "wait 0.3");
	}

	// Lets the game run frame by frame; returns every screen seen (flyers last a frame here).
	protected string Watch(float seconds)
	{
		// The screen before the first wait comes first. Then one screen is added after each 0.02 s
		// step, so Watch(1.0f) adds about fifty screens; rounding in the float sum of t can add
		// one more step.
		StringBuilder seen = new StringBuilder(Screen);
		for(float t = 0.0f; t < seconds; t += 0.02f)
		{
			Run("wait 0.02");
			seen.Append(Screen);
		}
		return seen.ToString();
	}

	// ---------- the jobs ----------

	[Fact]
	public void NewGameWipesProgressAndTheTutorialStartsPlay()
	{
		Restart(3, 4000, 4000);
		Assert.Contains("btContinueSP", Screen);
		Run("click btPlaySP");
		// The default of -1 tells a missing key apart from a stored 0.
		Assert.Equal(0, PlayerPrefs.GetInt("cl", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("ts", -1));
		// The loading clip shows right after the click, before any time passes.
		Assert.Matches(@"mcLoading \[frame \d+\]", Screen);
		Run("wait 1");
		Assert.Equal("level_1", Application.loadedLevelName);
		Assert.Contains("mcPopupTutorial", Screen);
		// While the tutorial popup is up, the camera plays its slideshow and there is no Player
		// yet. The tutorial button adds the Player and switches the camera to idle.
		Assert.Equal(Cam.slideshow, Camera);
		Assert.True(Find<Animation>("MainCamera").IsPlaying("camera_anim_1"));
		Assert.Null(GameObject.Find("Player"));
		Run("click btPlayTutorial");
		Assert.DoesNotContain("mcPopupTutorial", Screen);
		Assert.Contains("tfScore: \"0\"", Screen);
		Assert.Equal(Cam.idle, Camera);
		Assert.NotNull(GameObject.Find("Player"));
	}

	[Fact]
	public void MouseAimsHoldingDrawsAndReleaseShoots()
	{
		Play();
		Transform view = GameObject.Find("MainCamera").transform;
		Run("mouse 551 300");
		Assert.InRange(view.localEulerAngles.y, 14.0f, 16.0f);
		Run("mouse 800 560");
		// The second argument is a precision of one decimal place. A pitch of 345 is -15 degrees,
		// wrapped into the 0 to 360 range of localEulerAngles.
		Assert.Equal(30.0f, view.localEulerAngles.y, 1);
		Assert.Equal(345.0f, view.localEulerAngles.x, 1);
		// Half a second into the draw, drawn_bow has sounded and the field of view has moved into
		// the checked range. The looping sound follows by 0.9 s, and no arrow leaves while the
		// button is held.
		Run("mouse 400 300", "press", "wait 0.5");
		Assert.True(Printed("sound: drawn_bow"));
		Assert.InRange(Find<Camera>("MainCamera").fieldOfView, 44.5f, 46.9f);
		Run("wait 0.4");
		Assert.True(Printed("sound: loop_bow"));
		Assert.False(Printed("sound: launch_arrow"));
		Run("release", "wait 0.3");
		Assert.True(Printed("sound: launch_arrow"));
		Assert.True(GameObject.Find("Arrow").transform.position.z > 4.0f);
	}

	[Fact]
	public void CentreHitScoresWithFastShotBonusThenTheNextShotComes()
	{
		Play();
		// Shoot with its default 0.2 s hold waits 0.96 s before releasing. A centre hit scores
		// 500, and the fast-shot bonus adds 500, for 1000.
		Shoot(400, 300);
		string seen = Watch(0.7f);
		Assert.Equal(Cam.target, Camera);
		Assert.Contains("tfText: \"500\"", seen);
		Assert.Contains("tfText: \"Fast shot!+500\"", seen);
		Assert.Contains("tfScore: \"1000\"", Screen);
		Assert.True(Printed("sound: fast_shot_"));
		// Once the target close-up has ended, the camera is idle and the game waits for the next
		// shot.
		Run("wait 1.2");
		Assert.Equal(Cam.idle, Camera);
		Assert.Equal(BM3_GameManager.GameStates.PrepareShot, Game.GameState);
	}

	[Fact]
	public void TimerTurnsRedWithHurryUpAndTimeUpEndsTheLevel()
	{
		Play();
		Shoot(400, 300);
		Run("wait 2");
		// The test depends on sixteen T presses leaving the timer just short of its red phase. It
		// must still be plain here and turn red within the next 4 s of play.
		for(int i = 0; i < 16; i++)
			Run("key T");
		Assert.DoesNotContain("(red)", Screen);
		Assert.False(Printed("sound: hurry_up"));
		string seen = Watch(4.0f);
		Assert.Contains("(red)", seen);
		Assert.Contains("tfText: \"Hurry up!\"", seen);
		Assert.True(Printed("sound: hurry_up"));
		// Sixteen more seconds run the clock out. After 4.5 s the result page shows the score of
		// the single shot as the total.
		seen = Watch(16.0f);
		Assert.Contains("tfText: \"Time's up!\"", seen);
		Assert.True(Printed("sound: negative_jingle"));
		Run("wait 4.5");
		Assert.Contains("tfLevelLabel: \"Time's up!\"", Screen);
		Assert.Contains("tfTotalScore: \"1000\"", Screen);
	}

	[Theory]
	[InlineData(0, "click btContinue")]
	[InlineData(4, "key Space")]
	public void HittingAllTargetsCompletesTheLevelAndContinueLoadsTheNext(int level, string next)
	{
		// Space ends the slideshow. The three aims are the three targets of these levels, and a 2
		// s wait after each shot lets its close-up end.
		Open(level);
		Run("key Space", "wait 0.3");
		Shoot(400, 300);
		Run("wait 2");
		Shoot(551, 300);
		Run("wait 2");
		Shoot(249, 300);
		string seen = Watch(2.0f);
		Assert.Contains("tfText: \"Level completed!\"", seen);
		Assert.True(Printed("sound: positive_jingle"));
		Run("wait 4.5");
		// The label counts levels from 1. "cl" becomes level + 1, so the next Continue opens
		// LevelNames[level + 1].
		Assert.Contains("tfLevelLabel: \"Level " + (level + 1) + " completed!\"", Screen);
		Assert.Contains("tfCurrentScore: \"3000\"", Screen);
		Assert.Contains("tfAccuracy: \"100%\"", Screen);
		Assert.Equal(level + 1, PlayerPrefs.GetInt("cl", -1));
		Run(next, "wait 1");
		Assert.Equal(BM3_Interface.LevelNames[level + 1], Application.loadedLevelName);
		Assert.Contains("mcPopupTutorial", Screen);
	}

	// ---------- the rules ----------

	[Theory]
	[InlineData(0, "press", false)]
	[InlineData(0, "key Space", true)]
	[InlineData(1, "press", true)]
	public void SlideshowStartsPlayOnSpaceOrOnAClickBeyondLevelOne(int level, string command, bool starts)
	{
		Open(level);
		// On the first level a click does not end the slideshow, but Space does. On later levels a
		// click also ends it. tfScore appears only on the in-game HUD.
		Run(command, "release", "wait 0.1");
		Assert.Equal(BM3_Interface.LevelNames[level], Application.loadedLevelName);
		Assert.Equal(starts ? Cam.idle : Cam.slideshow, Camera);
		Assert.Equal(starts, Screen.Contains("tfScore"));
	}

	[Theory]
	[InlineData(400, 1000, "tfText: \"500\"")]
	[InlineData(412, 700, "tfText: \"200\"")]
	[InlineData(423, 0, "tfText: \"Miss!\"")]
	[InlineData(551, 0, null)]
	public void RedScores500WhiteScores200AndOtherPartsNothing(int x, int score, string flyer)
	{
		Play();
		// target_2 gets a part in front of its rings.
		Scenes.Box("frame", GameObject.Find("target_2"), new Vector3(0.0f, 0.0f, -0.2f), new Vector3(1.7f, 1.7f, 0.05f));
		// 1000 and 700 are ring scores of 500 and 200, each plus the 500 fast-shot bonus. At 423
		// the shot lands outside the rings and still shows "Miss!". At 551 it strikes the added
		// frame, so no flyer shows at all. The camera goes to the close-up in every row.
		Shoot(x, 300);
		string seen = Watch(1.0f);
		Assert.Equal(Cam.target, Camera);
		Assert.Contains("tfScore: \"" + score + "\"", Screen);
		if(flyer == null)
			Assert.DoesNotContain("tfText", seen);
		else
			Assert.Contains(flyer, seen);
	}

	[Fact]
	public void ATargetThatCountsAndIsAlsoForcedToRegisterIsListedOnce()
	{
		Play();
		Target extra = Scenes.AddTarget("target_4", new Vector3(8.0f, 1.6f, 15.0f));
		extra.forceRegister = true;
		// The short wait lets the new target register before the list is read.
		Run("wait 0.1");
		TargetsManager targets = Find<TargetsManager>("TargetsManager");
		Assert.Single(targets.targetsList, target => target == extra);
	}

	[Theory]
	[InlineData(0.2f, 500)]
	[InlineData(0.6f, 200)]
	[InlineData(1.1f, 100)]
	[InlineData(1.6f, 0)]
	public void FastShotBonusFallsWithTheTimeTheFullDrawWasHeld(float hold, int bonus)
	{
		Play();
		// The hold is counted after the full draw. Shoot waits 0.76 + hold, so 1.6 leaves no
		// bonus, and the flyer shows only when there is a bonus.
		Shoot(400, 300, hold);
		string seen = Watch(1.0f);
		Assert.Contains("tfScore: \"" + (500 + bonus) + "\"", Screen);
		Assert.Equal(bonus > 0, seen.Contains("tfText: \"Fast shot!+" + bonus + "\""));
	}

	[Theory]
	[InlineData(100, true)]
	[InlineData(560, false)]
	public void GroundPlantsTheArrowAndAFarArrowIsLostThenTheNextShotComes(int y, bool ground)
	{
		Play();
		// Aiming at y 100 plants the arrow in the ground, while y 560 sends it away unseen. Either
		// way a fresh arrow waits near z 0 and nothing is scored.
		Shoot(400, y);
		Run("wait 1.5");
		Assert.Equal(ground, Printed("sound: arrow_ground"));
		Assert.Equal(ground, GameObject.Find("fxGrassPuff(Clone)") != null);
		Assert.Equal(Cam.idle, Camera);
		Assert.Equal(BM3_GameManager.GameStates.PrepareShot, Game.GameState);
		Assert.InRange(GameObject.Find("Arrow").transform.position.z, 0.0f, 1.0f);
		Assert.Contains("tfScore: \"0\"", Screen);
	}

	[Fact]
	public void AccuracyCountsValidHitsOverShotsNotCancelledDraws()
	{
		Play();
		// A release at 0.3 s comes before the 0.7 s full draw, so no arrow leaves and no shot is
		// counted.
		Run("press", "wait 0.3", "release", "wait 0.3");
		Assert.False(Printed("sound: launch_arrow"));
		Shoot(400, 300);
		Run("wait 2");
		Shoot(573, 300);
		Run("wait 2");
		Shoot(400, 100);
		Run("wait 1");
		// One hit (centre) out of three shots (573 misses, y 100 goes into the ground); the
		// integer result is 33.
		Assert.Equal(33, Game.Accuracy);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(99999)]
	public void RewardTotalAddsTimeAndAccuracyAndIsSavedWithTheBest(int best)
	{
		Restart(0, 0, best);
		Play();
		// 573 misses and the other three hit, which gives 3000 points and 3 of 4 shots, 75
		// percent, worth 750.
		foreach(int x in new int[] { 573, 400, 551, 249 })
		{
			Shoot(x, 300);
			Run("wait 2");
		}
		Run("wait 4.5");
		// The cast applies before the multiply, so only whole seconds count. For example, 85.7
		// seconds left gives 85 * 10 = 850.
		int time = (int)Game.GameplayTime * 10;
		int total = 3000 + time + 750;
		Assert.Contains("tfTimeSavedScore: \"" + time + "\"", Screen);
		Assert.Contains("tfAccuracy: \"75%\"", Screen);
		Assert.Contains("tfAccuracyScore: \"750\"", Screen);
		Assert.Contains("tfTotalScore: \"" + total + "\"", Screen);
		Assert.Equal(1, PlayerPrefs.GetInt("cl", -1));
		Assert.Equal(total, PlayerPrefs.GetInt("ts", -1));
		// The best score is kept when it is higher, so 99999 survives and 0 is replaced by the
		// total.
		Assert.Equal(System.Math.Max(best, total), PlayerPrefs.GetInt("bs", -1));
		Assert.Equal(75, PlayerPrefs.GetInt("ac0", -1));
	}

	[Fact]
	public void ClockRunsOnlyInPlayNotPausedNorDuringTheTargetCloseUp()
	{
		Run("click btPlaySP", "wait 3");
		// The clock stays at 100 through loading and the tutorial popup. It then runs for about a
		// second of play, stands still while P pauses, and stands still again during the close-up
		// at Cam.target.
		Assert.Equal(100.0f, Game.GameplayTime);
		Run("click btPlayTutorial", "wait 1");
		Assert.InRange(Game.GameplayTime, 98.9f, 99.1f);
		Run("key P", "wait 1");
		Assert.InRange(Game.GameplayTime, 98.9f, 99.1f);
		Run("key P");
		Shoot(400, 300);
		Run("wait 0.6");
		Assert.Equal(Cam.target, Camera);
		float time = Game.GameplayTime;
		Run("wait 0.5");
		Assert.Equal(time, Game.GameplayTime);
	}
}
