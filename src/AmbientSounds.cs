/*
 * Adds its own AudioSource on Awake with the assigned clip at full volume, then hands that source
 * to the SoundsManager singleton to play it either looping or once. The two play methods differ
 * only in the loop flag.
 */
using UnityEngine;

public class AmbientSounds : MonoBehaviour {

    public AudioClip ambientSoundToPlay;
    protected AudioSource ambientSource;

    public AmbientSounds() {
    }

    // Addsource when awake
    private void Awake()
    {
        ambientSource = gameObject.AddComponent<AudioSource>();
        ambientSource.clip = ambientSoundToPlay;
        ambientSource.volume = 1f;
    }

    private void PlayLoopAmbient()
    {
        ambientSource.loop = true;
        SoundsManager.Instance.PlaySource(ambientSource);
    }
    
    private void PlayOneShotAmbient()
    {
        ambientSource.loop = false;
        SoundsManager.Instance.PlaySource(ambientSource);
    }
}
