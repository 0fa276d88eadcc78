/*
 * Plays gameplay audio: looping ambient and rain layers chosen per level, win and lose jingles, a
 * random fast-shot sound and arrow and bow effects on a small pool of one-shot sources. Awake
 * creates every AudioSource on this GameObject, so no play method works before it, and all
 * playback is routed through SoundsManager.Instance. OnInitSession starts the ambient layers for
 * the loaded level and OnReset stops them. A looping bow sound is found again by the clip a pool
 * source holds, not by a stored reference.
 */
using UnityEngine;
using System;

public class BM3_SoundsManager : MonoBehaviour 
{
    public enum AmbientSound
    {
        Water,
        Wind
    }
	
	public enum GeneralGameSounds
	{
		ArrowWater,
		ArrowGround,
		LaunchArrow,
		Miss,
        DrawnBow,
        LoopBow,
        Flute
	}

    public AudioClip arrowWater;
    public AudioClip arrowGround;
    public AudioClip launchArrow;
    public AudioClip miis;
    public AudioClip drawnBow;
    public AudioClip loopBow;

    public AudioClip water;
    public AudioClip softRain;
    public AudioClip hardRain;
    public AudioClip wind;

    public AudioClip hurryUp;
    public AudioClip posJingle;
    public AudioClip negJingle;


    public AudioClip[] fastShotClips;

    protected AudioSource musicSource;
    protected AudioSource ambientSource;
    protected AudioSource bgSource;
    protected AudioSource jingleSource;
    protected AudioSource fastShotSource;
    protected AudioSource rainSource;

    /// <summary>
    /// Read once in Awake to size gameSoundsSources; changing it after Awake does not resize the
    /// pool.
    /// </summary>
    protected int gameSourcesNumber = 3; // numero di sorgenti audio dedicate solo a suoni di gioco
    protected AudioSource[] gameSoundsSources;

    // dissolvenza crossfade per eventuale cambio di clip sulla stessa sorgente musicale
    protected float fadeSource;
    protected float fadeTarget;
    protected float fadeStartTime = -1;
    protected bool firstTime = true;
    protected float bgStartPitch;

    protected float loudTimer;
    protected float loudInterval;

    protected bool ingameSoundsEnabled;
    protected BM3_Interface fkInterface;
    protected BM3_GameManager gameManager;

    protected bool fadeIntro; // se true attiva dissolvenza della musica dello start trottolino


    /// <summary>
    /// Scans in order and returns the first source that is not playing, so lower indices are reused
    /// first. It returns null when every source is busy, or when the array is empty, and callers
    /// then drop the sound.
    /// </summary>
    public AudioSource FreeAudioSource(AudioSource[] sources)
    {
        for (int i = 0; i < sources.Length; i++)
        {
            if (sources[i].isPlaying == false)
                return sources[i];
        }

        return null;
    }

    public void PlayFastShotSound()
    {
        fastShotSource.volume = 0.1f;
        // Integer Random.Range leaves out its upper bound, so this picks index 0, 1 or 2;
        // fastShotClips needs at least three entries or the lookup throws
        // IndexOutOfRangeException.
        fastShotSource.clip = fastShotClips[0 + UnityEngine.Random.Range(0, 3)];
        SoundsManager.Instance.PlaySource(fastShotSource);
    }

    /// <summary>
    /// Both jingles share jingleSource, so playing one replaces the clip on that single source.
    /// </summary>
    private void PlayPosJingle()
    {
        jingleSource.clip = posJingle;

        SoundsManager.Instance.PlaySource(jingleSource);
    }

    private void PlayNegJingle()
    {
        jingleSource.clip = negJingle;
        SoundsManager.Instance.PlaySource(jingleSource);
    }

    /// <summary>
    /// Plays any given clip on the first idle pool source; with all three pool sources busy, the
    /// clip is skipped.
    /// </summary>
    private void PlayGameSound(AudioClip gameClip)
    {
        // getting free audio source
        AudioSource source = FreeAudioSource(gameSoundsSources);

        if (source != null)
        {
            source.clip = gameClip;
            SoundsManager.Instance.PlaySource(source);
        }
    }
	
	/// <summary>
	/// Each enum value maps to one clip; Flute plays the hurryUp clip. Like PlayGameSound, it does
	/// nothing when no pool source is idle, and it leaves the source's loop flag as it was.
	/// </summary>
	private void PlayGeneralGameSound(GeneralGameSounds soundType)
	{
		// getting free audio source
		AudioSource source = FreeAudioSource(gameSoundsSources);
		if(source != null)
		{
			switch(soundType)
			{
				case GeneralGameSounds.ArrowWater:
					source.clip = arrowWater;
					break;
				case GeneralGameSounds.ArrowGround:
					source.clip = arrowGround;
					break;
                case GeneralGameSounds.DrawnBow:
                    source.clip = drawnBow;
                    break;
				case GeneralGameSounds.LaunchArrow:
					source.clip = launchArrow;
					break;
				case GeneralGameSounds.Miss:
					source.clip = miis;
					break;
                case GeneralGameSounds.LoopBow:
                    source.clip = loopBow;
                    break;
                case GeneralGameSounds.Flute:
                    source.clip = hurryUp;
                    break;
			}

            SoundsManager.Instance.PlaySource(source);
		}
	}

    private void PlayLoopBow()
    {
        // getting free audio source
        AudioSource source = FreeAudioSource(gameSoundsSources);

        if (source != null)
        {
            // The loop flag stays set on this pooled source until StopLoopBow clears it. While it
            // loops, the source never counts as free, so it holds one of the pool slots.
            source.loop = true;
            source.clip = loopBow;
            SoundsManager.Instance.PlaySource(source);
        }
    }


