/*
 * Keeps this object at handleTr's position, and also its rotation if followRotation is set, until
 * OnHit arrives; OnReset makes it follow again.
 */
using UnityEngine;

public class WheelLantern : MonoBehaviour 
{
	protected bool hit;

	public Transform handleTr;
	public bool followRotation;
	
	void OnHit()
	{
		hit = true;
	}
	
	void OnReset()
	{
		hit = false;
	}
	
	void Awake () 
	{
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	void Update () 
	{
		if(hit == false)
		{
			gameObject.transform.position = handleTr.position;
			if(followRotation == true)
			{
				gameObject.transform.rotation = handleTr.rotation;
			}
		}
	}
}
