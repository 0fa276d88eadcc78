/*
 * Picks and plays background music for the interface pages and the in-game page, plus click and
 * end-of-game sounds, on AudioSources that Awake adds to this GameObject. PlayMusic reads the page
 * state from the BM3_Interface that Start looks up by the "Interface" tag, so it must not run
 * before Start. Every playback goes through SoundsManager.Instance, which also receives the chosen
 * music clip.
 */
using UnityEngine;

public class BM3_OffgameSoundsManager : MonoBehaviour 
{

    protected AudioSource musicSource;
    protected AudioSource logSource;
    protected AudioSource jingleSource;

	public AudioClip click;
	public AudioClip music;
    public AudioClip interfaceMusic;
    public AudioClip endGame;


    // external refs
    protected BM3_Interface interfaces;

    protected AudioSource bgSource;


    void Awake()
    {
		// musicSource loops and starts silent until asked; the 0.7 volume set here is replaced by
		// PlayMusic, which picks 0.9 for interface pages and 0.25 in game.
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.volume = 0.7f;
		musicSource.playOnAwake = false;
		musicSource.loop = true;

        bgSource = gameObject.AddComponent<AudioSource>();
        bgSource.volume = 0.5f;
        bgSource.playOnAwake = false;
        bgSource.loop = true;

		logSource = gameObject.AddComponent<AudioSource>();
		logSource.playOnAwake = false;
		logSource.volume = 1;

        jingleSource = gameObject.AddComponent<AudioSource>();
        jingleSource.playOnAwake = false;
        jingleSource.volume = 0.5f;

    }
		
	
	void Start()
	{
        interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<BM3_Interface>();
	}

    private void PlayMusic()
    {
        Debug.Log("play music" + musicSource.isPlaying + "clip" + musicSource.clip + "int" + interfaceMusic);
        // On the start, reward and negative reward pages, interfaceMusic is set and played unless
        // it is already the playing clip. When it is already playing, control falls to the in-game
        // test, fails it and returns, so the track is not restarted.
        if ((musicSource.clip != interfaceMusic || musicSource.isPlaying == false)
            && (interfaces.State == BM3_Interface.StartPage || interfaces.State == BM3_Interface.RewardPage || interfaces.State == BM3_Interface.NegRewardPage))
        {
            musicSource.clip = interfaceMusic;
            SoundsManager.Instance.musicClip = interfaceMusic;
            musicSource.volume = 0.9f;
        }
        else if (interfaces.State == BM3_Interface.IngamePage)
        {
            musicSource.volume = 0.25f;
            musicSource.clip = music;
            SoundsManager.Instance.musicClip = music;
            // Rewinds so the in-game track starts from its beginning each time this branch runs.
            musicSource.time = 0;
        }
        else
            return;


        SoundsManager.Instance.PlayMusicSource(musicSource);

    }

    private void PlayClick()
    {
        logSource.clip = click;
        SoundsManager.Instance.PlaySource(logSource);
    }

    private void PlayEndGame()
    {
        jingleSource.clip = endGame;
        SoundsManager.Instance.PlaySource(jingleSource);
    }

	private void SilenceMusicCheat()
	{
		// Only the volume drops; the source keeps playing, so a later PlayMusic call on an
		// interface or in-game page sets an audible volume again.
		musicSource.volume = 0;
	}
	
	private void StopMusic()
	{
		musicSource.Stop();
	}
		
}