    private void StopLoopBow()
    {
        // Matches by clip identity, so it stops every pool source holding loopBow, even one that
        // has already ended. Clearing loop lets the source go back to one-shot use.
        foreach (AudioSource src in gameSoundsSources)
        {
            if (src.clip == loopBow)
            {
                src.Stop();
                src.loop = false;
            }
        }
    }

    private void StopDrawnBow()
    {
        // Same clip-identity search as StopLoopBow, cutting the drawn-bow sound short on any pool
        // source that holds it.
        foreach (AudioSource src in gameSoundsSources)
        {
            if (src.clip == drawnBow)
            {
                src.Stop();
                
                src.loop = false;
            }
        }
    }

    #region callbacks

    void OnInitSession()
    {
        string levelName = Application.loadedLevelName;
        
        // Scenes not listed keep ambientSource's current clip and volume, and the source is still
        // passed to PlaySource after the switch.
        switch (levelName)
        {
            case "level_1" : // fiume
            case "level_6" :
            case "level_7" :
            case "level_8" :
            case "level_9" :
            case "level_10" :
            case "level_12" :
                ambientSource.clip = water;
                ambientSource.volume = 0.3f;
                break;
            case "level_15":
            case "level_16":
                ambientSource.clip = water;
                ambientSource.volume = 0.2f;
                break;
            case "level_2" : // mulino a vento
            case "level_5" :
            case "level_11" :
                ambientSource.clip = wind;
                ambientSource.volume = 0.5f;
                break;
            // Level 4 layers soft rain at 0.4 over quieter water.
            case "level_4" :
                rainSource.clip = softRain;
                rainSource.volume = 0.4f;
                SoundsManager.Instance.PlaySource(rainSource);
                
                ambientSource.clip = water;
                ambientSource.volume = 0.2f;
                break;
            // Rain volume is not set in this case, so hard rain plays at whatever rainSource
            // already holds: 0.9 straight after Awake.
            case "level_13" :
                rainSource.clip = hardRain;
                ambientSource.clip = water;
                ambientSource.volume = 0.25f;
                SoundsManager.Instance.PlaySource(rainSource);
                break;
        }

        SoundsManager.Instance.PlaySource(ambientSource);
    }

    /// <summary>
    /// Stops only bgSource; every other source keeps playing.
    /// </summary>
    private void StopAllSources()
    {
        bgSource.Stop();
    }

    private void StopAmbientSounds()
    {
        ambientSource.Stop();
        rainSource.Stop();
    }

    private void PlayBgSound()
    {
    }

    /// <summary>
    /// Puts music back at full volume, undoing SilenceMusicCheat. Stops the ambient and rain
    /// layers, restores softRain as the rain clip and ends any bow loop. Jingles and pool one-shots
    /// are left to finish.
    /// </summary>
    void OnReset()
    {
        fadeIntro = false;
        musicSource.volume = 1;
        ambientSource.Stop();
        rainSource.Stop();
        rainSource.clip = softRain;
        StopLoopBow();
    }

    #endregion

    #region cheats
    void SilenceMusicCheat()
    {
        musicSource.volume = 0;
    }
    #endregion

	#region interface

    private void EnableIngameSounds(bool state)
    {
        ingameSoundsEnabled = state;
    }

    private void FadeIntro()
    {
        fadeIntro = true;
    }
	#endregion

	#region engine
	
	void Awake()
	{
        // Each source has playOnAwake off, so nothing sounds until a method hands it to
        // SoundsManager.Instance.
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.volume = 1f;
        musicSource.playOnAwake = false;
        musicSource.loop = true;

        bgSource = gameObject.AddComponent<AudioSource>();
        bgSource.volume = 0.5f;
        bgSource.playOnAwake = false;
        bgSource.loop = true;

        ambientSource = gameObject.AddComponent<AudioSource>();
        ambientSource.playOnAwake = false;
        ambientSource.loop = true;
        ambientSource.volume = 0.35f;

        rainSource = gameObject.AddComponent<AudioSource>();
        rainSource.playOnAwake = false;
        rainSource.loop = true;
        rainSource.volume = 0.9f;

        jingleSource = gameObject.AddComponent<AudioSource>();
        jingleSource.volume = 0.55f;
        jingleSource.playOnAwake = false;
        jingleSource.loop = false;
        

        fastShotSource = gameObject.AddComponent<AudioSource>();
        fastShotSource.volume = 0.55f;
        fastShotSource.playOnAwake = false;
        fastShotSource.loop = false;

        loudTimer = -1;
        loudInterval = 20f;

        // game sounds audio sources
        gameSoundsSources = new AudioSource[gameSourcesNumber];

        // Identical one-shot sources at full volume; the pool size, three by default, caps how
        // many game sounds can overlap.
        for(int i=0; i < gameSoundsSources.Length; i++)
        {
            gameSoundsSources[i] = gameObject.AddComponent<AudioSource>();
            gameSoundsSources[i].playOnAwake = false;
            gameSoundsSources[i].volume = 1.0f;
            gameSoundsSources[i].loop = false;
        }
	}

	void Start()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
	}

	void Update()
	{
		// Nothing here runs while the master time source is paused.
		if(TimeManager.Instance.MasterSource.IsPaused)
			return;

        float dTime =  TimeManager.Instance.MasterSource.TotalTime;
	}

    void ResetTimer()
    {
        loudTimer = -1;
    }


	#endregion
	
}
