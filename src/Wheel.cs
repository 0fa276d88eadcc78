using UnityEngine;

public class Wheel : MonoBehaviour 
{
	protected bool wheelSoundsPlayed;
	
	protected float animStartTime = -1.0f;

	public AudioSource wheelSource;
	public AudioClip wheelClip;
	
	void OnTriggerHit()
	{
		// The wheel starts one second after the trigger hit.
		animStartTime = TimeManager.Instance.MasterSource.TotalTime + 1.0f;
	}
	
	void Awake () 
	{
		
	}
	
	// Use this for initialization
	void Start () 
	{
		// Reset sounds played
		wheelSoundsPlayed = false;
		
		// These speeds slow both clips below their authored rate.
		animation["wheelLoop"].speed = 0.7f;
		animation["wheelStart"].speed = 0.75f;
		
		// Setup audio source for the wheel
		wheelSource.volume = 1.0f;
		wheelSource.loop = true;
		wheelSource.clip = wheelClip;
	}
	
	// Update is called once per frame
	void Update () 
	{
		float masterTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// Wait one second after the trigger hit
		// before playing anims and sounds of this wheel
		if(animStartTime > 0.0f && masterTime > animStartTime)
		{
			animStartTime = -1.0f;
			animation.Play("wheelStart");
			
			if(wheelSoundsPlayed == false)
			{
				// wheelSoundsPlayed is never set to true here, so this check always passes and the
				// Stop below never runs.
				SoundsManager.Instance.PlaySource(wheelSource);
			}
		}
		
		// Check the start anim update state
		if(animation.IsPlaying("wheelStart"))
		{
			if(animation["wheelStart"].normalizedTime >= 1)
			{
				// When the start clip finishes, the loop clip takes over.
				animation.Play("wheelLoop");
			}
			
			if(wheelSoundsPlayed == true)
			{
				wheelSource.Stop();
			}
		}
	
	}
	
	// Clear all states
	void OnReset()
	{
		animStartTime = -1.0f;
		animation.Stop();
		wheelSource.Stop();
	}
}
