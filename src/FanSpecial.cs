/*
 * A fan like Fan, without sounds, that copies the pose of followTr each frame until it is hit. The
 * first valid hit removes the trigger and freezes the fan where it is; later hits and OpenFan
 * calls are ignored until OnReset clears isHit.
 */
using UnityEngine;

public class FanSpecial : MonoBehaviour 
{
	protected BM3_GameManager gameManager;
	
	public GameObject redCollider;
	public GameObject redColliderSmall;
	
	protected GameObject fanTrigger;
	
	protected bool isHit;
	
	public Transform followTr;
	
	public float extraRotationAngle;
	#region callbacks

	void OnHit()
	{
		
		if(gameManager.HitInvalidPart)
			return;
		
		// Ensures DestroyFanTrigger is broadcast only once per reset cycle.
		if(isHit)
			return;
		
		// communicating to fan trigger that it can destroy
		fanTrigger.BroadcastMessage("DestroyFanTrigger");
		isHit = true;
		
	}
	
	void OpenFan(GameObject _fanTrigger)
	{
		if(isHit)
			return;
		
		animation.Play("open_fan");
		redCollider.active = true;
		redColliderSmall.active = true;
		fanTrigger = _fanTrigger;
	}
	
	void CloseFan()
	{
		animation.Play("close_fan");
	}
	
	void OnReset()
	{
		redColliderSmall.active = false;
		redCollider.active = false;
		isHit = false;
		animation.Play("close_fan");
	}
	#endregion
	
	#region unity
	void Awake () 
	{
	}
	
	void Start () 
	{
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
		
		if(!isHit)
		{
		
			gameObject.transform.position =  followTr.position;
			// The extra angle is applied after followTr's rotation, so it turns the fan about its
			// own local X axis.
			Quaternion rotQ = Quaternion.Euler(extraRotationAngle, 0.0F, 0.0F);
			gameObject.transform.rotation = followTr.rotation * rotQ;
		}
	}
	#endregion
}
