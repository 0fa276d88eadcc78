using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays every sound and the music on behalf of the game's sources, so that sounds and music can
/// be switched off in one place. Made on first use, on its own object that survives level loads.
/// </summary>
public class SoundsManager : MonoBehaviour
{
	private static SoundsManager instance;
	public static SoundsManager Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject go = new GameObject("SoundsManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SoundsManager>();
			}
			return instance;
		}
	}

	public AudioClip musicClip;

	protected AudioSource musicSource;
	protected List<AudioSource> playedSources = new List<AudioSource>();
	protected bool soundsActive = true;
	protected bool musicActive = true;

	public bool SoundsActive
	{
		get { return soundsActive; }
		set
		{
			soundsActive = value;
			if(soundsActive)
				return;
			playedSources.RemoveAll(delegate(AudioSource source) { return source == null; });
			foreach(AudioSource source in playedSources)
			{
				if(source.isPlaying)
					source.Stop();
			}
		}
	}

	public bool MusicActive
	{
		get { return musicActive; }
		set
		{
			musicActive = value;
			if(musicSource == null)
				return;
			if(!musicActive)
			{
				musicSource.Stop();
			}
			else if(!musicSource.isPlaying)
			{
				musicSource.clip = musicClip;
				musicSource.Play();
			}
		}
	}

	public void PlaySource(AudioSource source)
	{
		if(!playedSources.Contains(source))
			playedSources.Add(source);
		if(soundsActive)
			source.Play();
	}

	public void PlayMusicSource(AudioSource source)
	{
		musicSource = source;
		if(musicActive)
			source.Play();
	}

	private void StopMusicSource()
	{
		if(musicSource != null)
			musicSource.Stop();
	}
}
