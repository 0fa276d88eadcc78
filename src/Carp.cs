/*
 * Starts the carp's default animation 15% into its length when a session begins.
 */
using UnityEngine;

public class Carp : MonoBehaviour 
{
	protected float loopStartTime;
	protected float animTimer;
	#region unity
	void Awake()
	{
		
	}
	void Start () 
	{
		
	}
	#endregion
	
	#region callbacks
	void OnInitSession()
	{
		animation.Play();
		// Setting normalizedTime after Play jumps into the clip instead of starting at its first
		// frame.
		animation[animation.clip.name].normalizedTime = 0.15f;
	}
	#endregion
	
	void Update () 
	{
		float dTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	void StartTimer()
	{
		if(animTimer < 0)
			animTimer = TimeManager.Instance.MasterSource.TotalTime;
	}
}
