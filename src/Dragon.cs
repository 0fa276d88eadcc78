/*
 * Starts the dragon animation at 95% of its length when gameplay starts, so it reaches the end of
 * the clip almost at once.
 */
using UnityEngine;

public class Dragon : MonoBehaviour 
{
	#region unity
	void Awake()
	{
		
	}
	
	void Start () 
	{
		
	}
	#endregion
	
	#region callbacks
	void OnStartGameplay()
	{
		animation.Play();
		animation[animation.clip.name].normalizedTime = 0.95f;
	}
	#endregion
}
