/*
 * Raises a water surface and two boats in steps, one step per OnTriggerHit message. The first
 * three hits set target heights of 0.92, 1.03 and 1.352, and the rise begins 1.05 after each hit.
 * OnReset restores the start position and sets the target back to it.
 */
using UnityEngine;

public class WaterTub : MonoBehaviour 
{
	protected int waterLevel;

	protected float waterRaiseTime = -1.0f;
	
	protected Vector3 startPosition;
	
	public GameObject boat1;
	public GameObject boat2;
	
	protected float waterYTo;
	
	void OnTriggerHit()
	{
		waterLevel++;
		
		// A fourth or later hit keeps the previous target height, so the water does not rise
		// further.
		switch(waterLevel)
		{
		case 1:
			waterYTo = 0.92f;
			break;
		case 2:
			waterYTo = 1.03f;
			break;
		case 3:
			waterYTo = 1.352f;
			break;
		}
		
		waterRaiseTime = TimeManager.Instance.MasterSource.TotalTime + 1.05f;
	}
	
	void OnReset()
	{
		transform.position = startPosition;
		
		waterLevel = 0;
		
		// waterRaiseTime is not cleared here, but with the target at the start height the check in
		// Update stops any further rise.
		waterYTo = startPosition.y;
	}
	
	void OnTriggerEnter(Collider other)
	{
		Debug.Log("ON TRIGGEER ENTRER" + other.name);
	}
	
	void Awake () 
	{
		startPosition = transform.position;
		
		waterYTo = startPosition.y;
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		float masterTime = TimeManager.Instance.MasterSource.TotalTime;

		
		
		if(waterRaiseTime > 0.0f && masterTime > waterRaiseTime)
		{
			float riseSpeed = 0.13f;

			// The water and both boats rise together at 0.13 per unit of master time until the
			// water reaches the target, so the last frame can go slightly past it.
			if(transform.position.y < waterYTo)
			{
				transform.position = new Vector3(transform.position.x, transform.position.y + deltaTime * riseSpeed, transform.position.z);
				boat1.transform.position = new Vector3(boat1.transform.position.x, boat1.transform.position.y + deltaTime * riseSpeed, boat1.transform.position.z);
				boat2.transform.position = new Vector3(boat2.transform.position.x, boat2.transform.position.y + deltaTime * riseSpeed, boat2.transform.position.z);
			}
		}
	}
}
