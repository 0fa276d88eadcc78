/*
 * Keeps this object on followTr's position and rotation every frame until a valid hit arrives,
 * then leaves it where physics puts it until OnReset.
 */
using UnityEngine;

public class Umbrella : MonoBehaviour 
{
	protected BM3_GameManager gameManager;
	
	protected bool isHit;
	
	public Transform followTr;
	
	void OnHit()
	{
		// Invalid hits are ignored, so the umbrella keeps following.
		if(gameManager.HitInvalidPart == false)
		{
			isHit = true;
		}
	}
	
	void OnReset()
	{
		isHit = false;
	}
	
	void Awake () 
	{
	}
	
	// Use this for initialization
	void Start () 
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
		
		gameObject.transform.position = followTr.position;
		gameObject.transform.rotation = followTr.rotation;
	}
	
	void Update () 
	{
		if(isHit == false)
		{
			gameObject.transform.position = followTr.position;
			gameObject.transform.rotation = followTr.rotation;
		}
	}
}
