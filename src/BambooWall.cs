/*
 * Returns a bamboo wall to the first frame of its animation when the level resets.
 */
using UnityEngine;

public class BambooWall : MonoBehaviour 
{
	public Animation animComp;
	
	#region callbacks
	
	void OnReset()
	{
		animComp.Play("bamboo_wall");
		animComp["bamboo_wall"].normalizedTime = 0;
		// Sample applies the pose at normalizedTime 0 before Stop, so the wall shows its start
		// pose without going on to animate.
		animComp.Sample();
		animComp.Stop();
	}
	
	#endregion
	
	#region unity
		
	void Awake () 
	{
		
	}
	
	void Start () 
	{
	}
	
	void Update () 
	{
	}

	#endregion
	
}
