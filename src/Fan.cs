/*
 * A fan opened by FanTrigger through OpenFan, which plays the open animation and turns on two red
 * colliders. A valid hit tells the trigger to remove itself. While the close animation runs,
 * Update turns off the large collider past 69% and the small one past 91%, so the hit area shrinks
 * as the fan folds.
 */
using UnityEngine;

public class Fan : MonoBehaviour 
{
	protected BM3_GameManager gameManager;
	
	public GameObject redCollider;
	public GameObject redColliderSmall;
	
	protected GameObject fanTrigger;
	
	#region callbacks

	void OnHit()
	{
		if(gameManager.HitInvalidPart)
			return;
		
		// communicating to fan trigger that it can destroy
		fanTrigger.BroadcastMessage("DestroyFanTrigger");
	}
	
	void OpenFan(GameObject _fanTrigger)
	{
		animation.Play("open_fan");
        gameObject.SendMessage("PlaySound", 1);
		redCollider.active = true;
		redColliderSmall.active = true;
		fanTrigger = _fanTrigger;
	}
	
	void CloseFan()
	{
		animation.Play("close_fan");
        gameObject.SendMessage("PlaySound", 2);
	}
	
	void OnReset()
	{
		redColliderSmall.active = false;
		redCollider.active = false;
		// The colliders are turned off at once here, not through the thresholds in Update.
		animation.Play("close_fan");
	}
	#endregion
	
	#region unity

	void Awake () 
	{
	}
	
	void Start () 
	{
		// Closing runs at 1.5 times speed, so the collider thresholds in Update are reached
		// sooner.
		animation["close_fan"].speed = 1.5f;
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
	}
	
	void Update () 
	{
		if(animation.IsPlaying("close_fan"))
		{
			if(animation["close_fan"].normalizedTime > 0.69f)	
			{
				redCollider.active = false;
			}
			
			if(animation["close_fan"].normalizedTime > 0.91f)
			{
				redColliderSmall.active = false;
			}
		}
	}

	#endregion
	
}
