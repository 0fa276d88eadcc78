/*
 * Checks debug keys each frame and applies cheats: time scaling, camera locking, a level-wide
 * reset, forced interface pages, a language switch, and messages to the game managers. Each key is
 * tested on its own, so several can fire on the same frame.
 */
using UnityEngine;

public class CheatsManager : MonoBehaviour 
{
	#region external refs
	private BM3_Interface interfaces;
	#endregion
	
	#region callbacks
	void OnLevelStarted_Managers()
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<BM3_Interface>();
	}
	#endregion
	
	#region unity
	void Update()
	{
		HandleCheats();
	}
	
	void HandleCheats () 
	{
		
		if(Input.GetKeyDown("1"))
		{
			// A multiplier of 0.05 runs master time at one twentieth of normal speed; key 2
			// restores it to 1.
			TimeManager.Instance.MasterSource.TimeMultiplier = 0.05f;
		}
			
		if(Input.GetKeyDown("2"))
		{
			TimeManager.Instance.MasterSource.TimeMultiplier = 1;
		}
			
		if(Input.GetKeyDown("3"))
		{
			LevelRoot.Instance.BroadcastMessage("LockCamera");
		}
			
		if(Input.GetKeyDown("4"))
		{
			LevelRoot.Instance.BroadcastMessage("UnlockCamera");
		}
			
		if(Input.GetKeyDown("5"))
		{
			// BroadcastMessage calls OnReset on every component of the LevelRoot object and its
			// children that defines it.
			LevelRoot.Instance.BroadcastMessage("OnReset");
		}
		
		if(Input.GetKeyDown("6"))
		{
			GameObject.FindGameObjectWithTag("Interface").GetComponent<BM3_Interface>().State = BM3_Interface.NegRewardPage;
		}
		
		if(Input.GetKeyDown("7"))
		{
			GameObject.FindGameObjectWithTag("Interface").GetComponent<BM3_Interface>().State = BM3_Interface.RewardPage;
		}
		
		if(Input.GetKeyDown("8"))
		{
			GameObject.FindGameObjectWithTag("Interface").GetComponent<BM3_Interface>().State = BM3_Interface.FinalRewardPage;
		}
        
        if (Input.GetKeyDown(KeyCode.A))
        {
            Localizations.Instance.changeLanguage("it");
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            Localizations.Instance.changeLanguage("en");
        }
		
		if(Input.GetKeyDown(KeyCode.T))
		{
			// SendMessage runs the method on every component of the GameManagers object that
			// defines it, and logs an error if none does.
			GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>().SendMessage("GameplayTimeDownCheat");
		}

		if(Input.GetKeyDown(KeyCode.F))
		{
			GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_OffgameSoundsManager>().SendMessage("SilenceMusicCheat");
		}
	}
	#endregion
}
