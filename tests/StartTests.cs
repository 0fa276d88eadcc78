/*
 * Two xUnit tests drive the game through Harness: one checks the start screen right after boot,
 * the other clicks play and follows the loading screen into level one, its tutorial popup and the
 * starting HUD.
 */
using Xunit;

public class StartTests : Harness
{
	[Fact]
	public void BootShowsTheStartPageWithMenuMusic()
	{
		Assert.Contains("btPlaySP", Screen);
		Assert.Contains("More games", Screen);
		Assert.Contains("btHighscore", Screen);
		Assert.Contains("btSoundOn", Screen);
		Assert.DoesNotContain("btContinueSP", Screen);
		Assert.True(Printed("sound: menu_music"));
	}

	[Fact]
	public void PlayGoesThroughLoadingIntoLevelOne()
	{
		Run("click btPlaySP");
		Assert.Contains("mcLoading", Screen);
		Run("wait 1");
		Assert.Equal("level_1", UnityEngine.Application.loadedLevelName);
		Assert.Contains("mcPopupTutorial", Screen);
		Assert.Equal(100.0f, Find<BM3_GameManager>("Managers").GameplayTime);
		Run("click btPlayTutorial");
		Assert.Contains("tfScore: \"0\"", Screen);
		Assert.Contains("tfLevel: \"1\"", Screen);
		// 100 seconds of gameplay time reads as 1:40, and the pattern also accepts 1:39 in case a
		// second has elapsed by the time the screen is read.
		Assert.Matches("tfTime: \"1:(40|39)\"", Screen);
	}
}
