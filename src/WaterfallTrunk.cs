/*
 * Controls the waterfall trunk's animations, particles and looping sound. Reset freezes each
 * animation on its first frame, and gameplay start lets them run again at speed 1. Each red hit
 * plays a later clip.
 */
using UnityEngine;

public class WaterfallTrunk : MonoBehaviour 
{
	public Animation[] trunkAnims;	
	public ParticleSystem[] trunkParticles;

	public AudioSource source;
	public AudioClip[] clips;

	protected int hitCount;
	
	void OnReset()
	{
		foreach(Animation anim in trunkAnims)
		{
			anim.Play();
			// Play, then time 0, speed 0 and Sample hold each clip on its first frame.
			anim[anim.clip.name].normalizedTime = 0.0f;
			anim[anim.clip.name].speed = 0.0f;
			anim.Sample();
		}
		foreach(ParticleSystem particle in trunkParticles)
		{
			particle.Stop();
		}
		
		source.Stop();
	
		hitCount = 0;
	}
	
	void OnStartGameplay()
	{
		foreach(Animation anim in trunkAnims)
		{
			anim.Stop();
			anim[anim.clip.name].speed = 1;
		}
	}
	
	void OnRedHit()
	{
		hitCount++;
		Debug.Log(hitCount);
		// With three clips, hits 1 and 2 pick indices 0 and 1, and hit 3 and every later hit pick
		// the last clip, index 2.
		source.clip = clips[hitCount < clips.Length ? hitCount-1 : clips.Length-1 ];
		SoundsManager.Instance.PlaySource(source);
	}
	
	void Awake () 
	{
		hitCount = 0;
		source.playOnAwake = false;
		source.loop = true;
		source.volume = 0.6f;
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
