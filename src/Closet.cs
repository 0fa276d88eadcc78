/*
 * Plays a closet's animation from an offset and speed set in the inspector when a session starts.
 * Awake creates a looping 3D sound only when a clip is assigned, and reset stops it.
 */
using UnityEngine;

// some closets here have a sound attached, setted by inspector
public class Closet : MonoBehaviour 
{
	protected AudioSource source;
	public AudioClip clip;
	public float startNormalizedTime;
	public float animSpeed;

	#region callbacks
	void OnReset()
	{
		// source stays null when no clip is assigned, hence the guards.
		if(source != null)
			source.Stop();
	}
	
	void OnInitSession()
	{
		if(source != null)
			SoundsManager.Instance.PlaySource(source);
		
		animation.Play();
		animation[animation.clip.name].normalizedTime = startNormalizedTime;
		
		// An animSpeed of 0 or less leaves the clip's own speed unchanged.
		if(animSpeed > 0)
			animation[animation.clip.name].speed = animSpeed;
	}
	
	void OnStartGameplay()
	{
		
	}
	#endregion
	
	#region unity
	void Awake()
	{
		if(clip != null)
		{			
			// aggancio sorgente
			source = gameObject.AddComponent<AudioSource>();
			source.loop = true;
			source.volume = 1;
			source.playOnAwake = false;
			source.clip = clip;
			// The sound stays at full volume within 5 units of the closet and fades beyond that.
			source.minDistance = 5;
		}
	}
	
	void Start () 
	{
		
	}
	#endregion
}
