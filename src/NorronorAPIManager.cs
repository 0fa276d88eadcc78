using UnityEngine;

/// <summary>
/// The game's bridge to the portal page, which owns the high-score list. Scores go to the page
/// through Application.ExternalCall ("showHighscores(score, name)", "saveHighscore(score)"); the
/// page answers with SendMessage to "Managers": PageReady when the game may run, HighscoreSaved
/// after a save. Away from the portal nobody answers, so a save is taken as done at once.
/// </summary>
public class NorronorAPIManager : MonoBehaviour
{
	public class HighscoreData
	{
		public int score;
		public string name;

		public HighscoreData(int _score, string _name)
		{
			score = _score;
			name = _name;
		}
	}

	public static bool IsOnNorronor()
	{
		return Application.absoluteURL != null && Application.absoluteURL.Contains("norronor.com");
	}

	private void ShowHighscores(HighscoreData data)
	{
		Application.ExternalCall("showHighscores", data.score, data.name);
	}

	private void SaveHighscore(int score)
	{
		Application.ExternalCall("saveHighscore", score);
		if(!IsOnNorronor())
			HighscoreSaved();
	}

	// The page's answers

	private void PageReady()
	{
		GetComponent<BM3_GameManager>().canProcede = true;
	}

	private void HighscoreSaved()
	{
		GameObject.FindGameObjectWithTag("Interface").SendMessage("ShowContinueButtons");
	}
}
