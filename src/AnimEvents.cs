/*
 * Turns string or integer arguments from animation events into particle and audio playback.
 * Emitters are matched by object name, clips are chosen by name or by index, and every sound is
 * played through SoundsManager rather than directly. ExecuteInEditMode lets these handlers run
 * outside play mode too.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AnimEvents : MonoBehaviour {

	/*
	 * AudioSource and particles for birdAnimation
	 */
	public ParticleSystem[] emitters;		
	public AudioSource[]  audioSources;		
	public AudioClip[] audioClips;
	
    // soundManager single source
    public AudioSource singleSource;
    public AudioClip[] singleClip;
    // Use this for initialization
    private void Start () {}
	
	public void PlayEmitter(string name) {
        foreach (ParticleSystem emit in emitters)
        {
            if (emit.name == name)
            {
                emit.Play();
            }
        }
	}

    public void PlaySingleSource(string clipName)
    {
        if (singleSource != null)
        {
            // If no clip name matches, the source keeps the clip it already had. If several clips
            // share the name, the last one in the array wins.
            foreach (AudioClip a in singleClip)
            {
                if (a.name == clipName)
                {
                    singleSource.clip = a;
                }

            }
            singleSource.loop = false;
            singleSource.volume = 1f;
            SoundsManager.Instance.PlaySource(singleSource);
        }
    }

    public void PlaySound(int clipIndex) {
        foreach (AudioSource audioSource in audioSources)
        {
            audioSource.clip = audioClips[clipIndex];
            SoundsManager.Instance.PlaySource(audioSource);
        }
    }
    // WARNING Named Different do not rename
    public void PlaySourceSound(string SourceClip)
    {
        // The argument is "sourceIndex,clipIndex", so "1,3" puts audioClips[3] on audioSources[1].
        // TryParse leaves a non-numeric entry as 0.
        string[] arrayValue = SourceClip.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        int[] intArray = new int[arrayValue.Length];

        for (int i = 0; i < intArray.Length; i++)
        {
            int.TryParse(arrayValue[i], out intArray[i]);
        }

        audioSources[intArray[0]].clip = audioClips[intArray[1]];
        SoundsManager.Instance.PlaySource(audioSources[intArray[0]]);
    }

    private void OnReset () {
        foreach (ParticleSystem emit in emitters)
	    {
            emit.Stop();
	    }
	}

}
