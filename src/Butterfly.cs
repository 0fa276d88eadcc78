/*
 * Flies a butterfly or firefly between random waypoints. Start puts it on a random waypoint.
 * SetNextWayPoint picks a different waypoint plus a random offset, with new speed and bobbing, and
 * Update flies toward that target, choosing the next one on arrival. Fireflies also blink by
 * switching scale, while butterflies drive the speed of a "fly" animation on a child Animation.
 */
using UnityEngine;
using System;

public class Butterfly : MonoBehaviour 
{
	public enum InsectType
	{
		butterfly,
		firefly
	}
	
	public InsectType insectType;
	
	protected float nextBlinkTime = -1;
	
	public Transform[] waypoints;
	protected Transform nextWaypoint;
	protected Vector3 nextPosition;

	protected float moveSpeed;
	
	protected Animation animComp;
	
	protected int currentWaypointIdx;
	
	protected float oscillationFrequency;
	
	protected float oscillationAmplitude;
	
	protected Vector3 baseScale;
	
	#region unity

	void Awake()
	{
		
		// Only butterflies look up the Animation, and every use of animComp is behind the same
		// type test, so fireflies need no Animation.
		if(insectType == InsectType.butterfly)
			animComp = GetComponentInChildren<Animation>();
		
		baseScale = transform.localScale;
	}
	
	void Start () 
	{
		// waypoints must not be empty, or Random.Range returns 0 and the index below throws.
		currentWaypointIdx = UnityEngine.Random.Range(0, waypoints.Length);
		
		transform.position = waypoints[currentWaypointIdx].position;
		
		SetNextWayPoint();
	}
	
	void SetNextWayPoint()
	{
		// Adding a step of 1 to Length-1 and wrapping never lands back on the current waypoint
		// when there are at least two; for example, with 4 waypoints, current 3 and step 2, the
		// sum 5 wraps to 1.
		int nextWaypoint = currentWaypointIdx + UnityEngine.Random.Range(1, waypoints.Length);
		
		if(nextWaypoint >= waypoints.Length)
			nextWaypoint = 0 + (nextWaypoint - waypoints.Length);

		
		oscillationFrequency = 2.5f + UnityEngine.Random.Range(0, 0.8f);
		oscillationAmplitude = 0.5f + UnityEngine.Random.Range(0, 0.8f);
		
		if(insectType == InsectType.butterfly)
		{		
			moveSpeed = 0.5f + UnityEngine.Random.Range(0, 0.8f);
			// The wing beat follows flight speed: moveSpeed from 0.5 to 1.3 gives an animation
			// speed from 6.05 to 9.25.
			animComp["fly"].speed = 4.05f + moveSpeed*4;
		}
		else
			moveSpeed = 0.25f + UnityEngine.Random.Range(0, 0.25f);
		
		this.nextWaypoint = waypoints[nextWaypoint];
		
		currentWaypointIdx = nextWaypoint;
		
		if(insectType == InsectType.butterfly)
			nextPosition = this.nextWaypoint.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-0.7f, 0.7f), UnityEngine.Random.Range(-1f, 1f));		
		else
			nextPosition = this.nextWaypoint.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));		
	}
	
	#endregion
	
	#region callbacks
	 void OnInitSession()
	{
		
	}
	#endregion

	void handleBlinking()
	{
		float dTime = TimeManager.Instance.MasterSource.TotalTime;
	
		if(dTime > nextBlinkTime)
		{
			// Switches between full and 75% scale on each blink.
			if(transform.localScale.x >= baseScale.x)
				transform.localScale = baseScale*0.75f;
			else
				transform.localScale = baseScale;
			
			// Faster fireflies blink slightly faster: moveSpeed from 0.25 to 0.5 gives 0.47 down
			// to 0.44 seconds between switches.
			nextBlinkTime = dTime + 0.5f - moveSpeed*0.12f;
		}
	}

	void Update () 
	{
		float dTime = TimeManager.Instance.MasterSource.DeltaTime;
		float _dTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// The target bobs on a sine of total time, so arrival is judged against this moving point,
		// not the fixed nextPosition.
		Vector3 positionOscillated = nextPosition + new Vector3(0, Mathf.Sin(_dTime*oscillationFrequency)*oscillationAmplitude, 0);
		
		Vector3 direction = positionOscillated - transform.position;
		
		// Within 0.2 units a new target is chosen, and the insect does not move on that frame.
		if(direction.magnitude <= 0.2f)
		{
			SetNextWayPoint();
			return;
		}

		Vector3 nextDirection = direction.normalized;
		
		transform.position += nextDirection*moveSpeed*dTime;
		
		transform.forward = nextDirection;
		
		// After facing the flight direction, the insect is tilted 40 degrees about the (1,0,-1)
		// axis.
		transform.rotation *= Quaternion.AngleAxis(-40, new Vector3(1, 0, -1));	
		
		if(insectType == InsectType.firefly)
			handleBlinking();
	}
}
