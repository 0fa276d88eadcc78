/*
 * Owns one non-looping AudioSource, added in Awake, and plays the water or the ground clip at a
 * given position through SoundsManager.
 */
using UnityEngine;

public class WaterSplashEffects : MonoBehaviour 
{
	protected AudioSource waterEffectsSource;
	
	public AudioClip waterFxAudioClip;
	public AudioClip objectGroundedFxAudioClip;
	
	void Awake () 
	{
		// Add an audio source to play the water and ground fx
		waterEffectsSource = gameObject.AddComponent<AudioSource>();
		
		waterEffectsSource.playOnAwake = false;
		waterEffectsSource.loop = false;

		waterEffectsSource.volume = 1.0f;
	}
	
	void PlaySplashSoundEffect(Vector3 effectPosition)
	{
		waterEffectsSource.clip = waterFxAudioClip;
		// The source shares this object's transform, so the whole object moves to the effect
		// position; each call replaces the clip of the one shared source.
		waterEffectsSource.transform.position = effectPosition;
		SoundsManager.Instance.PlaySource(waterEffectsSource);
	}

	void PlayGroundSoundEffect(Vector3 effectPosition)
	{
		waterEffectsSource.clip = objectGroundedFxAudioClip;
		waterEffectsSource.transform.position = effectPosition;
		SoundsManager.Instance.PlaySource(waterEffectsSource);
	}
}
